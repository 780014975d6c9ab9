/*
 * COM-visible contact picker. Contacts are added with AddContact, LaunchModal shows the dialog,
 * and get-only properties report the outcome.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface ISendToContactDialog
    {
        bool Result { get; }
        string ContactKey { get; }
        string ContactName { get;  }
        string EMailAddress { get ; }
        string ContactPassword { get; }

        /// <summary>
        /// Only key is required, and the remaining fields default to null.
        /// </summary>
        void AddContact(string key, string imagePath = null, string displayName = null, string eMailAddress = null, string filePassword = null);
        bool LaunchModal(int ownerHwnd);
    }
}
