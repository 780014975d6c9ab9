/*
 * Shows a window that turns a repeated connect password into a QR code and can mail that code as
 * an image. Typing in the two password boxes is copied into hidden text boxes. Once the repeat
 * text is at least six characters and equals the first, GenerateQRCode registers the password with
 * ContactPasswordManager, joins the recipient, the sender, the product ID, the returned token and
 * the Base64 mail settings with "^", and renders the QR image. The mail settings carry the
 * sender's mail password, re-encrypted by EncryptConnectPassword under a key from Create32ByteKey.
 * The last bitmap is kept for btnsendmail_Click, and a timer started by the first successful
 * generation closes the window.
 */
using ContactPasswordManager = RalviDor.ContactPasswordManager;
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Utils;

namespace DictaRouterInterface.QRcode
{
    public partial class QRDisplay : Window
    {
        /// <summary>
        /// Created only by the first successful GenerateQRCode and disposed when it fires, so later
        /// regenerations do not restart the countdown.
        /// </summary>
        private Timer _closeQRTimer;
        private double _qrInterval = 2 * 60 * 1000;  // the QR window closes after 2 minutes
        private Utils util = new Utils();
        /// <summary>
        /// Separates the five QR fields, which are joined in a fixed order: recipient, sender,
        /// product ID, token, mail data.
        /// </summary>
        private const string _qrDataSeperator = "^";
        /// <summary>
        /// Set once by the constructor and written into the QR data. The mail button sends to
        /// tbReceiverEmail instead, so the two addresses can differ.
        /// </summary>
        private string Recipient { get; set; }
        private System.Drawing.Bitmap _qrCodeImage;  // the last QR code, sent by mail
        public QRDisplay(string recipient)
        {
            InitializeComponent();
            util.setCurrentLang(this);
            Recipient = recipient;
        }
        /// <summary>
        /// Runs from tbVisibleRepeatPassword_TextChanged after the two passwords match, and reads
        /// the password from the mirrored repeat text box rather than from the PasswordBox.
        /// </summary>
        public void GenerateQRCode()
        {
            try
            {
                ConfigManager cm = new ConfigManager();
                // Reloads the configuration on every call, so the sender address and mail settings
                // reflect the current file.
                cm.LoadConfig();
                string senderMail = cm.EMailAddress;
                string recipientMail = Recipient;
                string password = tbVisibleRepeatPassword.Text;

                // Needs a configured sender address and a password of at least six characters;
                // otherwise it only logs the first failing check and leaves the shown image
                // unchanged.
                if (!string.IsNullOrEmpty(senderMail) && password != "" && password.Length >= 6)
                {
                    ContactPasswordManager cpm = new ContactPasswordManager();
                    DateTime createdConnectPasswordTime = DateTime.Now;
                    // Stores the password with the creation time and gets back the token placed in
                    // the QR data; each regeneration adds another entry.
                    string token = cpm.AddConnectPassword(createdConnectPasswordTime, tbVisibleRepeatPassword.Text);
                    string mailData = GenerateBASE64MailData(cm);
                    string[] parts = new string[]
                         {
                                recipientMail,      /// email of the recipient
                                senderMail,         /// email of the sender
                                Global.ProductID,   /// product ID
                                token,              /// connect password token
                                mailData,           /// optional mail data
                         };
                    string slicedData = string.Join(_qrDataSeperator, parts);
                    QRCodeGenerator qrGenerator = new QRCodeGenerator();
                    // The last argument is false, so the text is encoded without forcing UTF-8.
                    QRCodeData qrCodeData = qrGenerator.CreateQrCode(slicedData, QRCodeGenerator.ECCLevel.Q, false);// quartile error correction
                    QRCode qrCode = new QRCode(qrCodeData);
                    // Keeps a reference to the bitmap in _qrCodeImage so the mail handler can save
                    // the most recent code; 20 is passed as the pixels-per-module size.
                    System.Drawing.Bitmap qrCodeImage = _qrCodeImage = qrCode.GetGraphic(20);
                    imgContactQRCodeModal.Source = WFormsImageToWPFImage(qrCodeImage);
                    imgContactQRCodeModal.Visibility = Visibility.Visible;
                    // A timer already exists after the first success, so the window still closes
                    // on the schedule started by the earliest code.
                    if (_closeQRTimer == null)
                    {
                        _closeQRTimer = new System.Timers.Timer();
                        _closeQRTimer.Interval = _qrInterval;
                        _closeQRTimer.Enabled = true;
                        _closeQRTimer.Elapsed += CloseQRTimer_Elapsed;
                    }
                }
                else if (string.IsNullOrEmpty(senderMail))
                {
                    Logger.Log(Logger.SeverityLevel.Warning, "Cannot create QR data because E-mail is empty.");
                }
                else if (password == "" || password.Length < 6)
                {
                    Logger.Log(Logger.SeverityLevel.Warning, "The password must be at least 6 characters long.");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, Global.GetCallerName("GenerateQRCode") + " : " + ex.ToString());
            }
        }
        /// <summary>
        /// Builds two URI-like strings, one for SMTP and one for IMAP, and joins them with "@@"
        /// before Base64 encoding. When the address is empty, mailData stays null and the result is
        /// string.Empty, returned through the catch.
        /// </summary>
        private string GenerateBASE64MailData(ConfigManager cm)
        {
            try
            {
                byte[] mailData = null;
                if (cm != null && !string.IsNullOrEmpty(cm.EMailAddress))
                {
                    // The '@' in the address becomes %40, so the only literal '@' in each part is
                    // the one before the host.
                    string encodedMail = cm.EMailAddress.Replace("@", "%40");
                    string plainEmailPass = Encryption.ValreRiaIniEncryption.Decrypt(cm.EmailPass);
                    // The stored mail password is decrypted and then re-encrypted with
                    // EncryptConnectPassword, and the same ciphertext appears in both the SMTP and
                    // IMAP parts.
                    string encryptedSenderPass = EncryptConnectPassword(plainEmailPass);
                    string mailJsonData = "smtp+" + cm.SMTPEncryption?.ToString() + "://" + encodedMail + ":" + encryptedSenderPass + "@" + cm.SMTPHost + ":" + cm.SMTPPort + "@@" +
                                          "imap+" + cm.IMAPEncryption?.ToString() + "://" + encodedMail + ":" + encryptedSenderPass + "@" + cm.IMAPHost + ":" + cm.IMAPPort;
                    // Converts the Default-encoded bytes to UTF-8, so non-ASCII characters in
                    // hosts or the address come out as UTF-8 in the Base64 text.
                    mailData = Encoding.Convert(Encoding.Default, Encoding.UTF8, Encoding.Default.GetBytes(mailJsonData));
                }
                else
                {
                    Logger.Log(Logger.SeverityLevel.Warning, Global.GetCallerName("GenerateBASE64MailData") + " : Cannot genereate QR data because E-mail is empty.");
                }
                return Convert.ToBase64String(mailData);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, Global.GetCallerName("GenerateBASE64MailData") + " : " + ex.ToString());
                return string.Empty;
            }
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, where Close throws because the
        /// window belongs to the UI thread; the catch then repeats the shutdown through the
        /// Dispatcher.
        /// </summary>
        private void CloseQRTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _closeQRTimer.Stop();
                _closeQRTimer.Dispose();
                this.Close();
            }
            catch
            {
                this.Dispatcher.Invoke(() =>
                {
                    _closeQRTimer.Stop();
                    _closeQRTimer.Dispose();
                    this.Close();
                });
            }
        }
        /// <summary>
        /// Saves the GDI+ bitmap as BMP into memory and rewinds the stream to 0, so BitmapImage
        /// decodes from the first byte; the stream is left open as the image's source.
        /// </summary>
        private static BitmapImage WFormsImageToWPFImage(System.Drawing.Image image)
        {
            var stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            stream.Position = 0;
            BitmapImage bImg = new BitmapImage();
            bImg.BeginInit();
            bImg.StreamSource = stream;
            bImg.EndInit();
            return bImg;
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Copying into tbVisibleRepeatPassword raises its TextChanged, which is how each keystroke
        /// reaches the match check and QR generation.
        /// </summary>
        private void RepeatPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                tbVisibleRepeatPassword.Text = pbQRRepeatpwd.Password;
                tbVisibleRepeatPassword.Visibility = Visibility.Collapsed;
                if (string.IsNullOrEmpty(pbQRRepeatpwd.Password))
                {
                    tblkRepeatPasswordHint.Visibility = Visibility.Visible;
                }
                else
                {
                    tblkRepeatPasswordHint.Visibility = Visibility.Collapsed;
                }
            });
        }
        /// <summary>
        /// Writes the latest QR bitmap to a fixed temp file, overwriting earlier runs, then sends
        /// it as an inline image in an HTML mail.
        /// </summary>
        private void btnsendmail_Click(object sender, RoutedEventArgs e)
        {
            string physicalFilePath = Path.Combine(Path.GetTempPath(), "QRDictaRouter.jpg");
            SaveQRImageAsFile(_qrCodeImage, physicalFilePath);

            ConfigManager cm = new ConfigManager();
            cm.LoadConfig();
            string senderEmail = cm.EMailAddress;
            string encryptedEmailPass = cm.EmailPass;
            string decryptedEmailPass = Encryption.ValreRiaIniEncryption.Decrypt(encryptedEmailPass);

            string emailHost = cm.SMTPHost;
            string emailHostPort = cm.SMTPPort;

            string senderAddress = senderEmail;
            string recipient = tbReceiverEmail.Text;
            string Password = decryptedEmailPass;

            MailMessage message = new MailMessage();
            message.From = new MailAddress(senderAddress);
            message.To.Add(recipient);
            message.Subject = "TorsaLio Connection QRCode";

            string templateFile = "Scan the QR code with the ValreRia app." + "<br/>" +
                                                   "<img src=cid:companylogo>";
            // The linked resource's ContentId must equal the cid used in the img tag below, or the
            // QR image will not show inline.
            LinkedResource inline = new LinkedResource(physicalFilePath, "image/jpg");
            inline.ContentId = "imgqrcode";
            inline.ContentType = new System.Net.Mime.ContentType("image/jpeg");

            AlternateView plainView = AlternateView.CreateAlternateViewFromString(templateFile
                                                   + " <img width='350' height='350'  src=cid:imgqrcode> <p> <a href='https://www.app-vendor.example/mobile-app.html'> Dowload ValreRia App </a></P>",
                                                   null, "text/html");
            plainView.LinkedResources.Add(inline);
            message.AlternateViews.Add(plainView);

            // SSL is always on; the host, port and credentials come from the same configuration
            // that GenerateBASE64MailData encodes.
            SmtpClient smtp = new SmtpClient
            {
                Host = emailHost,
                Port = int.Parse(emailHostPort),
                Credentials = new System.Net.NetworkCredential(senderAddress, Password),
                EnableSsl = true
            };
            smtp.Send(message);
        }

        /// <summary>
        /// Reveals the plain text only if either password has content, swapping both pairs of boxes
        /// together; a second click restores the password boxes.
        /// </summary>
        private void btnEye_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (tbVisiblePassword.Visibility == System.Windows.Visibility.Collapsed)
                {
                    if (!string.IsNullOrEmpty(tbVisiblePassword.Text) || !string.IsNullOrEmpty(tbVisibleRepeatPassword.Text))
                    {
                        tbVisiblePassword.Visibility = Visibility.Visible;
                        tbVisibleRepeatPassword.Visibility = Visibility.Visible;
                        pbQRPassword.Visibility = Visibility.Collapsed;
                        pbQRRepeatpwd.Visibility = Visibility.Collapsed;
                    }
                }
                else if (tbVisiblePassword.Visibility == Visibility.Visible)
                {
                    tbVisiblePassword.Visibility = Visibility.Collapsed;
                    tbVisibleRepeatPassword.Visibility = Visibility.Collapsed;
                    pbQRPassword.Visibility = Visibility.Visible;
                    pbQRRepeatpwd.Visibility = Visibility.Visible;
                }
            });
        }
        private void pbQRPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                tbVisiblePassword.Text = pbQRPassword.Password;
                tbVisiblePassword.Visibility = Visibility.Collapsed;
                if (string.IsNullOrEmpty(pbQRPassword.Password))
                {
                    tblkPasswordHint.Visibility = Visibility.Visible;
                }
                else
                {
                    tblkPasswordHint.Visibility = Visibility.Collapsed;
                }
            });
        }
        /// <summary>
        /// Hides the QR image and shows the qrheader1 text while the repeat password is shorter
        /// than six characters or differs from the first. For example, "abcdef" typed into both
        /// boxes calls GenerateQRCode and switches to qrheader2.
        /// </summary>
        private void tbVisibleRepeatPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(tbVisibleRepeatPassword.Text.Length < 6 || tbVisiblePassword.Text != tbVisibleRepeatPassword.Text)
            {
                imgContactQRCodeModal.Visibility = Visibility.Collapsed;
                tbQRHeader.Text = (string)TryFindResource("qrheader1");
            }
            else
            {
                GenerateQRCode();
                tbQRHeader.Text = (string)TryFindResource("qrheader2");
            }
        }
        /// <summary>
        /// Shows the hint only while the field is empty, and re-evaluates the send button only for
        /// non-empty text, so clearing the field leaves the button as it was.
        /// </summary>
        private void tbReceiverEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                string email = tbReceiverEmail.Text;
                if (string.IsNullOrEmpty(tbReceiverEmail.Text))
                {
                    tblkreceiverEmailhint.Visibility = Visibility.Visible;
                }
                else
                {
                    tblkreceiverEmailhint.Visibility = Visibility.Collapsed;
                    btnsendmail.IsEnabled = Global.IsValidEmail(email);
                }
            });
        }
        
        /// <summary>
        /// Returns without writing when the file name has none of the listed extensions; otherwise
        /// it always writes JPEG data, whatever the extension.
        /// </summary>
        private void SaveQRImageAsFile(System.Drawing.Bitmap screenshot, String fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                return;
            String extn = System.IO.Path.GetExtension(fileName).ToLower();
            if (extn == ".png" || extn == ".jpg" || extn == ".jpeg" ||
                extn == ".tiff" || extn == ".bmp" || extn == ".gif")
            {
                screenshot.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }
        /// <summary>
        /// Only ever enables the button; an invalid address here leaves its state unchanged.
        /// </summary>
        private void tbReceiverEmail_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Global.IsValidEmail(tbReceiverEmail.Text))
            {
                btnsendmail.IsEnabled = true;
            }
        }
        /// <summary>
        /// Key.Return and Key.Enter share one value in WPF; marking the event handled stops Enter
        /// or Tab from doing its default work after focus moves.
        /// </summary>
        private void MoveToNextUIElement(KeyEventArgs e)
        {
            // Sets keyboard focus to the next UI element in tab sequence
            if (e.Key == Key.Return || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                TextBox tbox = e.Source as TextBox;
                if (tbox != null)
                {
                    tbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }

                PasswordBox pB = e.Source as PasswordBox;
                if(pB != null)
                {
                    pB.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
        }
        public void CaptureScreen(UIElement source, Uri destination)
        {
            try
            {
                // Both sizes start from the height, and then the width replaces dw, giving a
                // bitmap the size of the rendered element at 96 DPI.
                double dh = 0, dw = 0;
                ///height of the image
                dh = dw = source.RenderSize.Height;
                ///width of the image
                dw = source.RenderSize.Width;
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)dw, (int)dh, 96, 96, PixelFormats.Pbgra32);

                // Drawing through a VisualBrush into a rectangle at the origin captures the
                // element without its offset inside the parent.
                VisualBrush sourceBrush = new VisualBrush(source);
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawRectangle(sourceBrush, null, new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(dw, dh)));
                }
                rtb.Render(drawingVisual);

                PngBitmapEncoder png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(rtb));
                // FileMode.Create overwrites any existing file at the destination path.
                using (Stream stm = new FileStream(destination.LocalPath, FileMode.Create, FileAccess.Write))
                {
                    png.Save(stm);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
        /// <summary>
        /// Encrypts with AES-256 in CBC mode with PKCS7 padding, using a 16-byte IV and a key from
        /// Create32ByteKey, and returns the ciphertext as Base64.
        /// </summary>
        private string EncryptConnectPassword(string plainPassword)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                AesManaged aesCryptoProvider = new AesManaged();
                aesCryptoProvider.BlockSize = 128;
                aesCryptoProvider.KeySize = 256;
                aesCryptoProvider.Mode = CipherMode.CBC;
                aesCryptoProvider.Padding = PaddingMode.PKCS7;
                aesCryptoProvider.IV = new byte[16];
                // Create32ByteKey returns 32 characters; characters above 127 take two bytes in
                // UTF-8, so Take(32) trims the byte array to the 256-bit key length.
                aesCryptoProvider.Key = Encoding.UTF8.GetBytes(Create32ByteKey("<ENCRYPTION_KEY>")).Take(32).ToArray();
                try
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesCryptoProvider.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // A fixed suffix is appended to the password before encryption, so the
                        // ciphertext covers the password plus that text.
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainPassword + "encrypted by selvolio");
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        cryptoStream.Clear();
                    }

                    aesCryptoProvider.Clear();
                }
                finally
                {
                    if (aesCryptoProvider != null)
                        ((IDisposable)aesCryptoProvider).Dispose();
                }

                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
        /// <summary>
        /// Interleaves the first eight characters of the input with its reversed form into 16
        /// characters, then follows each with a derived character, giving 32 in all. Input shorter
        /// than four characters makes Substring throw, and the input is returned unchanged.
        /// </summary>
        public static string Create32ByteKey(string password)
        {
            try
            {
                string RevString = "";
                string ComString = "";
                // Inputs of four to seven characters become the first four plus the last four,
                // e.g. "abcde" becomes "abcdbcde"; inputs longer than eight contribute only their
                // first and last eight characters.
                if (password.Length < 8)
                {
                    string first = password.Substring(0, 4);
                    string second = password.Substring(password.Length - 4);
                    password = first + second;
                }
                char[] charArray2 = password.ToCharArray();
                Array.Reverse(charArray2);
                RevString = new string(charArray2);
                for (int i = 0; i < 8; i++)
                {
                    // For "abcdefgh" the reversed text is "hgfedcba", and pairing position by
                    // position gives "hagbfceddecfbgah".
                    ComString = ComString + RevString.Substring(i, 1) + password.Substring(i, 1);
                }
                // Compute String into new Key
                string FString = "";
                char[] charArraySec = ComString.ToCharArray();
                int j = 0;
                foreach (char c in charArraySec)
                {
                    FString = FString + c.ToString();
                    string conv = "";
                    int nc = c;
                    int nOther = 0;
                    // The last character pairs with the first, so every one of the 16 positions
                    // has a neighbour.
                    if (j == 15)
                    {
                        nOther = charArraySec[0];
                    }
                    else
                    {
                        nOther = charArraySec[j + 1];
                    }
                    if (j % 2 == 0)
                    {
                        // Even positions use five times the absolute difference, masked to 0–255:
                        // for 'h' (104) next to 'a' (97), 7 * 5 = 35 gives '#'.
                        nc = Math.Abs(nc - nOther) * 5 & 0xFF;
                        conv = ((char)nc).ToString();
                    }
                    else
                    {
                        // Odd positions add the neighbour and mask to 0–255: 'a' (97) plus 'g'
                        // (103) gives 200.
                        nc = (nc + nOther & 0xFF);
                        conv = ((char)nc).ToString();
                    }
                    FString = FString + conv;
                    j++;
                }
                // Return New Key
                return FString;
            }
            catch (Exception)
            {
                return password;
            }
        }
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always allows the bound command, so the close command is never disabled.
            e.CanExecute = true;
        }
        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
