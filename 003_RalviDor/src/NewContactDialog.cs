using System;
using System.Windows;
using System.Windows.Interop;

using RalviDor.Localization;

namespace RalviDor
{
    /// <summary>
    /// COM-visible through INewContactDialog only. The settings are copied into a new window at
    /// each launch, so a change applies from the next launch on.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class NewContactDialog : INewContactDialog
    {

        #region public

        public String ImageDownloadDirPath { get; set; }
        public Boolean DisplayAsOwner { get; set; }

        /// <summary>
        /// Determines if head selector should be added
        /// </summary>
        public Boolean ShowHead { get; set; }

        /// <summary>
        /// determines if name input box should be added
        /// </summary>
        public Boolean ShowName { get; set; }

        /// <summary>
        /// must be false if ShowName=false
        /// </summary>
        public Boolean NameOptional { get; set; }

        /// <summary>
        /// determines if password input boxes should be added
        /// </summary>
        public Boolean ShowPasswords { get; set; }

        /// <summary>
        /// determines if email input boxes should be added
        /// </summary>
        public Boolean ShowEMail { get; set; }

        /// <summary>
        /// makes it possible to leave email empty, if ShowEMail = true
        /// </summary>
        public Boolean EmailOptional { get; set; }

        /// <summary>
        /// determines if the checkbox for sending automatically should be added
        /// </summary>
        public Boolean ShowSendAutomatically { get; set; }

        public NewContactDialog()
        {
            // All parts are shown by default, while NameOptional and EmailOptional start false.
            ShowEMail = ShowSendAutomatically = ShowPasswords = ShowName = ShowHead = true;
        }

        #endregion

        #region COM visible interface

        /// <summary>
        /// COM-callable function
        /// </summary>
        public void HideUsers(ref String[] users)
        {
            // The array is kept as passed and handed to every later window until it is replaced.
            hiddenUsers = users;
        }

        /// <summary>
        /// COM-callable function
        /// 
        /// If any values are omitted (leading, trailing or consecutive commas) the exact
        /// behaviour depends on the sequence of input. A better way is to pass as contact
        /// instead of the individual users settings.
        /// </summary>
        public Contact LaunchModal(Int32 ownerHwnd, Boolean isPlayer, String mailAppExePath, Int32 ownSubscriptions = 0, String ownFENBETECCustNo = "", Int32 ownFENBETECUserNo = -1, String ownFENBETECPassword = "", Contact contact = null)
        {
            // COM callers may pass null. Strings become "", and user numbers below -1 are clamped
            // to -1.
            if (ownFENBETECCustNo == null)
            {
                ownFENBETECCustNo = "";
            }
            if (ownFENBETECUserNo < -1)
            {
                ownFENBETECUserNo = -1;
            }
            if (ownFENBETECPassword == null)
            {
                ownFENBETECPassword = "";
            }
            // An empty path is passed on as null, so the window sees a single "none" value.
            if (mailAppExePath == "")
            {
                mailAppExePath = null;
            }
            NewContactWindow window = new NewContactWindow();
            window.Initialize((FENBETECSubscriptions)ownSubscriptions, ownFENBETECCustNo, ownFENBETECUserNo, ownFENBETECPassword, isPlayer, mailAppExePath, contact);
            SetUpWindow(ownerHwnd, window);
            // The dialog result is ignored. The caller gets whatever Contact the window holds
            // after closing.
            window.ShowDialog();
            return window.Contact;
        }

        public Contact LaunchModalWithQRCodeConnect(Int32 ownerHwnd, bool isPlayer, String mailAppExePath, String ownUserName, String ownEmailAddress, String fenbetecProductCode, Contact contact = null)
        {
            if (ownUserName == null)
            {
                ownUserName = "";
            }
            if (ownEmailAddress == null)
            {
                ownEmailAddress = "";
            }
            if (fenbetecProductCode == null)
            {
                fenbetecProductCode = "";
            }
            if (mailAppExePath == "")
            {
                mailAppExePath = null;
            }
            NewContactWindow window = new NewContactWindow();
            window.Initialize(ownUserName, ownEmailAddress, fenbetecProductCode, isPlayer, mailAppExePath, contact);
            SetUpWindow(ownerHwnd, window);
            window.ShowDialog();
            return window.Contact;
        }
        /// <summary>
        /// Must run before ShowDialog, because the owner can only be set on a window that has not
        /// been shown yet.
        /// </summary>
        private void SetUpWindow(Int32 ownerHwnd, NewContactWindow window)
        {
            window.ImageDownloadDirPath = ImageDownloadDirPath;
            window.DisplayAsOwner = DisplayAsOwner;
            window.ShowHead = ShowHead;
            window.ShowName = ShowName;
            window.NameOptional = NameOptional;
            window.ShowPasswords = ShowPasswords;
            window.ShowEMail = ShowEMail;
            window.EmailOptional = EmailOptional;
            window.ShowSendAutomatically = ShowSendAutomatically;
            window.HiddenUsers = hiddenUsers;
            if (ownerHwnd != 0)
            {
                WindowInteropHelper interopHelper = new WindowInteropHelper(window);
                interopHelper.Owner = new IntPtr(ownerHwnd);
            }
        }
        /// <summary>
        /// Does not go through SetUpWindow, so the Show*, optional and hidden-user settings do not
        /// apply here.
        /// </summary>
        public Contact LaunchContactEMailModal(Int32 ownerHwnd, Int32 ownSubscriptions = 0, Contact contact = null)
        {
            ContactEMailWindow window = new ContactEMailWindow();
            window.Initialize((FENBETECSubscriptions)ownSubscriptions, contact);
            if (ownerHwnd != 0)
            {
                WindowInteropHelper interopHelper = new WindowInteropHelper(window);
                interopHelper.Owner = new IntPtr(ownerHwnd);
            }
            window.ShowDialog();
            return window.Contact;
        }
        #endregion

        #region Non public

        private String[] hiddenUsers;

        #endregion
    }

}
