using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalviDor
{
    /// <summary>
    /// The message box of the suite: a text of runs, links and input controls, a row of main buttons
    /// (MainButtons) and extra bottom buttons. Every input control and every closing button or link
    /// has a key; ControlValue(key) reads it after the window closed, and ControlValue("MessageWindow")
    /// gives the key of the control that closed it.
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Shown requires every bit of the given button, so each single button has its own bit.
        /// </summary>
        [Flags]
        public enum MainButtons
        {
            None = 0,
            OK = 1,
            Cancel = 2,
            OKCancel = OK | Cancel,
            FirstSteps = 4,
            Yes = 8,
            No = 16,
            YesCancel = Yes | Cancel,
            YesNo = Yes | No,
            YesNoCancel = Yes | No | Cancel,
        }

        [Flags]
        public enum TextFontStyle
        {
            Normal = 0,
            Bold = 1,
            Italic = 2,
            BoldItalic = Bold | Italic,
            Underline = 4,
        }

        /// <summary>
        /// Checked ahead of the control lookup, so a control registered under this key can never be
        /// read through ControlValue.
        /// </summary>
        private const string resultControlKey = "MessageWindow";
        private const string valueTrue = "true";
        private const string valueFalse = "false";
        private const string valueNull = "null";

        private readonly List<string> controlKeys = new List<string>();
        private readonly Dictionary<string, object> controls = new Dictionary<string, object>();
        /// <summary>
        /// Elements whose width is a share of the message width; messageText_SizeChanged recomputes
        /// them.
        /// </summary>
        private readonly List<KeyValuePair<FrameworkElement, double>> relativeWidths = new List<KeyValuePair<FrameworkElement, double>>();
        private readonly List<Button> secondaryDefaults = new List<Button>();
        private readonly List<Button> secondaryCancels = new List<Button>();
        /// <summary>
        /// Stays null when the window is closed through the title bar or Alt+F4, and ControlValue
        /// then reports "null".
        /// </summary>
        private string closingControlKey = null;

        public MessageWindow()
        {
            InitializeComponent();
            // Defaults only; the other constructors go on to replace the content and the title.
            Title = Localization.Message.DefaultTitle;
            okButton.Content = Localization.Common.ButtonOK;
            cancelButton.Content = Localization.Common.ButtonCancel;
            yesButton.Content = Localization.KnowHow.ButtonYes;
            noButton.Content = Localization.KnowHow.ButtonNo;
            firstStepsButton.Content = Localization.Message.FirstSteps;
            dontShowAgainCheckBox.Content = Localization.Message.DontShowAgain;
            redHatLabel.Text = Localization.Message.RedHatLabel;
        }

        public MessageWindow(string message) : this()
        {
            Message = message;
        }

        public MessageWindow(string message, string title) : this(message)
        {
            Title = title ?? "";
        }

        #region properties

        /// <summary>The plain text of the message; setting it replaces the whole content.</summary>
        public string Message
        {
            get { return InlinesText(messageText.Inlines); }
            set
            {
                // Clear drops only the controls in the text. Bottom buttons stay registered.
                Clear();
                Append(value ?? "");
            }
        }

        public TextAlignment MessageAlignment
        {
            get { return messageText.TextAlignment; }
            set { messageText.TextAlignment = value; }
        }

        public bool ShowIconRedHat
        {
            get { return redHatLabel.Visibility == Visibility.Visible; }
            set { redHatLabel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool DontShowAgain
        {
            get { return dontShowAgainCheckBox.IsChecked == true; }
            set { dontShowAgainCheckBox.IsChecked = value; }
        }

        public bool ShowDontShowAgain
        {
            get { return dontShowAgainCheckBox.Visibility == Visibility.Visible; }
            set { dontShowAgainCheckBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool ShowFirstStepsButton
        {
            get { return firstStepsButton.Visibility == Visibility.Visible; }
            set { firstStepsButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool ShowCancelButton
        {
            get { return cancelButton.Visibility == Visibility.Visible; }
            set
            {
                cancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                UpdateDefaultAndCancel();
            }
        }

        /// <summary>Keys of the appended controls and added buttons, in the order they were added.</summary>
        public string[] ControlKeys
        {
            get { return controlKeys.ToArray(); }
        }

        #endregion

        #region static helpers

        public static string ShowMessage(Window owner, string message, string title = null)
        {
            MessageWindow window = CreateMessage(message, title, false, MainButtons.OK, null, TextAlignment.Justify);
            // WPF rejects an owner that has not been shown yet, so an owner that has not loaded is
            // left out.
            if (owner != null && owner.IsLoaded)
                window.Owner = owner;
            window.ShowDialog();
            return window.ControlValue(resultControlKey);
        }

        /// <summary>
        /// Shows a message owned by the native window ownerHwnd (0: no owner) and returns the key of the
        /// button that closed it ("OKButton", "CancelButton", "YesButton", "NoButton", "FirstSteps"; "null"
        /// when closed otherwise). checkbox keeps the window topmost (MessageDialog passes its topmost flag here).
        /// </summary>
        public static string ShowMessage(int ownerHwnd, string message, string title = null, bool checkbox = false, MainButtons buttons = MainButtons.OK, string image = null, TextAlignment TextAlignment = TextAlignment.Justify)
        {
            MessageWindow window = CreateMessage(message, title, checkbox, buttons, image, TextAlignment);
            SetOwner(window, ownerHwnd);
            window.ShowDialog();
            return window.ControlValue(resultControlKey);
        }

        public static string ShowMessage(string message, string title = null, bool checkbox = false, MainButtons buttons = MainButtons.OK, string image = null, TextAlignment TextAlignment = TextAlignment.Justify)
        {
            return ShowMessage(0, message, title, checkbox, buttons, image, TextAlignment);
        }

        /// <summary>Asks for a text; returns it, or null when cancelled.</summary>
        public static string ShowMessageWithTextBox(int ownerHwnd, string message, string title, string overlayCaption = null, string text = null, int maxTextLength = 0, double textBoxWidth = 1.0, double textBoxHeight = 48.0, bool topmost = false, bool showCancel = true, TextAlignment messageAlignment = TextAlignment.Justify)
        {
            return ShowInputMessage(ownerHwnd, message, title, topmost, showCancel, messageAlignment,
                w => w.AppendTextBox("TextBox", overlayCaption, text ?? "", maxTextLength, textBoxWidth, textBoxHeight), "TextBox");
        }

        /// <summary>Asks for a password; returns it, or null when cancelled.</summary>
        public static string ShowMessageWithPasswordBox(int ownerHwnd, string message, string title, string overlayCaption = null, string password = null, int maxPasswordLength = 0, double passwordBoxWidth = 1.0, double passwordBoxHeight = 48.0, bool topmost = false, bool showCancel = true, TextAlignment messageAlignment = TextAlignment.Justify)
        {
            return ShowInputMessage(ownerHwnd, message, title, topmost, showCancel, messageAlignment,
                w => w.AppendPasswordBox("PasswordBox", overlayCaption, password ?? "", maxPasswordLength, passwordBoxWidth, passwordBoxHeight), "PasswordBox");
        }

        private static string ShowInputMessage(int ownerHwnd, string message, string title, bool topmost, bool showCancel, TextAlignment messageAlignment, Action<MessageWindow> appendInput, string key)
        {
            MessageWindow window = CreateMessage(message, title, topmost, showCancel ? MainButtons.OKCancel : MainButtons.OK, null, messageAlignment);
            // Two line breaks separate the input from the message, and they are added only when
            // there is a message.
            if (!string.IsNullOrEmpty(message))
                window.AppendLineBreak(2);
            appendInput(window);
            SetOwner(window, ownerHwnd);
            // Only OK returns the input. Cancel, or closing the window any other way, gives null.
            return window.ShowDialog() == true ? window.ControlValue(key) : null;
        }

        private static MessageWindow CreateMessage(string message, string title, bool topmost, MainButtons buttons, string image, TextAlignment alignment)
        {
            // The static helpers never offer the "don't show again" box.
            MessageWindow window = new MessageWindow(message ?? "", title ?? "")
            {
                Topmost = topmost,
                ShowDontShowAgain = false,
                MessageAlignment = alignment,
            };
            window.ShowButtons(buttons);
            if (!string.IsNullOrEmpty(image))
                window.SetLeftImage(image);
            return window;
        }

        private static void SetOwner(Window window, int ownerHwnd)
        {
            // With no owner handle the window is centred on the screen instead.
            if (ownerHwnd != 0)
                new WindowInteropHelper(window).Owner = new IntPtr(ownerHwnd);
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        #endregion

        #region content

        public void Clear()
        {
            messageText.Inlines.Clear();
            // Copies are iterated because removing from a list or dictionary while enumerating it
            // throws.
            foreach (var pair in relativeWidths.ToList())
                if (!(pair.Key is Button))
                    relativeWidths.Remove(pair);
            // Control links are not buttons, so they are dropped here together with the input
            // boxes.
            foreach (string key in controls.Where(c => !(c.Value is Button)).Select(c => c.Key).ToList())
            {
                controls.Remove(key);
                controlKeys.Remove(key);
            }
        }

        public void Append(string text, TextFontStyle fontStyle = TextFontStyle.Normal)
        {
            messageText.Inlines.Add(StyledRun(text, fontStyle));
        }

        public void Append(string text, double sizeInDIPixels, TextFontStyle fontStyle = TextFontStyle.Normal)
        {
            Run run = StyledRun(text, fontStyle);
            // A size of 0 or below keeps the inherited font size.
            if (sizeInDIPixels > 0)
                run.FontSize = sizeInDIPixels;
            messageText.Inlines.Add(run);
        }

        public void AppendLineBreak(int count = 1)
        {
            for (int i = 0; i < count; i++)
                messageText.Inlines.Add(new LineBreak());
        }

        public void AppendWebLink(string text, string uri)
        {
            // A link whose process fails to start does nothing, because AppendLink swallows the
            // exception.
            AppendLink(text, () => Process.Start(uri));
        }

        public void AppendProcessStartLink(string text, string fileName, string arguments = null)
        {
            AppendLink(text, () => Process.Start(fileName, arguments ?? ""));
        }

        /// <summary>A link that closes the window with dialogResult; ControlValue(controlKey) is then "true".</summary>
        public void AppendControlLink(string controlKey, string text, bool? dialogResult = true)
        {
            Hyperlink link = AppendLink(text, () => CloseBy(controlKey, dialogResult));
            Register(controlKey, link);
        }

        /// <summary>width up to 1.0 is a share of the message width, above it device-independent pixels.</summary>
        public void AppendTextBox(string controlKey, string overlayedCaption = null, string text = "", int maxLength = 0, double width = 72.0, double height = 48.0)
        {
            // A negative maxLength becomes 0, which for TextBox and PasswordBox means no limit.
            TextBox box = new TextBox { Text = text ?? "", MaxLength = Math.Max(0, maxLength), VerticalContentAlignment = VerticalAlignment.Center };
            TextBlock caption = AppendInput(controlKey, box, overlayedCaption, width, height);
            if (caption != null)
            {
                // The caption shows only while the box is empty. It is not hit-test visible, so
                // clicks reach the box below it.
                caption.Visibility = box.Text == "" ? Visibility.Visible : Visibility.Collapsed;
                box.TextChanged += (s, e) => caption.Visibility = box.Text == "" ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void AppendPasswordBox(string controlKey, string overlayedCaption = null, string password = "", int maxLength = 0, double width = 72.0, double height = 48.0)
        {
            PasswordBox box = new PasswordBox { Password = password ?? "", MaxLength = Math.Max(0, maxLength), VerticalContentAlignment = VerticalAlignment.Center };
            TextBlock caption = AppendInput(controlKey, box, overlayedCaption, width, height);
            if (caption != null)
            {
                caption.Visibility = box.Password == "" ? Visibility.Visible : Visibility.Collapsed;
                box.PasswordChanged += (s, e) => caption.Visibility = box.Password == "" ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void AppendCheckBox(string controlKey, string text = "", bool @checked = false, double width = 96.0, double height = 48.0, bool framed = false)
        {
            CheckBox box = new CheckBox
            {
                Content = new TextBlock { Text = text ?? "", TextWrapping = TextWrapping.Wrap },
                IsChecked = @checked,
                VerticalContentAlignment = VerticalAlignment.Center,
                MinHeight = height,
            };
            FrameworkElement element = box;
            if (framed)
                element = new Border { Child = box, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(4) };
            SetWidth(element, width);
            messageText.Inlines.Add(new InlineUIContainer(element) { BaselineAlignment = BaselineAlignment.Center });
            Register(controlKey, box);
        }

        public bool SetLeftImage(string path, double maxWidth = 200.0, double maxHeight = double.PositiveInfinity, double minWidth = 0, double minHeight = 0, VerticalAlignment verticalAlignment = VerticalAlignment.Center)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    return false;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole file during EndInit, so the image file is not held open
                // afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                // A Uri needs an absolute path, so relative paths are made absolute first.
                image.UriSource = new Uri(Path.GetFullPath(path));
                image.EndInit();
                leftImage.Source = image;
                leftImage.MaxWidth = maxWidth;
                leftImage.MaxHeight = maxHeight;
                leftImage.MinWidth = minWidth;
                leftImage.MinHeight = minHeight;
                leftImage.VerticalAlignment = verticalAlignment;
                leftImage.Visibility = Visibility.Visible;
                return true;
            }
            catch
            {
                // Any load or decode failure returns false and leaves the shown image unchanged.
                return false;
            }
        }

        #endregion

        #region buttons

        public void UseOKLabel()
        {
            okButton.Content = Localization.Common.ButtonOK;
        }

        public void ShowButtons(MainButtons buttons)
        {
            okButton.Visibility = Shown(buttons, MainButtons.OK);
            cancelButton.Visibility = Shown(buttons, MainButtons.Cancel);
            firstStepsButton.Visibility = Shown(buttons, MainButtons.FirstSteps);
            yesButton.Visibility = Shown(buttons, MainButtons.Yes);
            noButton.Visibility = Shown(buttons, MainButtons.No);
            UpdateDefaultAndCancel();
        }

        public void AddBottomButton(string controlKey, string text, string toolTip = null, bool? dialogResult = null, bool secondaryDefault = false, bool secondaryCancel = false, bool uniformWidth = true)
        {
            centerButtonPanel.Children.Add(CreateBottomButton(controlKey, text, toolTip, dialogResult, secondaryDefault, secondaryCancel, uniformWidth));
        }

        public void AddBottomRightButton(string controlKey, string text, string toolTip = null, bool? dialogResult = null, bool secondaryDefault = false, bool secondaryCancel = false, bool uniformWidth = true)
        {
            rightButtonPanel.Children.Add(CreateBottomButton(controlKey, text, toolTip, dialogResult, secondaryDefault, secondaryCancel, uniformWidth));
        }

        public void AddBottomLeftButton(string controlKey, string text, string toolTip = null, bool? dialogResult = null, bool secondaryDefault = false, bool secondaryCancel = false, bool uniformWidth = true)
        {
            leftButtonPanel.Children.Add(CreateBottomButton(controlKey, text, toolTip, dialogResult, secondaryDefault, secondaryCancel, uniformWidth));
        }

        private Button CreateBottomButton(string controlKey, string text, string toolTip, bool? dialogResult, bool secondaryDefault, bool secondaryCancel, bool uniformWidth)
        {
            Button button = new Button { Content = text ?? "", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(8, 0, 8, 0) };
            if (toolTip != null)
                button.ToolTip = toolTip;
            if (uniformWidth)
                button.MinWidth = okButton.MinWidth;
            // With the default dialogResult of null the button closes the window without setting
            // DialogResult.
            button.Click += (s, e) => CloseBy(controlKey, dialogResult);
            if (secondaryDefault)
                secondaryDefaults.Add(button);
            if (secondaryCancel)
                secondaryCancels.Add(button);
            Register(controlKey, button);
            // Run again so that a new secondary button takes Enter or Escape if no main button
            // holds it.
            UpdateDefaultAndCancel();
            return button;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // OK, Yes and First steps close with true; Cancel and No close with false. The key
            // reported comes from the button's Tag.
            bool result = button == okButton || button == yesButton || button == firstStepsButton;
            CloseBy((string)button.Tag, result);
        }

        /// <summary>Main buttons take Enter and Escape first; the secondary ones only while no main button does.</summary>
        private void UpdateDefaultAndCancel()
        {
            bool okShown = okButton.Visibility == Visibility.Visible;
            bool cancelShown = cancelButton.Visibility == Visibility.Visible;
            okButton.IsDefault = okShown;
            // Yes is the default only when OK is hidden; likewise No handles Escape only when
            // Cancel is hidden.
            yesButton.IsDefault = !okShown && yesButton.Visibility == Visibility.Visible;
            cancelButton.IsCancel = cancelShown;
            noButton.IsCancel = !cancelShown && noButton.Visibility == Visibility.Visible;
            bool mainDefault = okButton.IsDefault || yesButton.IsDefault;
            bool mainCancel = cancelButton.IsCancel || noButton.IsCancel;
            // Every secondary default gets Enter while no main button is the default, so with
            // several of them more than one carries IsDefault.
            foreach (Button b in secondaryDefaults)
                b.IsDefault = !mainDefault;
            foreach (Button b in secondaryCancels)
                b.IsCancel = !mainCancel;
        }

        #endregion

        #region values

        /// <summary>
        /// Text of a text or password box, "true"/"false"/"null" of a check box, "true"/"false" of a
        /// closing button or link (whether it closed the window); for "MessageWindow" the key of the
        /// control that closed the window ("null" if none). null for an unknown key.
        /// </summary>
        public string ControlValue(string controlKey)
        {
            if (controlKey == resultControlKey)
                return closingControlKey ?? valueNull;
            if (controlKey == null || !controls.TryGetValue(controlKey, out object control))
                return null;
            if (control is TextBox textBox)
                return textBox.Text;
            if (control is PasswordBox passwordBox)
                return passwordBox.Password;
            if (control is CheckBox checkBox)
                return checkBox.IsChecked == null ? valueNull : checkBox.IsChecked == true ? valueTrue : valueFalse;
            // A button or control link reports "true" only if it is the one that closed the
            // window.
            return controlKey == closingControlKey ? valueTrue : valueFalse;
        }

        /// <summary>The value of a check box (or closing control) as bool; null for other or unknown keys.</summary>
        public bool? BooleanControlValue(string controlKey)
        {
            if (controlKey == null || !controls.TryGetValue(controlKey, out object control))
                return null;
            if (control is CheckBox checkBox)
                return checkBox.IsChecked;
            if (control is TextBox || control is PasswordBox)
                return null;
            // Same rule as ControlValue: true only for the control that closed the window.
            return controlKey == closingControlKey;
        }

        #endregion

        #region non public

        private void CloseBy(string controlKey, bool? dialogResult)
        {
            // The key is recorded before closing, so it is kept even when DialogResult cannot be
            // set.
            closingControlKey = controlKey;
            if (dialogResult.HasValue)
            {
                try
                {
                    // On a window shown with ShowDialog, setting DialogResult closes it. On a
                    // window opened with Show it throws InvalidOperationException, and the code
                    // falls through to Close.
                    DialogResult = dialogResult;
                    return;
                }
                catch (InvalidOperationException)
                {
                    // shown modeless: DialogResult can't be set
                }
            }
            Close();
        }

        private void Register(string controlKey, object control)
        {
            // A control added with a null key is shown but can never be read.
            if (controlKey == null)
                return;
            // Registering a key a second time replaces the control but keeps the key's first place
            // in ControlKeys.
            if (!controls.ContainsKey(controlKey))
                controlKeys.Add(controlKey);
            controls[controlKey] = control;
        }

        private TextBlock AppendInput(string controlKey, Control box, string overlayedCaption, double width, double height)
        {
            // The height goes on the box itself, while SetWidth sizes the grid that holds the box
            // and its caption.
            box.Height = height;
            Grid grid = new Grid();
            grid.Children.Add(box);
            TextBlock caption = null;
            if (!string.IsNullOrEmpty(overlayedCaption))
            {
                caption = new TextBlock
                {
                    Text = overlayedCaption,
                    Foreground = Brushes.Gray,
                    Margin = new Thickness(6, 0, 6, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false,
                };
                grid.Children.Add(caption);
            }
            SetWidth(grid, width);
            messageText.Inlines.Add(new InlineUIContainer(grid) { BaselineAlignment = BaselineAlignment.Center });
            Register(controlKey, box);
            return caption;
        }

        private void SetWidth(FrameworkElement element, double width)
        {
            // Example: 72 gives 72 DIP. 0.5 with a message 400 wide gives 198, and 1.0 gives 398.
            // A width of 0 or below keeps the automatic width, and a share is never narrower than
            // 20.
            if (width > 1.0)
                element.Width = width;
            else if (width > 0)
            {
                relativeWidths.Add(new KeyValuePair<FrameworkElement, double>(element, width));
                // ActualWidth stays 0 until the first layout; messageText_SizeChanged then sets
                // the width.
                if (messageText.ActualWidth > 0)
                    element.Width = Math.Max(20, messageText.ActualWidth * width - 2);
            }
        }

        private void messageText_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs on every resize of the message, so shares follow the window's size.
            foreach (var pair in relativeWidths)
                pair.Key.Width = Math.Max(20, messageText.ActualWidth * pair.Value - 2);
        }

        private Hyperlink AppendLink(string text, Action action)
        {
            Hyperlink link = new Hyperlink(new Run(text ?? ""));
            link.Click += (s, e) =>
            {
                try
                {
                    action();
                }
                catch
                {
                    // a link whose target can't be started does nothing
                }
            };
            messageText.Inlines.Add(link);
            return link;
        }

        private static Run StyledRun(string text, TextFontStyle fontStyle)
        {
            Run run = new Run(text ?? "");
            if ((fontStyle & TextFontStyle.Bold) != 0)
                run.FontWeight = FontWeights.Bold;
            if ((fontStyle & TextFontStyle.Italic) != 0)
                run.FontStyle = FontStyles.Italic;
            if ((fontStyle & TextFontStyle.Underline) != 0)
                run.TextDecorations = TextDecorations.Underline;
            return run;
        }

        private static Visibility Shown(MainButtons buttons, MainButtons button)
        {
            return (buttons & button) == button ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A Hyperlink is a Span, so link text counts. Input controls in InlineUIContainers add no
        /// text.
        /// </summary>
        private static string InlinesText(InlineCollection inlines)
        {
            StringBuilder text = new StringBuilder();
            foreach (Inline inline in inlines)
            {
                if (inline is Run run)
                    text.Append(run.Text);
                else if (inline is LineBreak)
                    text.Append(Environment.NewLine);
                else if (inline is Span span)
                    text.Append(InlinesText(span.Inlines));
            }
            return text.ToString();
        }

        #endregion
    }
}
