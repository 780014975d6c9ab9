/*
 * Gives COM callers a dialog builder over a MessageWindow. Property setters and Append and Add
 * calls shape one window created on first use. ShowModal displays that window, and ControlValue
 * reads entered values back afterwards. The ShowMessage family instead makes static calls on
 * MessageWindow that are not given this window, and takes the owner from ShowMessageOwnerHwnd.
 * Integers and strings from callers become WPF and MessageWindow enum values here: flags are
 * masked with the union of their defined values, undefined alignments fall back to a default, and
 * "true" and "false" become dialog results.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace RalviDor
{
    /// <summary>
    /// The class is exposed to COM with no generated class interface, so COM callers use it only
    /// through IMessageDialog.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class MessageDialog : IMessageDialog
    {

        #region public

        /// <summary>
        /// A null title or message is stored as an empty string.
        /// </summary>
        public String Title { get { return window.Title; } set { window.Title = value ?? ""; } }

        public String Message { get { return window.Message; } set { window.Message = value ?? ""; } }

        public int MessageAlignment
        {
            get
            {
                return (int)window.MessageAlignment;
            }
            set
            {
                // An integer with no named TextAlignment member is ignored and the current
                // alignment is kept. With WPF's values 0 to 3, a value of 7 changes nothing.
                if (Enum.IsDefined(typeof(TextAlignment), value))
                {
                    window.MessageAlignment = (TextAlignment)value;
                }
            }
        }

        public bool ShowIconRedHat
        {
            get
            {
                return window.ShowIconRedHat;
            }
            set
            {
                window.ShowIconRedHat = value;
            }
        }

        public bool DontShowAgain
        {
            get
            {
                return window.DontShowAgain;
            }
            set
            {
                window.DontShowAgain = value;
            }
        }

        public bool ShowDontShowAgain
        {
            get
            {
                return window.ShowDontShowAgain;
            }
            set
            {
                window.ShowDontShowAgain = value;
            }
        }
        public bool ShowFirstStepsButton
        {
            get
            {
                return window.ShowFirstStepsButton;
            }
            set
            {
                window.ShowFirstStepsButton = value;
            }
        }

        public bool ShowCancelButton
        {
            get
            {
                return window.ShowCancelButton;
            }
            set
            {
                window.ShowCancelButton = value;
            }
        }
        public Double Width
        {
            get
            {
                return window.Width;
            }
            set
            {
                // Negative widths are ignored. Zero and positive values, including infinity, go to
                // the window.
                if (value >= 0.0)
                {
                    window.Width = value;
                }
            }
        }

        public Double ActualWidth
        {
            get
            {
                return window.ActualWidth;
            }
        }

        public bool Topmost
        {
            get
            {
                return window.Topmost;
            }
            set
            {
                window.Topmost = value;
            }
        }

        /// <summary>
        /// This holds the outcome of the last ShowModal call and is false before the first one.
        /// </summary>
        public Boolean Result { get; private set; }

        public String[] ControlKeys { get { return window.ControlKeys; } }

        /// <summary>
        /// This owner handle is used only by the ShowMessage, text box and password box methods,
        /// not by ShowModal, which takes its own handle.
        /// </summary>
        public Int32 ShowMessageOwnerHwnd { get; set; }

        #endregion

        #region resources
        /// <summary>
        /// These strings are what ConvertDialogResult recognizes. Other strings, including this
        /// "null", mean no dialog result.
        /// </summary>
        internal const String dialogResultNull = "null";
        internal const String dialogResultTrue = "true";
        internal const String dialogResultFalse = "false";

        /// <summary>
        /// The checked and unchecked values match the dialog result strings, so check boxes and
        /// results share one vocabulary.
        /// </summary>
        public String ControlValueChecked { get { return dialogResultTrue; } }
        public String ControlValueUnchecked { get { return dialogResultFalse; } }
        public String ControlValueNull { get { return dialogResultNull; } }

        /// <summary>
        /// These keys let COM callers name the built-in controls in ControlValue without knowing
        /// the strings.
        /// </summary>
        public String ResultControlKey { get { return "MessageWindow"; } }
        public String FirstStepsControlKey { get { return "FirstSteps"; } }
        public String OKControlKey { get { return "OKButton"; } }
        public String CancelControlKey { get { return "CancelButton"; } }
        public String YesControlKey { get { return "YesButton"; } }
        public String NoControlKey { get { return "NoButton"; } }
        public String ActivateControlKey { get { return "ActivateButton"; } }

        /// <summary>
        /// The enum values are published as integers so COM callers can combine them and pass them
        /// back to ShowButtons or ShowMessage.
        /// </summary>
        public Int32 ButtonsNone { get { return (Int32)MessageWindow.MainButtons.None; } }
        public Int32 ButtonsOK { get { return (Int32)MessageWindow.MainButtons.OK; } }
        public Int32 ButtonsCancel { get { return (Int32)MessageWindow.MainButtons.Cancel; } }
        public Int32 ButtonsOKCancel { get { return (Int32)MessageWindow.MainButtons.OKCancel; } }
        public Int32 ButtonsFirstSteps { get { return (Int32)MessageWindow.MainButtons.FirstSteps; } }
        public Int32 ButtonsYes { get { return (Int32)MessageWindow.MainButtons.Yes; } }
        public Int32 ButtonsNo { get { return (Int32)MessageWindow.MainButtons.No; } }
        public Int32 ButtonsYesCancel { get { return (Int32)MessageWindow.MainButtons.YesCancel; } }
        public Int32 ButtonsYesNo { get { return (Int32)MessageWindow.MainButtons.YesNo; } }
        public Int32 ButtonsYesNoCancel { get { return (Int32)MessageWindow.MainButtons.YesNoCancel; } }

        /// <summary>
        /// These values are what MessageAlignment and the messageAlignment parameters accept.
        /// </summary>
        public Int32 AlignmentLeft { get { return (Int32)TextAlignment.Left; } }
        public Int32 AlignmentRight { get { return (Int32)TextAlignment.Right; } }
        public Int32 AlignmentCenter { get { return (Int32)TextAlignment.Center; } }
        public Int32 AlignmentJustify { get { return (Int32)TextAlignment.Justify; } }

        /// <summary>
        /// These values are what the fontStyle parameters accept. They are masked before use.
        /// </summary>
        public Int32 FontStyleNormal { get { return (int)MessageWindow.TextFontStyle.Normal; } }
        public Int32 FontStyleBold { get { return (int)MessageWindow.TextFontStyle.Bold; } }
        public Int32 FontStyleItalic { get { return (int)MessageWindow.TextFontStyle.Italic; } }
        public Int32 FontStyleBoldItalic { get { return (int)MessageWindow.TextFontStyle.BoldItalic; } }
        public Int32 FontStyleUnderline { get { return (int)MessageWindow.TextFontStyle.Underline; } }

        /// <summary>
        /// These values are what SetLeftImage's verticalAlignment parameter accepts.
        /// </summary>
        public Int32 VAlignmentTop { get { return (Int32)VerticalAlignment.Top; } }
        public Int32 VAlignmentCenter { get { return (Int32)VerticalAlignment.Center; } }
        public Int32 VAlignmentBottom { get { return (Int32)VerticalAlignment.Bottom; } }
        public Int32 VAlignmentStretch { get { return (Int32)VerticalAlignment.Stretch; } }

        public String DialogResultNull { get { return dialogResultNull; } }
        public String DialogResultTrue { get { return dialogResultTrue; } }
        public String DialogResultFalse { get { return dialogResultFalse; } }

        #endregion

        /// <summary>
        /// The constructor builds masks from the enums' defined values. For instance, members 0, 1
        /// and 2 give a mask of 3, and a passed 6 is then reduced to 2.
        /// </summary>
        public MessageDialog()
        {
            // compute all allowed textstyles
            validFontStyles = 0;
            Array a = Enum.GetValues(typeof(MessageWindow.TextFontStyle));
            // Each boxed enum value unboxes to int here, which works because both enums use int as
            // their underlying type.
            foreach (int v in a)
            {
                validFontStyles |= v;
            }

            validButtons = 0;
            Array b = Enum.GetValues(typeof(MessageWindow.MainButtons));
            foreach (int v in b)
            {
                validButtons |= v;
            }
        }

        /// <summary>
        /// Bits outside the known buttons are dropped, and null texts become empty strings. An
        /// undefined alignment falls back to Justify. The returned string comes unchanged from
        /// MessageWindow.ShowMessage.
        /// </summary>
        public String ShowMessage(String message, String title = null, Boolean topmost = false, Int32 buttons = (Int32)MessageWindow.MainButtons.OK, String imagePath = null, Int32 messageAlignment = (int)TextAlignment.Justify)
        {
            // prevent calling internal methods with invalid parameter values
            buttons &= validButtons;

            return MessageWindow.ShowMessage(ShowMessageOwnerHwnd, message ?? "", title ?? "", topmost, (MessageWindow.MainButtons)buttons, imagePath, ConvertTextAlignment(messageAlignment, TextAlignment.Justify));
        }

        /// <summary>
        /// The button sets by name, as the grid's callers pass them (values of MessageWindow.MainButtons).
        /// </summary>
        public enum MessageDialogButton
        {
            Ok = MessageWindow.MainButtons.OK,
        }

        /// <summary>
        /// The kind of a plain OK message, as the tree's callers pass it; an information is the message window
        /// as it is, without the red-hat warning icon.
        /// </summary>
        public enum MessageIcon
        {
            Information,
        }

        /// <summary>
        /// The typed button value is cast back to its MainButtons integer and masked like any other
        /// input.
        /// </summary>
        public String ShowMessage(String message, String title, Boolean topmost, MessageDialogButton buttons)
        {
            return ShowMessage(message, title, topmost, (Int32)buttons);
        }

        /// <summary>
        /// The icon argument does not change the call: every MessageIcon gives a plain OK message,
        /// matching the single Information member.
        /// </summary>
        public String ShowMessage(String message, String title, Boolean topmost, MessageIcon icon)
        {
            return ShowMessage(message, title, topmost, (Int32)MessageWindow.MainButtons.OK);
        }

        /// <summary>
        /// Only the message and title are replaced when null. The caption and initial text are
        /// passed as given, and the alignment is converted with a Justify fallback.
        /// </summary>
        public String ShowMessageWithTextBox(String message, String title, String overlayCaption = null, String text = null, Int32 maxTextLength = 0, Double textBoxWidth = 1.0, Double textBoxHeight = 48.0, Boolean topmost = false, Boolean showCancel = true, int messageAlignment = (int)TextAlignment.Justify)
        {
            return MessageWindow.ShowMessageWithTextBox(ShowMessageOwnerHwnd, message ?? "", title ?? "", overlayCaption, text, maxTextLength, textBoxWidth, textBoxHeight, topmost, showCancel, ConvertTextAlignment(messageAlignment, TextAlignment.Justify));
        }

        public String ShowMessageWithPasswordBox(String message, String title, String overlayCaption = null, String password = null, Int32 maxPasswordLength = 0, Double passwordBoxWidth = 1.0, Double passwordBoxHeight = 48.0, Boolean topmost = false, Boolean showCancel = true, int messageAlignment = (int)TextAlignment.Justify)
        {
            return MessageWindow.ShowMessageWithPasswordBox(ShowMessageOwnerHwnd, message ?? "", title ?? "", overlayCaption, password, maxPasswordLength, passwordBoxWidth, passwordBoxHeight, topmost, showCancel, ConvertTextAlignment(messageAlignment, TextAlignment.Justify));
        }

        /// <summary>
        /// An undefined verticalAlignment falls back to Center. The boolean result comes from the
        /// window's own SetLeftImage.
        /// </summary>
        public Boolean SetLeftImage(String path, Double maxWidth = 200.0, Double maxHeight = Double.PositiveInfinity, Double minWidth = 0, Double minHeight = 0, Int32 verticalAlignment = (Int32)VerticalAlignment.Center)
        {
            return window.SetLeftImage(path, maxWidth, maxHeight, minWidth, minHeight, ConvertVerticalAlignment(verticalAlignment, VerticalAlignment.Center));
        }

        public void UseOKLabel()
        {
            window.UseOKLabel();
        }

        public void ShowButtons(Int32 buttons)
        {
            // prevent calling internal methods with invalid parameter values
            buttons &= validButtons;

            // Unknown bits were removed above, so the cast passes only bits that MainButtons
            // defines.
            window.ShowButtons((MessageWindow.MainButtons)buttons);
        }

        public void Clear()
        {
            window.Clear();
        }

        /// <summary>
        /// Unknown style bits are dropped and null text becomes empty before the window appends the
        /// run.
        /// </summary>
        public void AppendText(String text, Int32 fontStyle = (int)MessageWindow.TextFontStyle.Normal)
        {
            // prevent calling internal methods with invalid parameter values
            fontStyle &= validFontStyles;

            window.Append(text ?? "", (MessageWindow.TextFontStyle)fontStyle);
        }

        public void AppendSizedText(String text, Double sizeInDIPixels, Int32 fontStyle = (int)MessageWindow.TextFontStyle.Normal)
        {
            // prevent calling internal methods with invalid parameter values
            fontStyle &= validFontStyles;

            window.Append(text ?? "", sizeInDIPixels, (MessageWindow.TextFontStyle)fontStyle);
        }

        public void AppendLineBreak(Int32 count = 1)
        {
            window.AppendLineBreak(count);
        }

        public void AppendWebLink(String text, String uri)
        {
            window.AppendWebLink(text ?? "", uri ?? "");
        }

        public void AppendProcessStartLink(String text, String fileName, String arguments = null)
        {
            window.AppendProcessStartLink(text ?? "", fileName ?? "", arguments);
        }

        /// <summary>
        /// The dialog result string is converted, so "True" and "true" both give true, and any
        /// other text gives a link with no result.
        /// </summary>
        public void AppendControlLink(String controlKey, String text, String dialogResult = dialogResultTrue)
        {
            window.AppendControlLink(controlKey, text ?? "", ConvertDialogResult(dialogResult));
        }

        /// <summary>
        /// Only the initial text is replaced when null. The caption may stay null.
        /// </summary>
        public void AppendTextBox(String controlKey, String overlayedCaption = null, String text = "", Int32 maxLength = 0, Double width = 72.0, Double height = 48.0)
        {
            window.AppendTextBox(controlKey, overlayedCaption, text ?? "", maxLength, width, height);
        }

        public void AppendPasswordBox(String controlKey, String overlayedCaption = null, String password = "", Int32 maxLength = 0, Double width = 72.0, Double height = 48.0)
        {
            window.AppendPasswordBox(controlKey, overlayedCaption, password ?? "", maxLength, width, height);
        }

        public void AppendCheckBox(String controlKey, String text = "", Boolean @checked = false, Double width = 96.0, Double height = 48.0, Boolean framed = false)
        {
            window.AppendCheckBox(controlKey, text ?? "", @checked, width, height, framed);
        }

        /// <summary>
        /// An empty tooltip is turned into null, so both mean the same thing to the window. The
        /// same rule holds in the two methods below.
        /// </summary>
        public void AddBottomButton(String controlKey, String text, String dialogResult = dialogResultNull, Boolean secondaryDefault = false, Boolean secondaryCancel = false, Boolean uniformWidth = true, String toolTip = null)
        {
            if (toolTip == "")
            {
                toolTip = null;
            }
            window.AddBottomButton(controlKey, text ?? "", toolTip, ConvertDialogResult(dialogResult), secondaryDefault, secondaryCancel, uniformWidth);
        }

        public void AddBottomRightButton(String controlKey, String text, String dialogResult = dialogResultNull, Boolean secondaryDefault = false, Boolean secondaryCancel = false, Boolean uniformWidth = true, String toolTip = null)
        {
            if (toolTip == "")
            {
                toolTip = null;
            }
            window.AddBottomRightButton(controlKey, text ?? "", toolTip, ConvertDialogResult(dialogResult), secondaryDefault, secondaryCancel, uniformWidth);
        }

        public void AddBottomLeftButton(String controlKey, String text, String dialogResult = dialogResultNull, Boolean secondaryDefault = false, Boolean secondaryCancel = false, Boolean uniformWidth = true, String toolTip = null)
        {
            if (toolTip == "")
            {
                toolTip = null;
            }
            window.AddBottomLeftButton(controlKey, text ?? "", toolTip, ConvertDialogResult(dialogResult), secondaryDefault, secondaryCancel, uniformWidth);
        }

        /// <summary>
        /// Only a positive handle becomes the owner. Result keeps whether the dialog closed with
        /// true, and null counts as false.
        /// </summary>
        public Boolean ShowModal(Int32 ownerHwnd)
        {
            if (ownerHwnd > 0)
            {
                WindowInteropHelper interopHelper = new WindowInteropHelper(window);
                interopHelper.Owner = new IntPtr(ownerHwnd);
            }
            return (Result = window.ShowDialog() == true);
        }

        /// <summary>
        /// Close uses the field rather than the property, so no window is created just to be
        /// closed.
        /// </summary>
        public void Close()
        {
            if (_window != null)
            {
                _window.Close();
            }
        }

        /// <summary>
        /// Keys are the controlKey strings given to the Append and Add methods or the built-in keys
        /// above.
        /// </summary>
        public String ControlValue(String controlKey)
        {
            return window.ControlValue(controlKey);
        }

        #region Miscellaneous

        /// <summary>
        /// Unlike ShowModal, this accepts any non-zero handle as the owner. It uses its own window,
        /// not the shared one.
        /// </summary>
        public Boolean ShowSclipWriterInfo(String title, Boolean dontShowAgain = false, Int32 ownerHwnd = 0)
        {
            SclipWriterInfoWindow w = new SclipWriterInfoWindow { Title = title, DontShowAgain = dontShowAgain };
            if (ownerHwnd != 0)
            {
                WindowInteropHelper interopHelper = new WindowInteropHelper(w);
                interopHelper.Owner = new IntPtr(ownerHwnd);
            }
            bool? result = w.ShowDialog();
            // The result is true only when the window was confirmed and its don't-show-again box
            // ends up ticked.
            return ((result == true) && w.DontShowAgain);
        }

        #endregion

        #region non public

        /// <summary>
        /// This field stays null until a member reads window. Close checks the field so it can tell
        /// whether a window exists.
        /// </summary>
        private MessageWindow _window = null;

        /// <summary>
        /// These masks are set once in the constructor and used to clip incoming style and button
        /// integers.
        /// </summary>
        int validFontStyles = 0;
        private int validButtons = 0;

        /// <summary>
        /// Every member that shapes or shows the dialog goes through this property, so they all act
        /// on one MessageWindow per instance.
        /// </summary>
        private MessageWindow window
        {
            get
            {
                if (_window == null)
                {
                    _window = new MessageWindow();
                }
                return _window;
            }
        }

        /// <summary>
        /// Undefined integers give the default. With WPF's values Left 0, Right 1, Center 2 and
        /// Justify 3, an input of 2 gives Center and an input of 9 gives the default.
        /// </summary>
        private static TextAlignment ConvertTextAlignment(int messageAlignment, TextAlignment defaultValue)
        {
            TextAlignment result = defaultValue;
            if (Enum.IsDefined(typeof(TextAlignment), messageAlignment))
            {
                result = (TextAlignment)messageAlignment;
            }
            return result;
        }

        /// <summary>
        /// This follows the same rule with WPF's values Top 0, Center 1, Bottom 2 and Stretch 3, so
        /// 5 gives the default.
        /// </summary>
        private static VerticalAlignment ConvertVerticalAlignment(int verticalAlignment, VerticalAlignment defaultValue)
        {
            VerticalAlignment result = defaultValue;
            if (Enum.IsDefined(typeof(VerticalAlignment), verticalAlignment))
            {
                result = (VerticalAlignment)verticalAlignment;
            }
            return result;
        }

        /// <summary>
        /// dialogResult must not be null, because ToLowerInvariant is called on it directly.
        /// </summary>
        private static bool? ConvertDialogResult(String dialogResult)
        {
            bool? result = null;
            // The comparison ignores case by lowering the input first. The case labels are already
            // lowercase.
            switch (dialogResult.ToLowerInvariant())
            {
                case dialogResultTrue:
                    result = true;
                    break;
                case dialogResultFalse:
                    result = false;
                    break;
            }
            return result;
        }

        #endregion
    }
}
