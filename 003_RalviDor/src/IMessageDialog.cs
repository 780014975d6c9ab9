/*
 * Declares a COM-visible message dialog that a caller fills piece by piece and then shows. Text,
 * links, text boxes, password boxes and check boxes are appended to the body, and buttons are
 * added along the bottom. ShowModal displays the result, and the ShowMessage family covers the
 * common cases in a single call. The int and string codes for buttons, alignment, font style and
 * dialog results are exposed as get-only properties, so late-bound callers can read them instead
 * of writing numbers by hand.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface IMessageDialog
    {
        string Title { get; set; }
        string Message { get; set; }
        /// <summary>
        /// Typed as a plain int, so the Alignment getters below are where valid codes come from.
        /// ShowMessage defaults its own messageAlignment argument to 3.
        /// </summary>
        int MessageAlignment { get; set; }
        bool ShowIconRedHat { get; set; }
        bool DontShowAgain { get; set; }
        bool ShowDontShowAgain { get; set; }
        bool ShowFirstStepsButton { get; set; }
        bool ShowCancelButton { get; set; }
        double Width { get; set; }
        double ActualWidth { get; }
        bool Topmost { get; set; }
        bool Result { get; }
        string[] ControlKeys { get; }
        int ShowMessageOwnerHwnd { get; set; }
        /// <summary>
        /// The default maxHeight of positive infinity leaves the height uncapped, while the width
        /// stops at 200. verticalAlignment is an int code, and the VAlignment getters supply the
        /// values.
        /// </summary>
        bool SetLeftImage(string path, double maxWidth = 200, double maxHeight = double.PositiveInfinity, double minWidth = 0, double minHeight = 0, int verticalAlignment = 1);
        void UseOKLabel();
        /// <summary>
        /// buttons is an int code taken from the Buttons getters. ShowMessage passes the same kind
        /// of value through its buttons argument, which defaults to 1.
        /// </summary>
        void ShowButtons(int buttons);
        void Clear();
        void AppendText(string text, int fontStyle = 0);
        void AppendSizedText(string text, double sizeInDIPixels, int fontStyle = 0);
        void AppendLineBreak(int count = 1);
        void AppendWebLink(string text, string uri);
        void AppendProcessStartLink(string text, string fileName, string arguments = null);
        /// <summary>
        /// dialogResult travels as text, not as a bool. It defaults to the string "true" here,
        /// while the bottom-button methods default to "null". DialogResultTrue, DialogResultFalse
        /// and DialogResultNull expose the strings.
        /// </summary>
        void AppendControlLink(string controlKey, string text, string dialogResult = "true");
        void AppendTextBox(string controlKey, string overlayedCaption = null, string text = "", int maxLength = 0, double width = 72, double height = 48);
        void AppendPasswordBox(string controlKey, string overlayedCaption = null, string password = "", int maxLength = 0, double width = 72, double height = 48);
        void AppendCheckBox(string controlKey, string text = "", bool @checked = false, double width = 96, double height = 48, bool framed = false);
        void AddBottomButton(string controlKey, string text, string dialogResult = "null", bool secondaryDefault = false, bool secondaryCancel = false, bool uniformWidth = true, string toolTip = null);
        void AddBottomRightButton(string controlKey, string text, string dialogResult = "null", bool secondaryDefault = false, bool secondaryCancel = false, bool uniformWidth = true, string toolTip = null);
        void AddBottomLeftButton(string controlKey, string text, string dialogResult = "null", bool secondaryDefault = false, bool secondaryCancel = false, bool uniformWidth = true, string toolTip = null);
        /// <summary>
        /// The owner is given as an int window handle, as with ShowMessageOwnerHwnd.
        /// ShowSclipWriterInfo defaults its owner to 0.
        /// </summary>
        bool ShowModal(int ownerHwnd);
        void Close();

        string ShowMessage(string message, string title = null, bool topmost = false, int buttons = 1, string imagePath = null, int messageAlignment = 3);
        /// <summary>
        /// The box width defaults to 1 here but to 72 in AppendTextBox, so the two entry points
        /// size the box differently when left to their defaults.
        /// </summary>
        string ShowMessageWithTextBox(string message, string title, string overlayCaption = null, string text = null, int maxTextLength = 0, double textBoxWidth = 1, double textBoxHeight = 48, bool topmost = false, bool showCancel = true, int messageAlignment = 3);
        string ShowMessageWithPasswordBox(string message, string title, string overlayCaption = null, string password = null, int maxPasswordLength = 0, double passwordBoxWidth = 1, double passwordBoxHeight = 48, bool topmost = false, bool showCancel = true, int messageAlignment = 3);
        /// <summary>
        /// Looks up a control by the key string it was given in an Append or Add call.
        /// ControlValueChecked, ControlValueUnchecked and ControlValueNull are the string constants
        /// exposed for comparing such values.
        /// </summary>
        string ControlValue(string controlKey);
        bool ShowSclipWriterInfo(string title, bool dontShowAgain = false, int ownerHwnd = 0);

        string ControlValueChecked { get; }
        string ControlValueUnchecked { get; }
        string ControlValueNull { get; }
        string ResultControlKey { get; }
        string FirstStepsControlKey { get; }
        string OKControlKey { get; }
        string CancelControlKey { get; }
        string YesControlKey { get; }
        string NoControlKey { get; }
        string ActivateControlKey { get; }

        /// <summary>
        /// Button codes are read-only ints, and combined names such as ButtonsYesNoCancel sit
        /// beside the single ones. Treat each as a code to pass on, not as something to build from
        /// the others.
        /// </summary>
        int ButtonsNone { get; }
        int ButtonsOK { get; }
        int ButtonsCancel { get; }
        int ButtonsOKCancel { get; }
        int ButtonsFirstSteps { get; }
        int ButtonsYes { get; }
        int ButtonsNo { get; }
        int ButtonsYesCancel { get; }
        int ButtonsYesNo { get; }
        int ButtonsYesNoCancel { get; }

        /// <summary>
        /// Alignment codes for MessageAlignment and the messageAlignment arguments.
        /// </summary>
        int AlignmentLeft { get; }
        int AlignmentRight { get; }
        int AlignmentCenter { get; }
        int AlignmentJustify { get; }

        int FontStyleNormal { get; }
        int FontStyleBold { get; }
        int FontStyleItalic { get; }
        int FontStyleBoldItalic { get; }
        int FontStyleUnderline { get; }

        int VAlignmentTop { get; }
        int VAlignmentCenter { get; }
        int VAlignmentBottom { get; }
        int VAlignmentStretch { get; }

        /// <summary>
        /// Three string results cover true, false and null, a third state that a bool could not
        /// carry.
        /// </summary>
        string DialogResultNull { get; }
        string DialogResultTrue { get; }
        string DialogResultFalse { get; }
    }


}
