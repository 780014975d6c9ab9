/*
 * Wraps a WPF chat window, ValreRiaChatWindow, as a COM object so a COM host can open it modeless
 * or modal and read back the chat file name and typist. Every Show method builds a new window and
 * stores it in _valreRiaChatWindow. Each Show method then subscribes to the window's ProcessingKey
 * so each key is passed on to the host through this class's ProcessingKey event. The modal methods
 * copy ChatFilename and Typist once ShowDialog returns. CloseValreRiaAppWindow copies the same
 * values, unhooks the handler and drops the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;

namespace RalviDor
{
    /// <summary>
    /// COM clients bind to this Guid and these DispIds, and the dual interface allows both vtable
    /// and late-bound calls, so changing them breaks existing callers.
    /// </summary>
    [Guid("E1D1FC35-00C7-4EBC-A87A-643284C967A0"), ComVisible(true)]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IChatMessageWindow
    {
        [DispId(9008)]
        void Show(string thisUserName, string pathOfFile = "");


        [DispId(9009)]
        void ShowModal(string thisUserName, string pathOfFile = "");

        [DispId(9010)]
        string ShowModalGetFilename(string thisUserName, string pathOfFile = "");

        [DispId(9011)]
        object SetSpecificFunction(ChatMessageWindow.ChatMessageFunctions setThisFunction, ref object setThisValue);

        [DispId(9012)]
        string ChatFilename { get; set; }

        [DispId(9013)]
        string Typist { get; set; }

        [DispId(9014)]
        void CloseValreRiaAppWindow();

        [DispId(9015)]
        bool TurnOffDpiAwareness();
    };

    /// <summary>
    /// ClassInterfaceType.None exposes only IChatMessageWindow to COM, while ComSourceInterfaces
    /// lets COM sinks receive the events declared on IChatMessageEvents.
    /// </summary>
    [Guid("C4E9E5AC-BB5E-4548-8E78-12AB4084B877"), ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IChatMessageEvents))]
    public class ChatMessageWindow : IChatMessageWindow
    {
        /// <summary>
        /// Holds the most recently created window; each Show call replaces it, and
        /// CloseValreRiaAppWindow sets it to null.
        /// </summary>
        private ValreRiaChatWindow _valreRiaChatWindow;
        [DllImport("Shcore.dll")]
        static extern IntPtr SetProcessDpiAwareness(int value);
        public event ProcessingGridKeyDel ProcessingFolderCheckKey;
        public event ProcessingKeyChatDel ProcessingKey;
        protected void OnProcessingKey(string commandKey, string subKey, ref string keyValue)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            ProcessingKeyChatDel handler = ProcessingKey;
            if (handler != null)
            {
                handler(commandKey, subKey, ref keyValue);
            }
        }
        /// <summary>
        /// Passing 0 asks Windows to treat the process as DPI unaware; false means the call threw,
        /// for example when Shcore.dll or its entry point cannot be found.
        /// </summary>
        public bool TurnOffDpiAwareness()
        {
            try
            {
                SetProcessDpiAwareness(0);
                return true;
            }
            catch
            {
                return false;
            }

        }

        public string ChatFilename { get; set; }
        public string Typist { get; set; }

        public ChatMessageWindow()
        {

        }
        /// <summary>
        /// A null keyValue becomes "" before it is forwarded. On SetFilename, the window's file
        /// name and typist are copied here so the host can read them while the window is still
        /// open.
        /// </summary>
        private object _valreRiaChatWindow_ProcessingKey(ValreRiaChatWindow.ProcessingWFChatControlKeys processKey, object keyValue)
        {
            object retValue = new object();
            var thisKeyValue = keyValue == null ? "" : keyValue.ToString();
            switch (processKey)
            {
                case ValreRiaChatWindow.ProcessingWFChatControlKeys.SetFilename:
                    ChatFilename = _valreRiaChatWindow.ChatFilename;
                    Typist = _valreRiaChatWindow.Typist;
                    break;
                default:
                    break;
            }
            // The host hears each key of the chat window as its name, with the value (SetFilename: the chat file).
            OnProcessingKey(processKey.ToString(), "", ref thisKeyValue);
            return retValue;

        }

        ~ChatMessageWindow()
        {

        }


        public void Show(string userName, string pathOfFile = "")
        {
            _valreRiaChatWindow = new ValreRiaChatWindow(userName, pathOfFile);
            _valreRiaChatWindow.ProcessingKey += _valreRiaChatWindow_ProcessingKey;
            // This lets the WPF window receive keyboard input when it runs under a Windows Forms
            // message loop.
            ElementHost.EnableModelessKeyboardInterop(_valreRiaChatWindow);

            // Show returns at once, so ChatFilename changes later only through SetFilename or
            // CloseValreRiaAppWindow.
            _valreRiaChatWindow.Show();
        }
        public void ShowModal(string userName, string pathOfFile = "")
        {
            _valreRiaChatWindow = new ValreRiaChatWindow(userName, pathOfFile);
            _valreRiaChatWindow.ProcessingKey += _valreRiaChatWindow_ProcessingKey;
            ElementHost.EnableModelessKeyboardInterop(_valreRiaChatWindow);
            // ShowDialog blocks until the window closes, so the two copies below read the window's
            // final values.
            GridViewHelper.WithoutFolderCheck(ProcessingFolderCheckKey, () => { _valreRiaChatWindow.ShowDialog(); });
            ChatFilename = _valreRiaChatWindow.ChatFilename;
            Typist = _valreRiaChatWindow.Typist;
        }

        public string ShowModalGetFilename(string userName, string pathOfFile = "")
        {
            _valreRiaChatWindow = new ValreRiaChatWindow(userName, pathOfFile);
            _valreRiaChatWindow.ProcessingKey += _valreRiaChatWindow_ProcessingKey;
            ElementHost.EnableModelessKeyboardInterop(_valreRiaChatWindow);
            GridViewHelper.WithoutFolderCheck(ProcessingFolderCheckKey, () => { _valreRiaChatWindow.ShowDialog(); });
            ChatFilename = _valreRiaChatWindow.ChatFilename;
            Typist = _valreRiaChatWindow.Typist;
            var retValue = "";
            // With file name "c.txt" and typist "T", the result is "c.txt*T"; an empty file name
            // returns "".
            if (ChatFilename != "")
            {
                retValue = ChatFilename + "*" + Typist;
            }
            return retValue;
        }

        [ComVisible(true)]
        public enum ChatMessageFunctions
        {
            SetCallingUser
        }

        public object SetSpecificFunction(ChatMessageWindow.ChatMessageFunctions thisFunction, ref object thisValue)
        {
            object retValue = new object();
            return retValue;

        }
        [ComVisible(true)]
        public delegate void ProcessingKeyChatDel(string commandKey, string subKey, ref string keyValue);

        public void CloseValreRiaAppWindow()
        {
            if (_valreRiaChatWindow != null)
            {
                ChatFilename = _valreRiaChatWindow.ChatFilename;
                Typist = _valreRiaChatWindow.Typist;
                // Unhooking before the reference is dropped stops this object from receiving
                // further keys from that window.
                _valreRiaChatWindow.ProcessingKey -= _valreRiaChatWindow_ProcessingKey;
                _valreRiaChatWindow = null;
            }
        }
    }
}
