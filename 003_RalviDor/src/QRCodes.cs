/*
 * Provides two COM-visible classes. QRCodes opens the QR-code connection window and renders QR
 * codes as OLE picture objects. The FENBETECAboServices part implements IRMOAboServices: it holds
 * the shared encryption, reads and writes the encrypted check date in ValreRiaIni.TitleCheck, and
 * queries the subscription web service. Those queries return Dragon seat counts and one user's
 * details, which are copied into a Contact. MustCheckAboNow sets the schedule that
 * DNOfficeSubscriptionsCheck follows.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Media;
using System.Windows;
using System.Windows.Interop;
using System.Xml;

using QRCoder;
using WinFormsPicBox = System.Windows.Forms.PictureBox;

namespace RalviDor {
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class QRCodes : IQRCodes {
    public QRCodes() {
    }

    /// <summary>
    /// Does nothing when ValreRiaIni.ContactWindow is set. The window is modeless, and it gets an
    /// owner only when a non-zero handle is passed.
    /// </summary>
    public void LaunchQRCodeConnectWithPW(int ownerHwnd, string userName, string emailAddress, string productCode, string initialPassword = null) {
      if(ValreRiaIni.ContactWindow) return;
      var dlg = new QRCodeConnectWithPWWindow(
         userName:
            userName,
         emailAddress:
            emailAddress,
         productCode:
            productCode
      );
      // A null or empty initialPassword leaves Password as the window set it.
      if(! String.IsNullOrEmpty(initialPassword))
        dlg.Password = initialPassword;
      if(ownerHwnd != 0)
        new WindowInteropHelper(dlg).Owner = new IntPtr(ownerHwnd);
      dlg.Show();
    }

    /// <summary>
    /// GetIPictureDispFromPicture is protected static on AxHost, so this private subclass exists
    /// only to reach it. The shown code never creates an instance.
    /// </summary>
    private class AXDerivate: System.Windows.Forms.AxHost {
      private AXDerivate(): base("") { }

      public static object GetIPictureDispFromPicture(Bitmap bitmap) {
        // The cast selects the inherited Image overload; without it this method would call itself.
        return GetIPictureDispFromPicture((System.Drawing.Image)bitmap);
      }
    } // class AXDerivate

    /// <summary>
    /// The first letter of eccLevel, in any case, picks the starting level, and any other value,
    /// null or empty keeps Q. When maxSize is above zero, levels are tried from that one down
    /// towards L until the height fits, and if even L is too tall the L bitmap is used. E.g. "m"
    /// with maxSize 25 tries M, then L if M is taller than 25.
    /// </summary>
    public object CreateAsIPictureDisp(string data, string eccLevel = "Q", int maxSize = 0) {
      QRCodeGenerator.ECCLevel ec = QRCodeGenerator.ECCLevel.Q;
      if(! String.IsNullOrEmpty(eccLevel)) {
        switch(eccLevel.Substring(0,1).ToUpper()) {
        case "L": ec = QRCodeGenerator.ECCLevel.L; break;
        case "M": ec = QRCodeGenerator.ECCLevel.M; break;
        case "H": ec = QRCodeGenerator.ECCLevel.H; break;
        default: break; // Initial-Value Q
        }
      }
      Bitmap bmap = null;
      foreach(var ecc in new[] { QRCodeGenerator.ECCLevel.H, QRCodeGenerator.ECCLevel.Q,
                                 QRCodeGenerator.ECCLevel.M, QRCodeGenerator.ECCLevel.L }
                         .SkipWhile(ecc => ecc != ec)) {
        // One pixel per module, so the height compared with maxSize is measured in modules.
        bmap = new QRCode(new QRCodeGenerator().CreateQrCode(data, ecc)).GetGraphic(1);
        if(maxSize <= 0) break; // no size limit
        if(bmap.Height <= maxSize) break; // right size
        // if size exceeded, try reducing the eccLevel:
      }

      object result = null;
      // Only OverflowException leads to a retry, up to 100 times, while any other exception
      // propagates at once. After 100 overflows, the last call is outside the try, so its
      // exception reaches the caller.
      for(int cnt = 0; result == null && cnt < 100; cnt++) {
        try {
          result = AXDerivate.GetIPictureDispFromPicture(bmap);
        } catch(OverflowException) {
          // ignored
        }
      }
      return result ?? AXDerivate.GetIPictureDispFromPicture(bmap);
    }

    /// <summary>
    /// The letters CreateAsIPictureDisp accepts for eccLevel.
    /// </summary>
    public string ECCLevelLow {
      get { return "L"; }
    }
    public string ECCLevelMedium {
      get { return "M"; }
    }
    public string ECCLevelQuartile {
      get { return "Q"; }
    }
    public string ECCLevelHigh {
      get { return "H"; }
    }
  } // class QRCodes

  [Guid("A7BDDEBE-EBD7-4EA2-96E4-9BE33A72ABCC")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public partial class FENBETECAboServices : IRMOAboServices {

    public static bool SkipAboFault { get; set; }

    private static Encryption _titleCheckEncryption;

    /// <summary>
    /// Created on first use and then shared by SetNewCheckAboDate, MustCheckAboNow,
    /// DNOfficeSubscriptionsCheck and, by default, UpdateDragonSubscriptionValue.
    /// </summary>
    private static Encryption titleCheckEncryption {
      get {
        if(_titleCheckEncryption == null)
          _titleCheckEncryption = new Encryption(
            password:
               "TITLE_CHECK_PASSWORD_PLACEHOLDER"
          );
        return _titleCheckEncryption;
      }
    }

    public void LaunchSubscribeToFENBETECDialog(string fenbetecCustomerNumber, int fenbetecUserNumber, string fenbetecUserPassword, int ownerHwnd = 0) {
      var dlg = new Subscribe2FENBETEC.SubscribeToFENBETECWindow(fenbetecCustomerNumber: fenbetecCustomerNumber,
        fenbetecUserNumber: fenbetecUserNumber, fenbetecUserPassword: fenbetecUserPassword);
      // The owner is set even when ownerHwnd is 0, which leaves the dialog without an owner.
      new WindowInteropHelper(dlg).Owner = new IntPtr(ownerHwnd);
      dlg.ShowDialog();
    }

    void IRMOAboServices.SetNewCheckAboDate(DateTime ToThisDate) {
      SetNewCheckAboDate(ToThisDate);
    }

    public static void SetNewCheckAboDate(DateTime ToThisDate) {
      // Written as ddMMyyyy, the format MustCheckAboNow parses back.
      ValreRiaIni.TitleCheck = titleCheckEncryption.Encrypt(ToThisDate.ToString("ddMMyyyy"));
    }

    bool IRMOAboServices.GetCheckAboDate() {
      // The grace period's null is reported to COM callers as true.
      return MustCheckAboNow() ?? true;
    }

    /// <summary>
    /// Returns false before the stored date, null from that date until the grace period ends, and
    /// true afterwards or when the value is missing or isn't ddMMyyyy after decryption. The grace
    /// is 3 days for Monday to Wednesday, 4 for Sunday and 5 for Thursday to Saturday; e.g. a
    /// stored Wednesday the 15th gives null through the 17th and true from midnight on the 18th.
    /// </summary>
    public static bool? MustCheckAboNow(string titleCheck = null) {
      if(titleCheck == null)
        titleCheck = ValreRiaIni.TitleCheck;
      DateTime moreTitleCheck;
      if((! String.IsNullOrEmpty(titleCheck))
         && DateTime.TryParseExact(titleCheckEncryption.Decrypt(titleCheck), "ddMMyyyy", null,
            System.Globalization.DateTimeStyles.AssumeLocal, out moreTitleCheck)) {
        DateTime nowDate = DateTime.Now;
        if(! (nowDate < moreTitleCheck)) {
          if(! (nowDate < moreTitleCheck + TimeSpan.FromDays(moreTitleCheck.DayOfWeek == DayOfWeek.Sunday ? 4
              : moreTitleCheck.DayOfWeek >= DayOfWeek.Thursday ? 5
              : 3)))
            return true;
          // ansonsten abstendig
        } else {
          return false;
        }
        // wenn das gespeicherte Datum etwas merkwürdig ist, dann prüfen
      } else {
        return true;
      }
      return null;
    }

    /// <summary>
    /// Takes the first &lt;anzahl_lizenzen&gt; value by a case-insensitive text search and cuts it
    /// at the next "&lt;/"; e.g. "&lt;ANZAHL_LIZENZEN&gt;3&lt;/ANZAHL_LIZENZEN&gt;" gives 3. A
    /// missing tag or an empty value gives 0.
    /// </summary>
    public static int CountDragonSeats(int UserId, string UserPwd) {
      using(var abo = new raeWebService.abo_funcs()) {
        string result = abo.IstProduktAbonniertMultiLiz(sProduktKuerzel: "DNSPRACHERKENNUNG", Nutzerkennung: UserId, sPW: UserPwd);
        if(result.ToLower().IndexOf("<anzahl_lizenzen>") > -1) {
          string cnt = result.Substring(result.ToLower().IndexOf("<anzahl_lizenzen>") + "<anzahl_lizenzen>".Length);
          cnt = cnt.Substring(0, cnt.ToLower().IndexOf("</"));
          if(cnt != "")
            return Convert.ToInt32(cnt);
          return 0; // 0 Lizenzen heißt: Nicht abonniert
        } else {
          return 0;
        }
      }
    }

    /// <summary>
    /// Returns true at the first BENUTZER whose trimmed BENUTZERNR equals User2Check under
    /// string.Compare, which is culture-sensitive and case-sensitive. Only then, and only if
    /// Contact is given, is the contact filled. An empty answer or no match returns false and
    /// leaves Contact untouched.
    /// </summary>
    public bool CheckIfUserHasProduct(int UserId, string UserPwd, string Product,
        string User2Check, ref Contact Contact) {
      bool result = false;

      using(var abo = new raeWebService.abo_funcs()) {
        string abo_data = abo.AlleNutzerInfosOhneBilddaten(nutzerkennung: UserId, pw: UserPwd, produktKuerzel: Product);
        if(! String.IsNullOrEmpty(abo_data)) {
          XmlDocument dataContainer = new XmlDocument();
          dataContainer.LoadXml(abo_data);
          XmlNodeList user_nodes = dataContainer.GetElementsByTagName("BENUTZER");
          foreach(XmlElement obj in user_nodes) {
            XmlElement _userNr = obj["BENUTZERNR"];
            string userNr = _userNr != null ? _userNr.InnerText.Trim()
                                                : string.Empty;
            if(! string.IsNullOrEmpty(userNr)
            && string.Compare(userNr, User2Check) == 0) {
              if(Contact != null) {
                int userNum = 0;
                // A non-numeric user number leaves FENBETECUserNumber unchanged.
                if(Int32.TryParse(userNr, out userNum))
                  Contact.FENBETECUserNumber = userNum;
                XmlElement _benutzername = obj["BENUTZERNAME"];
                XmlElement _email = obj["EMAIL"];
                XmlElement _emailDesync = obj["EMAILDESYNC"];
                XmlElement _img = obj["IMAGENAME"];
                XmlElement _aktProd = obj["AKTIVEPRODUKTE"];
                string benutzername = _benutzername != null ? _benutzername.InnerText.Trim()
                                                            : string.Empty;
                string email = _email != null ? _email.InnerText.Trim()
                                              : string.Empty;
                string emailDesync = _emailDesync != null ? _emailDesync.InnerText.Trim()
                                                          : string.Empty;
                string productList = _aktProd != null ? _aktProd.InnerText.Trim()
                                                      : string.Empty;
                string imgUrl;
                string imgName = _img != null ? _img.InnerText.Trim()
                                              : string.Empty;
                Contact.ShortName = benutzername;
                Contact.FENBETECAboSubscription = (int) Subscribe2FENBETEC.Helper.Subscriptions(productList);

                // The customer number comes from the document's first KUNDE element, not from
                // inside the matched user.
                XmlNodeList kunde_nodes = dataContainer.GetElementsByTagName("KUNDE");
                if(kunde_nodes.Count > 0) {
                  XmlNode knr = kunde_nodes[0];
                  XmlElement _knr = knr["KDNR"];
                  if(_knr != null) Contact.FENBETECCustomerNumber = _knr.InnerText.Trim();
                }
                // A missing EMAIL or EMAILDESYNC element overwrites the address with an empty
                // string, unlike the customer number and the image URL, which then keep their old
                // values.
                Contact.EMailAddress = email;
                Contact.RMOEMailAddress = emailDesync;
                XmlNodeList img_nodes = dataContainer.GetElementsByTagName("IMAGE_PATH");
                // The image URL is set only when both IMAGE_PATH and a non-empty IMAGENAME exist.
                // Otherwise Contact.FENBETECImageURL keeps its previous value.
                if(img_nodes.Count > 0 && ! String.IsNullOrEmpty(imgName)) {
                  imgUrl = img_nodes[0].InnerText.Trim();
                  Contact.FENBETECImageURL = string.IsNullOrEmpty(imgName) ? string.Empty
                                      : imgUrl + imgName;
                }
              }
              result = true;
              break;
            }
          }
        }
        return result;
      }
    }
  } // class FENBETECAboServices
}
