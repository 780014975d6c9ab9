using System;
using System.Runtime.InteropServices;
using DNSTools;

namespace RalviDor
{
    /// <summary>
    /// In every method the optional fenbetecUserNo = -1 and the empty folder default mean those filters
    /// are not set.
    /// </summary>
    [ComVisible(true)]
    public interface IContactPasswordManager
    {
        /// <summary>
        /// Contacts are identified by name, optionally narrowed by FENBETEC user number, by folder or
        /// folder id, and by treeIndex.
        /// </summary>
        bool ContactPasswordExists(string contactName, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0);
        /// <summary>
        /// isFilePassword selects which of the two passwords receives the value.
        /// </summary>
        bool AddContact(string contactName, String password = "", int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0, bool isFilePassword = true);
        bool CheckFilePassword(string contactName, string filePassword, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0);
        bool CheckPassword(string contactName, string password, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0);
        bool SetPassword(string contactName, string newPassword, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0);
        bool SetFilePassword(string contactName, string newFilePassword, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0);
        String GetPassword(string contactName, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0);
        String GetFilePassword(string contactName, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0);
        bool RemoveContact(string contactName, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0);
        /// <summary>
        /// Unlike the other methods, this one takes a required tree number and an EPK folder.
        /// </summary>
        bool SetLegacy14Password(string userName, string epkFolder, int treeNumber, int newFENBETECUserNo = -1);
        bool AddFENBETECUserNo(string contactName, int fenbetecUserNo, String folderOrFolderID = "", int treeIndex = 0);
        /// <summary>
        /// A connect password is held under a date-time id until it is moved to a contact.
        /// </summary>
        string QueryConnectPassword(string dateTimeID);
        bool MoveConnectPasswordToContactPassword(string dateTimeID, string contactName);
    }
}
