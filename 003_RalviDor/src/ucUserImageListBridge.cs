using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RalviDor
{
    /// <summary>
    /// COM control the host creates for the user image list: hosts the WPF ucUserImageList in an
    /// ElementHost, forwards IUserImageList calls to it and raises its keys as string commands.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IUserImageListComHelperEvents))]
    [ComVisibleAttribute(true)]
    [Guid("47C0526F-BF62-469F-B880-C29656C88543")]
    public partial class ucUserImageListBridge : UserControl, IUserImageList
    {
        private string debugName
        {
            get { return "ucUserImageListBridge"; }
        }

        public ucUserImageListBridge()
        {
            InitializeComponent();
            // ucUserImageList1 exists only after InitializeComponent.
            ucUserImageList1.ProcessingKey += ucUserImageList1_ProcessingKey;
        }

        /// <summary>
        /// A user key goes to the host with the user's folder path as value and the user name as
        /// sub key; dropped files go as "\x01f1\x01f2\x01" with the target folder as sub key.
        /// </summary>
        private object ucUserImageList1_ProcessingKey(UserImageListHelper.ProcessingUserImageListKeys processKey, object keyValue)
        {
            // The key name goes to the debug file before the key is forwarded.
            DebugFile.SetDebugText(debugName, 16, "ucUserImageListBridge()", "ProcessingKey: " + processKey.ToString(), false);
            string keyString = "";
            switch (processKey)
            {
                case UserImageListHelper.ProcessingUserImageListKeys.DropFiles:
                    UserImageListHelper.DropFilesList dropFilesList = (UserImageListHelper.DropFilesList)keyValue;
                    // Every file name is framed by \x01 on both sides. Files "a" and "b" give
                    // "\x01a\x01b\x01"; an empty list gives "\x01".
                    keyString = "\x01";
                    foreach (string filename in dropFilesList.FileList)
                    {
                        keyString += filename + "\x01";
                    }
                    // keyString goes by ref, so the host can change it, and that value goes back
                    // to the list as the return value.
                    OnProcessingKey("DropFiles", dropFilesList.FolderPath, ref keyString);
                    break;
                default:
                    UserImageList user = keyValue as UserImageList;
                    // A value that is not a UserImageList sends an empty folder path and an empty
                    // user name.
                    keyString = user != null ? user.FolderPath : "";
                    OnProcessingKey(processKey.ToString(), user != null ? user.UserName : "", ref keyString);
                    break;
            }
            return keyString;
        }

        #region IUserImageList Members
        /// <summary>
        /// Forwards the function to the list, then turns the user objects it left in optionValue
        /// into strings for the host: the selected user's folder path, and the folder paths of
        /// all users as an array.
        /// </summary>
        public void SetSpecificFunctions(UserImageListFunctions keyOption, ref object optionValue)
        {
            if (keyOption == UserImageListFunctions.RepaintView)
            {
                // RepaintView also makes the WinForms control visible before the list repaints.
                this.Visible = true;
                this.Refresh();
            }
            ucUserImageList1.SetSpecificFunctions(keyOption, ref optionValue);

            // The list fills optionValue with user objects only during the forward, so the
            // conversion to strings has to follow it.
            if (keyOption == UserImageListFunctions.GetSelectedImage)
            {
                UserImageList selected = optionValue as UserImageList;
                optionValue = selected != null ? selected.FolderPath : "";
            }
            if (keyOption == UserImageListFunctions.GetAllImagesData)
            {
                IEnumerable<UserImageList> allImages = optionValue as IEnumerable<UserImageList>;
                // A missing or other-typed result gives an empty array, so the host never receives
                // null here.
                optionValue = allImages != null ? allImages.Select(s => s.FolderPath).ToArray() : new string[0];
            }
        }
        #endregion

        #region ProcessingKey
        /// <summary>
        /// Not exposed to COM itself; the host uses the ProcessingKey event through
        /// IUserImageListComHelperEvents.
        /// </summary>
        [ComVisible(false)]
        public delegate void ProcessingKeyDel(String commandKey, String subKey, ref String keyValue);

        public event ProcessingKeyDel ProcessingKey;

        protected void OnProcessingKey(String commandKey, String subKey, ref String keyValue)
        {
            if (ProcessingKey != null) ProcessingKey(commandKey, subKey, ref keyValue);
        }
        #endregion
    }
}
