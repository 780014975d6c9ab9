/*
 * Keeps sClip passwords encrypted in an XML file under the user's roaming application data folder,
 * keyed by an eight-character id. Callers pass either a bare id or an sClip file name, and ParseId
 * extracts the id. GetPassword, SavePassword and RemovePassword each reread the whole file through
 * GetSClipPasswords. When the dictionary changes, they write it back in full through
 * SaveSClipPasswords. The static constructor sets RepositoryPath before first use, the shared
 * Encryption object is built on first access, and a file that fails to deserialize is moved aside
 * and read as empty.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalviDor
{
    public class SClipPasswordManager
    {
        /* @@30$!<ALPHA128_TAN>@@ 
         * @@91$!<ALPHA128_CustId_8DIG>@@
         * */

        #region Properties

        // Key for sClip passwords encryption
        private static Encryption _encryption;
        /// <summary>
        /// Created on the first get and then reused for every Encrypt and Decrypt call; assigning a
        /// value replaces it for all later calls.
        /// </summary>
        private static Encryption Encryption
        {
            set { _encryption = value; }
            get
            {
                if (_encryption == null)
                {
                    _encryption = new Encryption(
                        "<SCLIP_PASSWORD_ENCRYPTION_KEY>"
                    );
                }
                return _encryption;
            }
        }


        // sClip password repository path and file name
        public static string RepositoryPath;

        #endregion Properties

        /// <summary>
        /// Runs once before the type is first used, so RepositoryPath already names sps.xml in an
        /// existing sclip folder, or is empty when no application data folder is found.
        /// </summary>
        static SClipPasswordManager()
        {
            RepositoryPath = GetRepositoryPath();
        }

        #region sClip name parsing

        public static string ParseGuid(string sClipName)
        {
            if (sClipName == null) return null;

            // A bare GUID in 8-4-4-4-12 hex form is returned unchanged. Every hex digit, in either
            // case, is masked to X and the result compared with the pattern; input holding an
            // upper-case X is rejected first because X is the mask character.
            if (!sClipName.Contains("X") &&
                (sClipName.ToUpper().
                    Replace('0', 'X').
                    Replace('1', 'X').
                    Replace('2', 'X').
                    Replace('3', 'X').
                    Replace('4', 'X').
                    Replace('5', 'X').
                    Replace('6', 'X').
                    Replace('7', 'X').
                    Replace('8', 'X').
                    Replace('9', 'X').
                    Replace('A', 'X').
                    Replace('B', 'X').
                    Replace('C', 'X').
                    Replace('D', 'X').
                    Replace('E', 'X').
                    Replace('F', 'X')==@"XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX")) return sClipName;

            // Only the text after the last backslash is searched, so a full path works; with no
            // backslash LastIndexOf gives -1 and the whole string is kept.
            sClipName = sClipName.Substring(sClipName.LastIndexOf('\\') + 1);
            //@@30$!<ALPHA128_TAN>@@
            int idx1 = sClipName.IndexOf("@@30$");
            if (idx1 >= 0)
            {
                // Skips "@@30$" and the "!" that follows it in sClip names; the value runs to the
                // next "@@" or to the end of the name when no closing marker follows.
                string s = sClipName.Substring(idx1 + 5);
                if (s.StartsWith("!"))
                    s = s.Substring(1);
                if ((idx1 = s.IndexOf("@@")) >= 0)
                    s = s.Substring(0, idx1);
                // For example, C:\clips\Doc@@30$!AB12@@.txt yields AB12.
                return s;
            }
            return null;
        }

        public static string ParseId(string sClipName)
        {
            if (sClipName == null) return null;

            // Accepts a bare id of exactly eight characters with no 0, made only of letters A–Z in
            // either case or digits 1–6, because those are the characters masked to 0 before
            // comparing with eight zeros. Digits 7–9 stay unmasked and fail the match. Matching
            // input is returned as given, not uppercased.
            if (!sClipName.Contains("0") &&
                (sClipName.ToUpper().
                    Replace('A', '0').
                    Replace('B', '0').
                    Replace('C', '0').
                    Replace('D', '0').
                    Replace('E', '0').
                    Replace('F', '0').
                    Replace('G', '0').
                    Replace('H', '0').
                    Replace('I', '0').
                    Replace('J', '0').
                    Replace('K', '0').
                    Replace('L', '0').
                    Replace('M', '0').
                    Replace('N', '0').
                    Replace('O', '0').
                    Replace('P', '0').
                    Replace('Q', '0').
                    Replace('R', '0').
                    Replace('S', '0').
                    Replace('T', '0').
                    Replace('U', '0').
                    Replace('V', '0').
                    Replace('W', '0').
                    Replace('X', '0').
                    Replace('Y', '0').
                    Replace('Z', '0').
                    Replace('1', '0').
                    Replace('2', '0').
                    Replace('3', '0').
                    Replace('4', '0').
                    Replace('5', '0').
                    Replace('6', '0')==@"00000000")) return sClipName;

            sClipName = sClipName.Substring(sClipName.LastIndexOf('\\') + 1);
            //@@91$!<ALPHA128_CustId_8DIG>@@
            int idx1 = sClipName.IndexOf("@@91$!");
            if (idx1 >= 0)
            {
                // Skips the six characters of @@91$! and cuts at the next @@; for example,
                // Doc@@91$!AB12CD34@@.txt gives AB12CD34, which passes the test below.
                string s = sClipName.Substring(idx1 + 6);
                if ((idx1 = s.IndexOf("@@")) >= 0)
                    s = s.Substring(0, idx1);
                // The extracted text must pass the same eight-character test as a bare id,
                // otherwise the method falls through to null.
                if (!s.Contains("0") &&
                (s.ToUpper().
                    Replace('A', '0').
                    Replace('B', '0').
                    Replace('C', '0').
                    Replace('D', '0').
                    Replace('E', '0').
                    Replace('F', '0').
                    Replace('G', '0').
                    Replace('H', '0').
                    Replace('I', '0').
                    Replace('J', '0').
                    Replace('K', '0').
                    Replace('L', '0').
                    Replace('M', '0').
                    Replace('N', '0').
                    Replace('O', '0').
                    Replace('P', '0').
                    Replace('Q', '0').
                    Replace('R', '0').
                    Replace('S', '0').
                    Replace('T', '0').
                    Replace('U', '0').
                    Replace('V', '0').
                    Replace('W', '0').
                    Replace('X', '0').
                    Replace('Y', '0').
                    Replace('Z', '0').
                    Replace('1', '0').
                    Replace('2', '0').
                    Replace('3', '0').
                    Replace('4', '0').
                    Replace('5', '0').
                    Replace('6', '0')==@"00000000")) return s;
            }
            return null;
        }

        #endregion sClip name parsing

        #region Password managing

        public static string GetPassword(string idOrSclipName)
        {
            // Every path uppercases the id, so keys stored by SavePassword match ids given in any
            // case.
            string id = ParseId(idOrSclipName);
            if (id == null) return null;
            id = id.ToUpper();
            Dictionary<string, string> sClipPasswords = GetSClipPasswords();

            if (sClipPasswords.ContainsKey(id))
            {
                return Encryption.Decrypt(sClipPasswords[id]);
            }
            return null;
        }

        public static void SavePassword(string idOrSclipName, string password)
        {
            // Null or empty passwords are ignored, so they never overwrite an existing entry.
            if (password == null || password == "") return;
            string id = ParseId(idOrSclipName);
            if (id == null) return;

            id = id.ToUpper();
            Dictionary<string, string> sClipPasswords = GetSClipPasswords();
            // The indexer adds a new id or replaces an existing one; the whole dictionary is then
            // written back, and write errors propagate to the caller.
            sClipPasswords[id] = Encryption.Encrypt(password);
            SaveSClipPasswords(sClipPasswords);
        }

        /// <param name="idOrSclipName"></param>
        /// <returns>True if sClipName was found and deleted else false</returns>
        public static bool RemovePassword(string idOrSclipName)
        {
            string id = ParseId(idOrSclipName);
            if (id == null) return false;
            id = id.ToUpper();

            Dictionary<string, string> sClipPasswords = GetSClipPasswords();
            // The file is rewritten only when the id was present.
            if (!sClipPasswords.Remove(id)) return false;
            SaveSClipPasswords(sClipPasswords);
            return true;
        }

        #endregion Password managing

        #region Private methods for internal use only

        private static string GetRepositoryPath()
        {
            string AppDataPath;
            try
            {
                // Create makes the folder if needed; if that throws, the path is fetched again
                // without checking that it exists.
                AppDataPath = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData,
                    Environment.SpecialFolderOption.Create);
            }
            catch
            {
                AppDataPath = Environment.GetFolderPath(
                  Environment.SpecialFolder.ApplicationData,
                  Environment.SpecialFolderOption.DoNotVerify);
            }
            // An empty result leaves RepositoryPath empty, which the ?? in the readers does not
            // replace, so reads then find no file and return an empty dictionary.
            if (AppDataPath == "") return "";
            if (!AppDataPath.EndsWith(@"\")) AppDataPath += @"\";
            AppDataPath += @"sclip\";
            if (!Directory.Exists(AppDataPath))
                Directory.CreateDirectory(AppDataPath);
            return AppDataPath + "sps.xml";
        }

        /// <summary>
        /// Read the existing sClipPasswords repository
        /// </summary>
        /// <returns>
        /// dictionary value: encrypted sClip password
        /// dictionary key: sClip id
        /// </returns>
        private static Dictionary<string, string> GetSClipPasswords(string repositoryPath = null)
        {
            List<SClipPasswordEntry> repository = null;
            try
            {
                // An empty argument falls back to RepositoryPath, and GetRepositoryPath runs only
                // if that is null; the result is stored back, so a path passed here becomes the
                // default for later calls.
                if (repositoryPath == null || repositoryPath == "") repositoryPath = RepositoryPath;

                RepositoryPath = repositoryPath = repositoryPath ?? GetRepositoryPath();

                if (File.Exists(repositoryPath))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(
                            typeof(List<SClipPasswordEntry>));
                        using (var fs = new FileStream(repositoryPath,
                            FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            repository = serializer.Deserialize(fs) as List<SClipPasswordEntry>;
                        }
                    }
                    catch
                    {
                        //Move/Rename file for later analysis
                        int oIdx = repositoryPath.LastIndexOf('\\');
                        // With a start index, LastIndexOf searches backward from the last
                        // backslash, so only a dot in the folder part is found. For
                        // C:\data\sclip\sps.xml none is found, oIdx is -1, and the target becomes
                        // C:\data\sclip\sps.xml_deleted.
                        oIdx = repositoryPath.LastIndexOf('.', oIdx == -1 ? 0 : oIdx);
                        var destinationPath = repositoryPath.Insert(oIdx == -1 ? repositoryPath.Length : oIdx, "_deleted");
                        try
                        {
                            // An earlier _deleted copy is removed before the move so that the
                            // destination name is free.
                            if (File.Exists(destinationPath))
                                FileSystemHelper.LoggedFileDelete(destinationPath, "DTSL.SClipPasswordManager.GetSClipPasswords", "try");
                            FileSystemHelper.LoggedFileMove(repositoryPath,
                                    destinationPath, "DTSL.SClipPasswordManager.GetSClipPasswords", "");
                        }
                        catch
                        {
                            // If the move fails, the unreadable file is deleted instead, and any
                            // error from that is ignored.
                            try
                            {
                                FileSystemHelper.LoggedFileDelete(repositoryPath, "DTSL.SClipPasswordManager.GetSClipPasswords", "catch");
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            {
            }
            // Any failure, including a missing file, yields an empty dictionary; Convert sits
            // outside the try, so entries with a null or repeated Guid make Dictionary.Add throw
            // to the caller.
            return (repository == null) ? new Dictionary<string, string>(1) : Convert(repository);
        }

        private static void SaveSClipPasswords(Dictionary<string, string> repository, string repositoryPath = null)
        {
            if (repositoryPath == null || repositoryPath == "") repositoryPath = RepositoryPath;

            // Same path fallback as in GetSClipPasswords. The StreamWriter creates or truncates
            // the file and is not guarded, so IO errors reach the callers of SavePassword and
            // RemovePassword.
            RepositoryPath = repositoryPath = repositoryPath ?? GetRepositoryPath();

            XmlSerializer serializer = new XmlSerializer(
                typeof(List<SClipPasswordEntry>));
            using (StreamWriter sw = new StreamWriter(repositoryPath))
            {
                serializer.Serialize(sw, Convert(repository));
            }
        }

        /// <summary>
        /// Each key goes into Guid and each encrypted value into Password, the list shape that
        /// XmlSerializer reads and writes.
        /// </summary>
        private static List<SClipPasswordEntry> Convert(Dictionary<string, string> repository)
        {
            List<SClipPasswordEntry> sClipAccounts = new List<SClipPasswordEntry>(repository.Count);
            foreach (KeyValuePair<string, string> sClipEntry in repository)
            {
                sClipAccounts.Add(new SClipPasswordEntry() { Guid = sClipEntry.Key, Password = sClipEntry.Value });
            }
            return sClipAccounts;
        }

        private static Dictionary<string, string> Convert(List<SClipPasswordEntry> repository)
        {
            Dictionary<string, string> sClipPasswords = new Dictionary<string, string>(repository.Count);
            foreach (SClipPasswordEntry sClipAccount in repository)
            {
                sClipPasswords.Add(sClipAccount.Guid, sClipAccount.Password);
            }
            return sClipPasswords;
        }

        #endregion Private methods for internal use only

        #region Nested types

        /// <summary>
        /// XmlSerializer writes these public fields as child elements of each entry; Guid holds the
        /// uppercased id from ParseId, not a parsed GUID.
        /// </summary>
        public class SClipPasswordEntry
        {
            public string Guid;
            public string Password;
        }

        #endregion Nested types
    }
}
