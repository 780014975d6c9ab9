using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RalviDor
{
    /// <summary>
    /// Passwords of contacts, stored like those of FolderPasswordManager and SClipPasswordManager: an XML
    /// list of IndividuellUserInfos in %APPDATA%\sclip\cps.xml, the passwords encrypted.
    /// Each entry holds the file password twice: UserPassword is the key the files are encrypted with
    /// (Encryption.Create32ByteKey of the entered password; what GetPassword returns and what
    /// VModeHelper and FileEncryption use), ClearUserPassword the entered password (GetFilePassword).
    /// SetFilePassword and AddContact(isFilePassword: true) take the entered password, SetPassword and
    /// AddContact(isFilePassword: false) the key itself.
    /// A connect password (QR connection of the app) is an entry without name under a date-time id
    /// until MoveConnectPasswordToContactPassword gives it to a contact.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContactPasswordManager : IContactPasswordManager
    {
        private static Encryption _encryption = null;
        /// <summary>
        /// Created on first use and then shared by all instances and calls.
        /// </summary>
        private static Encryption encryption
        {
            get
            {
                // the key VModeHelper.SetEncryptFile decrypts UserPassword with
                return _encryption ?? (_encryption = new Encryption("ENCRYPTION_KEY_PLACEHOLDER"));
            }
        }

        private static string _repositoryPath = null;
        /// <summary>The store; settable so that a host or test can point it elsewhere.</summary>
        public static string RepositoryPath
        {
            // Null or empty means the default path, so setting "" restores it. An empty default is
            // looked up again on each read.
            get { return String.IsNullOrEmpty(_repositoryPath) ? (_repositoryPath = GetRepositoryPath()) : _repositoryPath; }
            set { _repositoryPath = value; }
        }

        #region IContactPasswordManager

        public bool ContactPasswordExists(string contactName, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0)
        {
            IndividuellUserInfos entry = Find(GetIndividualUserInfos(), contactName, fenbetecUserNo, folderOrFolderID, treeIndex);
            // True only when a key is stored. An entry added without a password counts as absent.
            return entry != null && !String.IsNullOrEmpty(entry.UserPassword);
        }

        /// <summary>false if the contact exists already (with these filters); the password is then left as it is.</summary>
        public bool AddContact(string contactName, String password = "", int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0, bool isFilePassword = true)
        {
            if (String.IsNullOrEmpty(contactName))
                return false;
            List<IndividuellUserInfos> list = GetIndividualUserInfos();
            // This uses the loose filters of Matches: with fenbetecUserNo -1 or no folder, an
            // entry of the same name in the same tree under any number or folder blocks the new
            // one.
            if (Find(list, contactName, fenbetecUserNo, folderOrFolderID, treeIndex) != null)
                return false;
            IndividuellUserInfos entry = new IndividuellUserInfos
            {
                UserID = contactName,
                FENBETECUserNo = fenbetecUserNo,
                FolderID = ToFolderID(folderOrFolderID) ?? "",
                UserInTree = treeIndex,
            };
            if (!String.IsNullOrEmpty(password))
                SetPasswords(entry, password, isFilePassword);
            list.Add(entry);
            return SaveIndividualUserInfos(list);
        }

        public bool CheckFilePassword(string contactName, string filePassword, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0)
        {
            string password = GetPassword(contactName, fenbetecUserNo, folderOrFolderID, treeIndex);
            // The derived key is compared, so an empty filePassword never passes. Example: an
            // entry set by SetFilePassword(name, "abc") passes for "abc".
            return password != null && !String.IsNullOrEmpty(filePassword) && password == Encryption.Create32ByteKey(filePassword);
        }

        public bool CheckPassword(string contactName, string password, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0)
        {
            string stored = GetPassword(contactName, fenbetecUserNo, folderOrFolderID, treeIndex);
            // password is compared with the stored key, not with the entered password.
            return stored != null && stored == password;
        }

        public bool SetPassword(string contactName, string newPassword, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0)
        {
            return Update(contactName, fenbetecUserNo, folderOrFolderID, treeIndex, entry => SetPasswords(entry, newPassword, false));
        }

        public bool SetFilePassword(string contactName, string newFilePassword, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0)
        {
            return Update(contactName, fenbetecUserNo, folderOrFolderID, treeIndex, entry => SetPasswords(entry, newFilePassword, true));
        }

        /// <summary>The key the contact's files are encrypted with; null if none is stored.</summary>
        public String GetPassword(string contactName, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0)
        {
            IndividuellUserInfos entry = Find(GetIndividualUserInfos(), contactName, fenbetecUserNo, folderOrFolderID, treeIndex);
            // Decrypt gives null for an empty or undecryptable value, so null also covers an entry
            // that cannot be read.
            return entry == null ? null : Decrypt(entry.UserPassword);
        }

        /// <summary>The password as entered; null if none is stored.</summary>
        public String GetFilePassword(string contactName, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0)
        {
            IndividuellUserInfos entry = Find(GetIndividualUserInfos(), contactName, fenbetecUserNo, folderOrFolderID, treeIndex);
            return entry == null ? null : Decrypt(entry.ClearUserPassword);
        }

        public bool RemoveContact(string contactName, int fenbetecUserNo = -1, String folderOrFolderID = "", int treeIndex = 0)
        {
            List<IndividuellUserInfos> list = GetIndividualUserInfos();
            // Deletes every matching entry; with the default filters that is every entry of the
            // name in that tree. Returns false when nothing matched or saving failed.
            int removed = list.RemoveAll(e => Matches(e, contactName, fenbetecUserNo, folderOrFolderID, treeIndex));
            return removed > 0 && SaveIndividualUserInfos(list);
        }

        /// <summary>
        /// Gives the entry of userName that belongs to no folder (as written before folders were told
        /// apart) to the EPK folder epkFolder and, if given, to the FENBETEC user number.
        /// </summary>
        public bool SetLegacy14Password(string userName, string epkFolder, int treeNumber, int newFENBETECUserNo = -1)
        {
            List<IndividuellUserInfos> list = GetIndividualUserInfos();
            // Only entries without a folder id are taken, and the first one in file order wins.
            IndividuellUserInfos entry = list.FirstOrDefault(e => SameName(e.UserID, userName) && String.IsNullOrEmpty(e.FolderID) && e.UserInTree == treeNumber);
            if (entry == null)
                return false;
            // An empty epkFolder gives "", which leaves the entry without a folder.
            entry.FolderID = FindFolderID(epkFolder);
            if (newFENBETECUserNo != -1)
                entry.FENBETECUserNo = newFENBETECUserNo;
            return SaveIndividualUserInfos(list);
        }

        public bool AddFENBETECUserNo(string contactName, int fenbetecUserNo, String folderOrFolderID = "", int treeIndex = 0)
        {
            // The search uses -1, so the first entry of the name under any number gets the new
            // one.
            return Update(contactName, -1, folderOrFolderID, treeIndex, entry => entry.FENBETECUserNo = fenbetecUserNo);
        }

        /// <summary>The entered connect password stored under dateTimeID; null if there is none.</summary>
        public string QueryConnectPassword(string dateTimeID)
        {
            // An empty dateTimeID never matches, not even entries that have no id.
            IndividuellUserInfos entry = GetIndividualUserInfos().FirstOrDefault(e => !String.IsNullOrEmpty(dateTimeID) && e.ConnectDateTimeID == dateTimeID);
            return entry == null ? null : Decrypt(entry.ClearUserPassword);
        }

        /// <summary>Makes the connect password the file password of contactName (replacing the one stored for it).</summary>
        public bool MoveConnectPasswordToContactPassword(string dateTimeID, string contactName)
        {
            if (String.IsNullOrEmpty(dateTimeID) || String.IsNullOrEmpty(contactName))
                return false;
            List<IndividuellUserInfos> list = GetIndividualUserInfos();
            IndividuellUserInfos connect = list.FirstOrDefault(e => e.ConnectDateTimeID == dateTimeID);
            if (connect == null)
                return false;
            // Looked up with all filters open: the first entry of the name in tree 0, under any
            // number and folder.
            IndividuellUserInfos contact = Find(list, contactName, -1, "", 0);
            if (contact != null)
            {
                // The encrypted values are copied as they are, since both entries are encrypted
                // with the same key.
                contact.UserPassword = connect.UserPassword;
                contact.ClearUserPassword = connect.ClearUserPassword;
                list.Remove(connect);
            }
            else
            {
                // Without such a contact, the connect entry itself becomes the contact's entry,
                // keeping the number and folder that AddConnectPassword gave it.
                connect.UserID = contactName;
                connect.ConnectDateTimeID = null;
            }
            return SaveIndividualUserInfos(list);
        }

        #endregion

        #region members of the other callers

        /// <summary>
        /// Stores password as connect password under an id made of connectDateTime and returns the
        /// token the QR code carries: "id^password"; null if it could not be stored.
        /// </summary>
        public string AddConnectPassword(DateTime connectDateTime, string password)
        {
            if (String.IsNullOrEmpty(password))
                return null;
            // Ids are fourteen digits at one-second resolution, so a second password for the same
            // second replaces the first.
            string id = connectDateTime.ToString("yyyyMMddHHmmss");
            List<IndividuellUserInfos> list = GetIndividualUserInfos();
            list.RemoveAll(e => e.ConnectDateTimeID == id);
            IndividuellUserInfos entry = new IndividuellUserInfos { FENBETECUserNo = -1, FolderID = "", ConnectDateTimeID = id };
            SetPasswords(entry, password, true);
            list.Add(entry);
            // The id holds only digits, so the first '^' ends it. The password follows
            // unencrypted.
            return SaveIndividualUserInfos(list) ? id + "^" + password : null;
        }

        /// <summary>
        /// The keys of all entries of contactName: of those without FENBETEC user number, or with
        /// anyFenbetecNo of those with any.
        /// </summary>
        public IEnumerable<string> GetAllPasswords(string contactName, bool anyFenbetecNo = false)
        {
            // Entries without a key or with an undecryptable one are skipped. Equal keys from
            // several folders are returned once.
            return GetIndividualUserInfos()
                .Where(e => SameName(e.UserID, contactName) && (anyFenbetecNo || e.FENBETECUserNo == -1))
                .Select(e => Decrypt(e.UserPassword))
                .Where(p => !String.IsNullOrEmpty(p))
                .Distinct()
                .ToList();
        }

        public List<IndividuellUserInfos> GetIndividualUserInfos()
        {
            List<IndividuellUserInfos> list = null;
            try
            {
                // A missing, unreadable or malformed file gives an empty list. Saving that list
                // replaces the file with only the entries added since.
                if (File.Exists(RepositoryPath))
                {
                    XmlSerializer xmlFormat = new XmlSerializer(typeof(List<IndividuellUserInfos>));
                    using (StreamReader fs = new StreamReader(RepositoryPath))
                    {
                        list = xmlFormat.Deserialize(fs) as List<IndividuellUserInfos>;
                    }
                }
            }
            catch { }
            return list ?? new List<IndividuellUserInfos>();
        }

        public bool SaveIndividualUserInfos(List<IndividuellUserInfos> list)
        {
            try
            {
                // Creates the folder on the first save. StreamWriter then overwrites the whole
                // file.
                Directory.CreateDirectory(Path.GetDirectoryName(RepositoryPath));
                XmlSerializer xmlFormat = new XmlSerializer(typeof(List<IndividuellUserInfos>));
                using (StreamWriter fs = new StreamWriter(RepositoryPath))
                {
                    xmlFormat.Serialize(fs, list ?? new List<IndividuellUserInfos>());
                }
                return true;
            }
            catch
            {
                // Any failure, including an empty RepositoryPath, returns false.
                return false;
            }
        }

        /// <summary>
        /// Index of the entry of userName with exactly this FENBETEC user number (-1: none) and tree;
        /// folderID null matches any folder, otherwise the folder id must be equal ("" = no folder).
        /// </summary>
        public static int FindUserIndex(List<IndividuellUserInfos> list, string userName, int fenbetecUserNo, string folderID, int treeNumber)
        {
            // Stricter than Matches: here -1 matches only entries without a number.
            return list.FindIndex(e => SameName(e.UserID, userName)
                && e.FENBETECUserNo == fenbetecUserNo
                && (folderID == null || (e.FolderID ?? "") == folderID)
                && e.UserInTree == treeNumber);
        }

        /// <summary>The id of a contact folder: its full path without trailing separator, in lower case.</summary>
        public static string FindFolderID(string folderPath)
        {
            if (String.IsNullOrEmpty(folderPath))
                return "";
            string path = folderPath;
            try
            {
                // Relative paths resolve against the current directory, and an invalid path is
                // kept as given. Example: "C:\Data\Box\" gives "c:\data\box".
                path = Path.GetFullPath(folderPath);
            }
            catch { }
            return path.TrimEnd('\\', '/').ToLowerInvariant();
        }

        #endregion

        #region non public

        private static IndividuellUserInfos Find(List<IndividuellUserInfos> list, string contactName, int fenbetecUserNo, string folderOrFolderID, int treeIndex)
        {
            return list.FirstOrDefault(e => Matches(e, contactName, fenbetecUserNo, folderOrFolderID, treeIndex));
        }

        /// <summary>The COM filters: fenbetecUserNo -1 and an empty folder match any entry.</summary>
        private static bool Matches(IndividuellUserInfos entry, string contactName, int fenbetecUserNo, string folderOrFolderID, int treeIndex)
        {
            // With the defaults -1 and "", this matches every entry of the name in that tree. A
            // folder path is compared as its folder id.
            string folderID = ToFolderID(folderOrFolderID);
            return SameName(entry.UserID, contactName)
                && (fenbetecUserNo == -1 || entry.FENBETECUserNo == fenbetecUserNo)
                && (String.IsNullOrEmpty(folderID) || (entry.FolderID ?? "") == folderID)
                && entry.UserInTree == treeIndex;
        }

        private bool Update(string contactName, int fenbetecUserNo, string folderOrFolderID, int treeIndex, Action<IndividuellUserInfos> change)
        {
            List<IndividuellUserInfos> list = GetIndividualUserInfos();
            IndividuellUserInfos entry = Find(list, contactName, fenbetecUserNo, folderOrFolderID, treeIndex);
            if (entry == null)
                return false;
            change(entry);
            return SaveIndividualUserInfos(list);
        }

        private static void SetPasswords(IndividuellUserInfos entry, string password, bool isFilePassword)
        {
            if (String.IsNullOrEmpty(password))
            {
                // An empty password clears both values.
                entry.UserPassword = entry.ClearUserPassword = null;
            }
            else if (isFilePassword)
            {
                // UserPassword holds the 32-byte key of the entered password, and
                // ClearUserPassword the entered password itself.
                entry.UserPassword = encryption.Encrypt(Encryption.Create32ByteKey(password));
                entry.ClearUserPassword = encryption.Encrypt(password);
            }
            else
            {
                entry.UserPassword = encryption.Encrypt(password);
                // A key given directly leaves no entered password, so GetFilePassword and
                // QueryConnectPassword return null afterwards.
                entry.ClearUserPassword = null;
            }
        }

        private static string Decrypt(string encrypted)
        {
            if (String.IsNullOrEmpty(encrypted))
                return null;
            try
            {
                return encryption.Decrypt(encrypted);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>A path (it holds a separator or a drive colon) becomes its folder id; anything else is an id already.</summary>
        private static string ToFolderID(string folderOrFolderID)
        {
            if (String.IsNullOrEmpty(folderOrFolderID))
                return folderOrFolderID;
            // Folder ids are lower-case full paths and contain separators too. An id passed in
            // therefore goes through FindFolderID again and comes back unchanged when it is
            // rooted.
            return folderOrFolderID.IndexOfAny(new[] { '\\', '/', ':' }) >= 0 ? FindFolderID(folderOrFolderID) : folderOrFolderID;
        }

        private static bool SameName(string a, string b)
        {
            // null and "" count as the same name.
            return String.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);
        }

        private static string GetRepositoryPath()
        {
            String roamingFolderName = "";
            try
            {
                // Create may throw when the folder cannot be made. DoNotVerify then gives the path
                // without checking it.
                roamingFolderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            }
            catch
            {
                roamingFolderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            }
            // With no application data folder, the empty path makes reads return empty lists and
            // saves return false.
            if (roamingFolderName == "")
                return "";
            return Path.Combine(roamingFolderName, "sclip", "cps.xml");
        }

        #endregion
    }
}
