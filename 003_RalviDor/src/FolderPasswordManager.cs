/*
 * Keeps folders password-protected through a marker file inside each folder and a per-user list of
 * known passwords. MakeFolderEncrypted writes the marker file: its first character is the format
 * marker and the rest is the Base64 MD5 digest of the password. It then saves the password,
 * encrypted by a shared Encryption instance, in an XML list under the roaming application data
 * folder. GetFolderPassword reads the marker file and tests the saved password against the digest.
 * If that fails, it prompts the user until an entry matches or the prompt is cancelled. The
 * encryption helper and the repository path are static and made on first use, so every instance
 * shares them.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace RalviDor
{
    /// <summary>
    /// The class is exposed to COM with no generated class interface, so COM callers reach it only
    /// through IFolderPasswordManager.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class FolderPasswordManager : IFolderPasswordManager
    {
        /// <summary>
        /// This is the marker file's name inside each protected folder, returned unchanged by
        /// FolderEncryptionFileName.
        /// </summary>
        private const String folderEncryptionFileName = ".encrypted.dn";
        /// <summary>
        /// A character's index in this string is the file format version. The string holds one
        /// character, so version 0 is the only version, and any other first character gives IndexOf
        /// -1, which every reader treats as an unknown format.
        /// </summary>
        private const String versionChars = " ";    // the first char in the file indicates the version of the file server
        private static Encryption _encryption = null;
        /// <summary>
        /// The instance is created on first read with a fixed key string and then shared by all
        /// instances, so passwords saved by one manager can be decrypted by another.
        /// </summary>
        private static Encryption encryption
        {
            get
            {
                if (_encryption != null)
                {
                    return _encryption;
                }
                else
                {
                    return _encryption = new Encryption("ENCRYPTION_KEY_PLACEHOLDER");
                }
            }
            set
            {
                _encryption = value;
            }
        }
        private static string _repositoryPath = null;
        /// <summary>
        /// Only a non-empty path is cached. If GetRepositoryPath yields an empty string, each
        /// access calls it again, and the list reads and writes then fail inside their own catch
        /// blocks, acting as an empty repository.
        /// </summary>
        private static string repositoryPath
        {
            get
            {
                if (!String.IsNullOrEmpty(_repositoryPath))
                {
                    return _repositoryPath;
                }
                else
                {
                    return _repositoryPath = GetRepositoryPath();
                }
            }
            set
            {
                _repositoryPath = value;
            }
        }
        /// <summary>
        /// This is set only by NewFolderDialog and holds null after a cancelled dialog.
        /// </summary>
        public string NewFolderName { get; private set; }
        public string NewFolderPassword { get; private set; }
        /// <summary>
        /// The dialog shows modally and returns true only when it closes with a true DialogResult.
        /// On true, the entered name and password are copied to the two properties; otherwise both
        /// are cleared to null.
        /// </summary>
        public bool NewFolderDialog(int ownerHwnd, string parentDirectoryPath)
        {
            NewFolderWithPasswordWindow newFolderDialogWindow = new NewFolderWithPasswordWindow(parentDirectoryPath);
            // Only a positive handle becomes the owner. Zero or a negative value leaves the dialog
            // unowned.
            if (ownerHwnd > 0)
            {
                WindowInteropHelper interopHelper = new WindowInteropHelper(newFolderDialogWindow);
                interopHelper.Owner = new IntPtr(ownerHwnd);
            }
            // ShowDialog returns a nullable bool, so a null result counts as cancelled, the same
            // as false.
            bool result = (newFolderDialogWindow.ShowDialog() == true);
            NewFolderName = (result ? newFolderDialogWindow.FolderName : null);
            NewFolderPassword = (result ? newFolderDialogWindow.Password : null);

            return result;
        }
        public string FolderEncryptionFileName
        {
            get
            {
                return folderEncryptionFileName;
            }
        }
        /// <summary>
        /// Any exception, including the null-reference exception GetFolderName raises for a null
        /// path, ends as false rather than reaching the caller.
        /// </summary>
        public bool IsFolderEncrypted(string folderPath)
        {
            try
            {
                // For example, "C:\Data\Docs\" yields "Docs". A bare separator trims to an empty
                // string, gets no name, and gives false.
                if (GetFolderName(folderPath) == null)
                {
                    return false;
                }
                String folderEncryptionFilePath = System.IO.Path.Combine(folderPath, folderEncryptionFileName);
                return IsFolderEncryptionFile(folderEncryptionFilePath);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The method returns false for a path with no folder name, a password shorter than 6
        /// characters (e.g. "abc12"), a folder already marked, or any failure while writing the
        /// marker file. Hiding the file and saving the password are best effort and cannot turn
        /// true into false.
        /// </summary>
        public bool MakeFolderEncrypted(String folderPath, String password)
        {
            try
            {
                if (GetFolderName(folderPath) == null)
                {
                    return false;
                }

                if (password == null || password.Length < 6)
                {
                    return false;
                }

                String folderEncryptionFilePath = System.IO.Path.Combine(folderPath, folderEncryptionFileName);
                // An existing marker file is never overwritten, so the digest of the first
                // password stays in force.
                if (IsFolderEncryptionFile(folderEncryptionFilePath))
                {
                    // already encrypted
                    return false;
                }

                // This creates the folder when it is missing and does nothing when it already
                // exists, so the marker file can be written to a new path.
                System.IO.Directory.CreateDirectory(folderPath);
                using (StreamWriter sw = new StreamWriter(folderEncryptionFilePath))
                {
                    string encryptionFileBody = GetEncryptionFileBody(password, 0);
                    // The file holds the version marker followed by 24 Base64 characters, because
                    // the 16-byte MD5 digest encodes to 24 characters with padding.
                    sw.Write(versionChars[0] + encryptionFileBody);
                }
                try
                {
                    // If hiding fails, the file stays visible but is still read as a valid marker.
                    File.SetAttributes(folderEncryptionFilePath, File.GetAttributes(folderEncryptionFilePath) | System.IO.FileAttributes.Hidden);
                }
                catch { }

                try
                {
                    // If saving fails, the method still returns true. GetFolderPassword will then
                    // find no saved password and prompt for one.
                    StoreFolderPassword(folderPath, password);
                }
                catch { }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The method returns the clear password only after its digest matches the marker file. It
        /// returns null for a path without a folder name, a missing or unreadable marker file, an
        /// unknown version, or a cancelled prompt. A null path throws here, because GetFolderName
        /// runs outside any try block.
        /// </summary>
        public String GetFolderPassword(String folderPath)
        {
            String folderName = GetFolderName(folderPath);
            if (folderName == null)
            {
                return null;
            }

            Int32 version = -1;
            String content = null;
            try
            {
                String folderEncryptionFilePath = System.IO.Path.Combine(folderPath, folderEncryptionFileName);
                if (!System.IO.File.Exists(folderEncryptionFilePath))
                {
                    // no encryption file found
                    return null;
                }
                using (System.IO.StreamReader encryptFile = new System.IO.StreamReader(folderEncryptionFilePath))
                {
                    Int32 read = encryptFile.Read();
                    version = versionChars.IndexOf((Char)read);
                    if (version == 0)
                    {
                        // The content is everything after the marker character. The hash
                        // comparison below is exact, so any extra character makes every password
                        // fail.
                        content = encryptFile.ReadToEnd();
                    }
                    else
                    {
                        // unknown format or version
                        return null;
                    }
                }
            }
            catch
            {
                return null;
            }

            String retrieved = null;
            try
            {
                // A missing repository entry and a decryption failure both leave this null, which
                // sends the loop straight to the prompt.
                retrieved = RetrieveFolderPassword(folderPath);
            }
            catch { }

            // This flag records whether retrieved came from the user rather than the repository.
            // It chooses the hint text and whether the matching password is saved at the end.
            Boolean passwordAsked = false;
            String tbName = "password";
            while (true)
            {
                try
                {
                    // A null retrieved makes UTF8 GetBytes throw ArgumentNullException. The
                    // exception is caught and treated as a mismatch, which leads to the prompt.
                    if (GetEncryptionFileBody(retrieved, version) == content)
                    {
                        break;
                    }
                }
                catch { }

                // a local function is a method of its own: the prompt (WPF) is only loaded when asked, so a known password is also found where WPF is missing (Mono)
                bool? AskPassword()
                {
                var input = new MessageWindow();
                input.Width = 430;
                input.Title = Localization.FolderEncryption.PasswordPromptTitle;
                input.ShowDontShowAgain = false;
                String explanation = null;
                // No hint is shown on the first prompt when nothing was saved. If a saved password
                // failed, the hint says so. After a user entry failed, the hint reports the entry
                // as too short or as wrong.
                if (retrieved != null)
                {
                    if (!passwordAsked)
                    {
                        explanation = Localization.FolderEncryption.PasswordPromptHintWrongPasswordSaved;
                    }
                    else if (retrieved.Length < 6)
                    {
                        explanation = Localization.FolderEncryption.ErrorPasswordTooShort;
                    }
                    else
                    {
                        explanation = Localization.FolderEncryption.PasswordPromptHintWrongPasswordEntered;
                    }
                }
                if (explanation != null)
                {
                    input.Append(explanation);
                    input.AppendLineBreak(2);
                }
                // The placeholder token in the localized text is replaced with the folder's own
                // name, not the full path.
                input.Append(Localization.FolderEncryption.PasswordPromptPrompt_1Param.Replace("#+#Folder#+#", folderName));
                input.AppendLineBreak();
                input.AppendTextBox(tbName, Localization.FolderEncryption.PasswordPromptPasswordLabel);
                input.ShowButtons(MessageWindow.MainButtons.OKCancel);

                if (input.ShowDialog() != true)
                {
                    return null;  // canceled
                }
                // The next loop iteration hashes this value against the file content.
                retrieved = input.ControlValue(tbName);
                passwordAsked = true;
                return true;
                }
                // On cancel, the method returns at once and nothing is saved. Otherwise the loop
                // tests the new entry.
                if (AskPassword() == null)
                {
                    return null;  // canceled
                }
                // repeat if wrong password
            }

            // Only a typed password that matched is saved, replacing a missing or stale entry. A
            // saved password that matched on the first pass is not rewritten.
            if ((retrieved != null) && passwordAsked)
            {
                StoreFolderPassword(folderPath, retrieved);
            }
            return retrieved;
        }

        /// <summary>
        /// The result is true when the repository holds an entry for the folder name that decrypts
        /// to a non-null value. The entry is not checked against the folder's marker file.
        /// </summary>
        public bool FolderPasswordKnown(String folderPath)
        {
            try
            {
                return RetrieveFolderPassword(folderPath) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A folder absent from the repository counts as success. SaveFolderPasswordList swallows
        /// its own errors, so true does not prove the file was rewritten.
        /// </summary>
        public bool ForgetFolderPassword(string folderPath)
        {
            try
            {
                String folderName = GetFolderName(folderPath);
                List<EncryptedFolder> repository = GetFolderPasswordList();
                Int32 ndx = FindFolderIndex(repository, folderName);
                if (ndx == -1)
                {
                    // folder not found in repository
                    return true;
                }
                repository.RemoveAt(ndx);
                SaveFolderPasswordList(repository);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A missing or unreadable marker file means nothing to remove and returns true.
        /// ForgetFolderPassword's result is ignored, so the return value reflects only the deletion
        /// path.
        /// </summary>
        public bool RemoveFolderEncryption(String folderPath, bool forgetFolderPassword = true)
        {
            try
            {
                String folderEncryptionFilePath = System.IO.Path.Combine(folderPath, folderEncryptionFileName);
                if (!IsFolderEncryptionFile(folderEncryptionFilePath))
                {
                    // no FolderEncryptionFile: no further action required
                    return true;
                }

                FileSystemHelper.LoggedFileDelete(folderEncryptionFilePath, "DTSL.FolderPasswordManager.RemoveFolderEncryption", "");

                if (forgetFolderPassword)
                {
                    ForgetFolderPassword(folderPath);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        // private helpers

        private String GetFolderName(string folderPath)
        {
            // Only DirectorySeparatorChar is trimmed before the last path segment is taken. A path
            // that trims to nothing gives an empty name, and this method turns that into null.
            String folderName = System.IO.Path.GetFileName(folderPath.TrimEnd(System.IO.Path.DirectorySeparatorChar));
            if (!String.IsNullOrEmpty(folderName))
            {
                return folderName;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The digest is MD5 over the password's UTF-8 bytes, returned as Base64. The same password
        /// always yields the same 24-character string, which is what makes the comparison in
        /// GetFolderPassword work.
        /// </summary>
        private static string GetEncryptionFileBody(string password, int version = 0)
        {
            if (version == 0)
            {
                System.Security.Cryptography.MD5CryptoServiceProvider crpt = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] result = crpt.ComputeHash(UTF8Encoding.UTF8.GetBytes(password));
                return Convert.ToBase64String(result);
            }
            else
            {
                // GetFolderPassword returns before calling this with any other version, so this
                // throw is reached only by a direct call with another number.
                throw new System.ArgumentOutOfRangeException("version", version, "EncryptionFile version not supported.");
            }
        }

        /// <summary>
        /// Only the first character is read. An empty file, an unknown marker or any read failure
        /// gives false.
        /// </summary>
        private bool IsFolderEncryptionFile(string filePath)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    // there is no file to analyse
                    return false;
                }

                Int32 c = -1;
                using (System.IO.StreamReader sr = System.IO.File.OpenText(filePath))
                {
                    c = sr.Read();
                }

                if (c == -1)
                {
                    return false; // empty file
                }

                Int32 version = versionChars.IndexOf((Char)c);

                if (version == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // not a valid folder enryption file
                return false;
            }
        }

        /// <summary>
        /// Entries are keyed by the bare folder name, so folders with the same name under different
        /// parents share one entry and overwrite each other. The whole list is read, changed and
        /// written back on each call.
        /// </summary>
        private void StoreFolderPassword(string folderPath, String password)
        {
            String folderName = GetFolderName(folderPath);
            List<EncryptedFolder> repository = GetFolderPasswordList();

            Int32 newNdx = FindFolderIndex(repository, folderName);
            EncryptedFolder folder = null;
            if (newNdx == -1)
            {
                newNdx = repository.Count;
                repository.Add(folder = new EncryptedFolder
                {
                    FolderName = folderName,
                    Version = 0
                });
            }
            else
            {
                // overwrite entry: update version
                folder = repository[newNdx];
                // An existing entry is set to version 0 so its data matches the format written
                // just below.
                Int32 version = folder.Version;
                if (version != 0)
                {
                    folder.Version = 0;
                }
            }
            // Two values are kept: the encrypted 32-byte key made from the password, and the
            // encrypted password itself. RetrieveFolderPassword reads only the second.
            folder.FolderPassword = encryption.Encrypt(Encryption.Create32ByteKey(password));
            folder.ClearFolderPassword = encryption.Encrypt(password);

            SaveFolderPasswordList(repository);
        }
        private String RetrieveFolderPassword(string folderPath)
        {
            String folderName = GetFolderName(folderPath);
            List<EncryptedFolder> repository = GetFolderPasswordList();

            Int32 ndx = FindFolderIndex(repository, folderName);

            if (ndx == -1)
            {
                // folder not found in repository
                return null;
            }

            // Decryption errors are not caught here. Every caller shown wraps this call in try and
            // catch.
            return encryption.Decrypt(repository[ndx].ClearFolderPassword);
        }
        // Helper methods for roaming repository file

        private static String GetRepositoryPath()
        {
            // The method returns the repository file's full path, creating its folder, or an empty
            // string when no application data folder is known.
            String roamingFolderName = "";

            try
            {
                // The Create option makes the folder exist. If that throws, DoNotVerify returns
                // the path without touching the disk.
                roamingFolderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            }
            catch
            {
                roamingFolderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            }

            if (roamingFolderName == "")
            {
                return "";
            }
            // The repository always lives in this fixed subfolder as a single XML file.
            roamingFolderName = Path.Combine(roamingFolderName, "sclip");

            System.IO.Directory.CreateDirectory(roamingFolderName);

            return Path.Combine(roamingFolderName, "fps.xml");
        }
        /// <summary>
        /// A missing file, unreadable XML or an empty path all give an empty list, so callers never
        /// receive null.
        /// </summary>
        private static List<EncryptedFolder> GetFolderPasswordList()
        {
            List<EncryptedFolder> folders = null;
            try
            {
                XmlSerializer xmlFormat = new XmlSerializer(typeof(List<EncryptedFolder>));
                using (StreamReader fs = new StreamReader(repositoryPath))
                {
                    folders = xmlFormat.Deserialize(fs) as List<EncryptedFolder>;
                }
            }
            catch { }

            return folders ?? new List<EncryptedFolder>(1);
        }

        private static Int32 FindFolderIndex(List<EncryptedFolder> repository, String folderName)
        {
            // The match is an exact, case-sensitive comparison, so "Docs" and "docs" are separate
            // entries. The result is the first matching index or -1.
            return repository.FindIndex(
                delegate(EncryptedFolder folder)
                {
                    return folder.FolderName == folderName;
                }
            );
        }

        /// <summary>
        /// The file is replaced completely with the given list. Every failure is swallowed, so
        /// callers cannot tell whether the save happened.
        /// </summary>
        private static void SaveFolderPasswordList(List<EncryptedFolder> repository)
        {
            try
            {
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(repositoryPath));
                XmlSerializer xmlFormat = new XmlSerializer(typeof(List<EncryptedFolder>));
                using (StreamWriter fs = new StreamWriter(repositoryPath))
                {
                    xmlFormat.Serialize(fs, repository);
                }
            }
            catch { }
        }
    }
}
