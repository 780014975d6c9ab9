/*
 * COM-visible contact dialog. It is configured through its Show and Optional flags, then opened
 * modally in one of three ways, each of which returns a Contact.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface INewContactDialog
    {
        string ImageDownloadDirPath { get;  set; }

        bool DisplayAsOwner { get; set; }
        bool ShowHead { get ;  set; }
        bool ShowName { get; set; }
        bool NameOptional { get; set; }
        bool ShowPasswords { get ;  set; }
        bool ShowEMail { get; set; }
        bool EmailOptional { get ; set; }
        bool ShowSendAutomatically { get; set; }

        /// <summary>
        /// Passed by ref, so the implementation can replace the caller's whole array and not just
        /// change its items.
        /// </summary>
        void HideUsers(ref string[] users);

        /// <summary>
        /// Default ownFENBETECUserNo -1 marks no own user number; the dialog returns a Contact.
        /// </summary>
        Contact LaunchModal(int ownerHwnd, bool isPlayer, string mailAppExePath, int ownSubscriptions = 0, string ownFENBETECCustNo = "", int ownFENBETECUserNo = -1, string ownFENBETECPassword = "", Contact contact = null);
        /// <summary>
        /// Takes the caller's own name, e-mail address and product code instead of the FENBETEC
        /// customer number, user number and password.
        /// </summary>
        Contact LaunchModalWithQRCodeConnect(int ownerHwnd, bool isPlayer, string mailAppExePath, string ownUserName, string ownEmailAddress, string fenbetecProductCode, Contact contact = null);
        Contact LaunchContactEMailModal(int ownerHwnd, int ownSubscriptions = 0, Contact contact = null);
    }
}
