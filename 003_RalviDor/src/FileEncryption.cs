/*
 * Encrypts and decrypts files with AES-256 in CBC mode, and finds the right password for a file by
 * trying stored passwords before asking the user. EncryptFP appends a fixed marker text inside the
 * ciphertext, and DecryptFP(Stream) checks for that marker and cuts it off, so a wrong key that
 * happens to yield valid padding still fails. Decryption(string) opens the encrypted file and
 * picks an output path, then hands both streams to Decryption(FileStream…). That overload tries
 * the saved per-file SClip password, then the sender's and recipient's contact passwords, and
 * finally PromptForPassword. TryDecrypt rewinds and empties the streams after each failed attempt
 * so the next candidate starts from byte zero.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Linq;
using System.Windows.Interop;
using System.Collections.Generic;


namespace RalviDor
{
    /// <summary>
    /// Exposed to COM with no generated class interface, so COM clients reach the members only
    /// through IFileEncryption.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FileEncryption : IFileEncryption
    {
        /// <summary>
        /// Fixed numbers a COM caller can pass as savePasswordAsKind; the int Decryption overload
        /// casts them to PasswordKind.
        /// </summary>
        public int PasswordKindUnspecified { get { return 0; } }
        public int PasswordKindContact { get { return 1; } }
        public int PasswordKindEPKFolder { get { return 2; } }
        public int PasswordKindSClip { get { return 3; } }

        /// <summary>
        /// An empty or null name returns false without querying processes; the nullable result of
        /// the helper is compared with true, so "no process found" (null) and "found only in other
        /// sessions" (false) both give false.
        /// </summary>
        public bool IsProcessRunning(string processNameWithoutExtension, bool anySessionOrOwner = false)
        {
            return string.IsNullOrEmpty(processNameWithoutExtension) ? false : isProcessRunning_internal(processNameWithoutExtension, anySessionOrOwner) == true;
        }

        /// <summary>
        /// Returns null when no process has that name, true when one exists and any session is
        /// accepted, and otherwise true only if one runs in the same session as the current
        /// process.
        /// </summary>
        private bool? isProcessRunning_internal(string processName, bool anySession)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            if (processes.Length == 0)
                return null;

            // With anySession set, the first match is enough and session ids are not compared.
            if (anySession)
                return true;
            int sessionId = Process.GetCurrentProcess().SessionId;
            foreach (var process in processes)
                if (process.SessionId == sessionId)
                    return true;
            return false;
        }

        /// <summary>
        /// COM entry point: the typed password is first turned into a key string by
        /// Encryption.Create32ByteKey, and EncryptFP then derives the AES key bytes from that
        /// string's UTF-8 bytes via GetKey.
        /// </summary>
        public bool EncryptFile(string sourceFilePath, string password, string targetFilePath, bool deleteSourceFile = true)
        {
            return FileEncryption.EncryptFP(sourceFilePath, Encryption.Create32ByteKey(password), targetFilePath, deleteSourceFile);
        }

        /// <summary>
        /// Writes the encrypted source followed by the encrypted marker to targetFilePath,
        /// replacing any existing target; returns false and logs on any exception, and the source
        /// is deleted only after all streams have been closed successfully.
        /// </summary>
        public static bool EncryptFP(string sourceFilePath, string filePassword, string targetFilePath, bool deleteSourceFile = true)
        {
            try
            {

                // 128-bit blocks with a 256-bit key, CBC and PKCS7 must match DecryptStream
                // exactly, or decryption fails on padding or the marker check.
                AesManaged aes = new AesManaged();
                aes.BlockSize = 128;
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (aes)
                {
                    // The IV is an all-zero 16-byte array in both directions, so encryption and
                    // decryption need no stored IV; GetKey expands the password bytes to the
                    // algorithm's largest key size.
                    using (ICryptoTransform encryptor = aes.CreateEncryptor(GetKey(Encoding.UTF8.GetBytes(filePassword), aes), new byte[16]))
                    {
                        using (FileStream ts = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write))
                        {
                            using (CryptoStream cs = new CryptoStream(ts, encryptor, CryptoStreamMode.Write))
                            {
                                using (FileStream s = File.OpenRead(sourceFilePath))
                                {
                                    s.CopyTo(cs);
                                }
                                // The marker is written into the CryptoStream before it is
                                // disposed, so it becomes the last plaintext bytes of the
                                // ciphertext; AutoFlush pushes it through immediately, and
                                // DecryptFP(Stream) later checks for exactly these 21 bytes at the
                                // end.
                                new StreamWriter(cs) { AutoFlush = true }.Write("encrypted by selvolio");
                            }
                        }
                    }
                }
                // Reached only after the using blocks have closed the target, so a failed
                // encryption never removes the source.
                if (deleteSourceFile)
                    FileSystemHelper.LoggedFileDelete(sourceFilePath, "DTSL.FileEncryption.EncryptFP");
                return true;
            }
            catch (Exception e)
            {
                Helper.LogEncryption("EncryptFP: " + e);
            }
            return false;
        }

        /// <summary>
        /// Encrypts source into target with the same cipher settings as EncryptFP, but writes no
        /// trailing marker; DecryptStream is its exact reverse.
        /// </summary>
        public static void EncryptStream(Stream source, string filePassword, Stream target)
        {
            AesManaged aes = new AesManaged();
            aes.BlockSize = 128;
            aes.KeySize = 256;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            using (aes)
            {
                using (ICryptoTransform encryptor = aes.CreateEncryptor(GetKey(Encoding.UTF8.GetBytes(filePassword), aes), new byte[16]))
                {
                    // The CryptoStream reads plaintext from source and yields ciphertext, so
                    // CopyTo writes the encrypted bytes to target, including the final padded
                    // block at end of source.
                    new CryptoStream(source, encryptor, CryptoStreamMode.Read).CopyTo(target);
                }
            }
        }

        /// <summary>
        /// COM-facing overload: empty strings are treated like null contacts, and an int that is
        /// not a defined PasswordKind falls back to Unspecified instead of failing.
        /// </summary>
        public bool Decryption(string encryptedFilePath, string fromContact = null, string toContact = null, int savePasswordAsKind = 0, bool offerFolderCreation = false, int ownerHwnd = 0)
        {
            if (fromContact == "")
                fromContact = null;
            if (toContact == "")
                toContact = null;
            PasswordKind savePasswordAs = PasswordKind.Unspecified;
            // Enum.IsDefined guards the cast, so for example 7 becomes Unspecified rather than an
            // undefined enum value.
            if (Enum.IsDefined(typeof(PasswordKind), savePasswordAsKind))
                savePasswordAs = (PasswordKind)savePasswordAsKind;
            return Decryption(encryptedFilePath, fromContact, toContact, savePasswordAs, offerFolderCreation, ownerHwnd);
        }

        /// <summary>
        /// Decrypts a file in place and returns true only when the plaintext is in its final place
        /// and the encrypted file was deleted. A path ending in ".enc" decrypts to the path without
        /// it ("a.doc.enc" to "a.doc"). Any other path decrypts into a unique temporary file, which
        /// is moved over the original name once the original is deleted.
        /// </summary>
        public static bool Decryption(string encryptedFilePath, string fromContact = null, string toContact = null, PasswordKind savePasswordAs = PasswordKind.Unspecified, bool offerFolderCreation = false, int ownerHwnd = 0)
        {
            // Only Unspecified, Contact and SClip are supported here; any other kind throws before
            // a file is touched.
            if (!new PasswordKind[] { PasswordKind.Unspecified, PasswordKind.Contact, PasswordKind.SClip }.Contains(savePasswordAs))
                throw new NotImplementedException();

            FileStream encryptedFile = null;
            try
            {
                // FileShare.Delete lets the encrypted file be deleted later while this handle is
                // still open.
                encryptedFile = new FileStream(encryptedFilePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
            }
            catch (Exception e)
            {
                Helper.LogEncryption("Decryption: Fehler beim Öffnen der zu entschlüsselnden Datei " + encryptedFilePath + ": " + e);
                return false;
            }
            FileStream decryptedFile = null;
            try
            {
                // The ".enc" check is case-insensitive, so "X.ENC" also decrypts to "X".
                if (!encryptedFilePath.EndsWith(".enc", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // The temporary name is built from the encrypted path plus ".decr", with a
                        // counter if taken, so it lies in the same folder and the later move stays
                        // on one volume.
                        decryptedFile = GetTempFile(encryptedFilePath, FileAccess.ReadWrite, FileShare.Delete);
                    }
                    catch (Exception e)
                    {
                        Helper.LogEncryption("Decryption: Fehler beim Erstellen einer temporären entschlüsselten Datei für verschlüsselte Datei " + encryptedFilePath + ": " + e);
                        return false;
                    }
                }
                else
                {
                    // Strips exactly the four characters of ".enc"; an existing file with the
                    // remaining name is overwritten by FileMode.Create.
                    string filePath = encryptedFilePath.Remove(encryptedFilePath.Length - ".enc".Length);
                    try
                    {
                        decryptedFile = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete);
                    }
                    catch (Exception e)
                    {
                        Helper.LogEncryption("Decryption: Fehler beim Erstellen der entschlüsselten Datei " + filePath + ": " + e);
                        return false;
                    }
                }

                try
                {
                    // All password searching and prompting happens on the open streams; a false
                    // result means no candidate worked or the user cancelled, and the finally
                    // block deletes the partial output.
                    if (!Decryption(encryptedFile, decryptedFile, fromContact, toContact, savePasswordAs, offerFolderCreation, ownerHwnd))
                        return false;
                }
                catch (Exception e)
                {
                    Helper.LogEncryption("Decryption: Fehler im Passwortfindungsalgorithmus für \"" + encryptedFilePath + "\" (" + (fromContact ?? "<null>") + "," + (toContact ?? "<null>") + "," + savePasswordAs + "," + (offerFolderCreation ? "1" : "0") + "): " + e);
                    return false;
                }

                try
                {
                    // The encrypted file is deleted while its own handle is still open, which the
                    // FileShare.Delete used to open it allows.
                    FileSystemHelper.LoggedFileDelete(encryptedFilePath, "DTSL.FileEncryption.Decryption(string)", "try");
                    encryptedFile.Dispose();
                    encryptedFile = null;
                    decryptedFile.Dispose();
                    // For the temporary-file case the original path is free now, so the plaintext
                    // takes over the encrypted file's name, e.g. "a.doc.decr" becomes "a.doc".
                    if (!encryptedFilePath.EndsWith(".enc", StringComparison.OrdinalIgnoreCase))
                        FileSystemHelper.LoggedFileMove(decryptedFile.Name, encryptedFilePath, "DTSL.FileEncryption.Decryption(string)");
                    // Clearing the reference is what marks success: the finally block deletes the
                    // output only while decryptedFile is still set.
                    decryptedFile = null;
                    return true;
                }
                catch (Exception e)
                {
                    Helper.LogEncryption("Decryption: Fehler beim Nachbereiten der erfolgreichen Entschlüsselung von \"" + encryptedFilePath + "\" nach \"" + decryptedFile.Name + "\"(gelöscht): " + e);
                    return false;
                }
            }
            finally
            {
                // Runs on every exit path; a failed cleanup delete is swallowed so the original
                // failure result is still returned.
                if (encryptedFile != null)
                    encryptedFile.Dispose();
                if (decryptedFile != null)
                {
                    try { FileSystemHelper.LoggedFileDelete(decryptedFile.Name, "DTSL.FileEncryption.Decryption(string)", "finally"); }
                    catch { }

                    decryptedFile.Dispose();
                }
            }
        }

        /// <summary>
        /// Searches for a working password in a fixed order: the per-file SClip password, the
        /// sender's current contact password, all of the sender's passwords, all of the
        /// recipient's, then the user prompt. The first success returns true, with the plaintext
        /// left in decryptedFile. Any exception during the search is logged and gives false without
        /// prompting.
        /// </summary>
        public static bool Decryption(FileStream encryptedFile, FileStream decryptedFile, string fromContact, string toContact, PasswordKind savePasswordAs, bool offerFolderCreation, int ownerHwnd)
        {
            ContactPasswordManager contactPasswordManager = new ContactPasswordManager();
            // A contact password cannot be saved without a sender, so the Contact kind falls back
            // to Unspecified when fromContact is null.
            if (fromContact == null && savePasswordAs == PasswordKind.Contact)
                savePasswordAs = PasswordKind.Unspecified;
            string password = null;

            bool wrongSavedSclipPassword = false;
            try
            {
                // The SClip password is looked up by the encrypted file's full path.
                password = SClipPasswordManager.GetPassword(encryptedFile.Name);
                if (password != null)
                {
                    if (TryDecrypt(encryptedFile, password, decryptedFile))
                    {
                        return true;
                    }
                    // A saved per-file password that fails is removed, and the prompt is told
                    // about it only when the caller wanted SClip saving.
                    SClipPasswordManager.RemovePassword(encryptedFile.Name);
                    if (savePasswordAs == PasswordKind.SClip)
                        wrongSavedSclipPassword = true;
                }
            }
            catch (Exception e)
            {
                Helper.LogEncryption("Decryption: Fehler beim Versuch, mit diktatspezifischem Sclip-Passwort (" + (password == null ? "=" : "!") + "=null) von \"" + encryptedFile.Name + "\" zu entschlüsseln: " + e);
                return false;
            }

            bool wrongSavedContactPassword = false;
            if (fromContact != null)
            {
                bool passwordAnyMOhe = false;
                try
                {
                    // The sender's current password is tried first; if it fails and Contact saving
                    // was requested, the prompt later offers to overwrite it.
                    password = contactPasswordManager.GetPassword(fromContact);
                    if (password != null)
                    {
                        if (TryDecrypt(encryptedFile, password, decryptedFile))
                        {
                            if (savePasswordAs == PasswordKind.SClip)
                                SClipPasswordManager.SavePassword(encryptedFile.Name, password);
                            return true;
                        }
                        if (savePasswordAs == PasswordKind.Contact)
                            wrongSavedContactPassword = true;
                    }
                    passwordAnyMOhe = true;
                    // Null entries are skipped; a hit is stored as the per-file SClip password
                    // only when SClip saving was requested, and the contact's stored passwords are
                    // left unchanged.
                    foreach (var p in contactPasswordManager.GetAllPasswords(fromContact))
                    {
                        if (p == null)
                            continue;
                        if (TryDecrypt(encryptedFile, p, decryptedFile))
                        {
                            if (savePasswordAs == PasswordKind.SClip)
                                SClipPasswordManager.SavePassword(encryptedFile.Name, p);
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Helper.LogEncryption("Decryption: Fehler beim Versuch, mit Kontakt-Passwort (" + (password == null ? "=" : "!") + "=null" + (passwordAnyMOhe ? ", zu beliebiger FENBETEC-Nummer" : "") + ") des Absenders/Autors \"" + fromContact + "\" \"" + encryptedFile.Name + "\" zu entschlüsseln: " + e);
                    return false;
                }
            }
            if (toContact != null)
            {
                try
                {
                    // The recipient's passwords are fetched with the extra true argument and are
                    // tried only after all sender candidates failed.
                    foreach (var p in contactPasswordManager.GetAllPasswords(toContact, true))
                    {
                        if (p == null)
                            continue;
                        if (TryDecrypt(encryptedFile, p, decryptedFile))
                        {
                            if (savePasswordAs == PasswordKind.SClip)
                                SClipPasswordManager.SavePassword(encryptedFile.Name, p);
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Helper.LogEncryption("Decryption: Fehler beim Versuch, mit Kontakt-Passwort des Empfängers/Diktatordners \"" + toContact + "\" (zu beliebiger FENBETEC-Nummer) \"" + encryptedFile.Name + "\" zu entschlüsseln: " + e);
                    return false;
                }
            }

            // Stored values are passed to TryDecrypt as they are, while text typed at the prompt
            // is converted by Encryption.Create32ByteKey first; password carries the last
            // candidate tried and is only used for logging before the prompt reassigns it.
            return PromptForPassword(encryptedFile, decryptedFile, fromContact, toContact, savePasswordAs, offerFolderCreation, ownerHwnd, contactPasswordManager, password, wrongSavedSclipPassword, wrongSavedContactPassword);
        }

        // The prompt (WPF) stands in a method of its own, so that the search above also runs where WPF is missing (Mono).
        private static bool PromptForPassword(FileStream encryptedFile, FileStream decryptedFile, string fromContact, string toContact, PasswordKind savePasswordAs, bool offerFolderCreation, int ownerHwnd, ContactPasswordManager contactPasswordManager, string password, bool wrongSavedSclipPassword, bool wrongSavedContactPassword)
        {
            // Loops on a modal dialog until a typed password decrypts the file (true), the user
            // cancels (false) or an exception occurs (logged, false). Each round rebuilds the
            // dialog, so the message reflects the latest failure.
            bool wrongEnteredPassword = false;
            string userPassword = null;
            try
            {
                // Tri-state: null means "offer the create-folder checkbox and ask", which needs
                // offerFolderCreation and a sender; false means never create a folder.
                bool? createFolder = offerFolderCreation && !string.IsNullOrEmpty(fromContact) ? (bool?)null : false;
                bool? savePasswordOrEmpty = null;

                string passwordKey = "password";
                string overwriteContactPasswordKey = "overwriteContactPassword";
                string createFolderKey = "createFolder";

                // The shown file name drops ".enc" and, for the marker search, its last extension
                // as well.
                string fileName = Path.GetFileName(encryptedFile.Name.EndsWith(".enc", StringComparison.OrdinalIgnoreCase) ? encryptedFile.Name.Remove(encryptedFile.Name.Length - ".enc".Length) : encryptedFile.Name);
                string originalFileName = Path.ChangeExtension(fileName, null);
                const string oFN_MARKER = "@@11$";
                // When the name holds the marker, the text between it and the next "@@" is decoded
                // to a readable original name; otherwise originalFileName stays null and the plain
                // file name is shown.
                int startPos = originalFileName.IndexOf(oFN_MARKER);
                if (startPos >= 0)
                {
                    originalFileName = originalFileName.Substring(startPos + oFN_MARKER.Length);
                    int endPos = originalFileName.IndexOf("@@");
                    // endPos must be above zero, so an empty encoded part also counts as no
                    // original name.
                    if (endPos > 0)
                    {
                        // Maps escape sequences back to path characters in this fixed order, e.g.
                        // an encoded part "Brief%4doc" becomes "Brief.doc"; "%0" is handled last
                        // so a literal "%" it produces is not read as another escape.
                        originalFileName = originalFileName.Remove(endPos).Replace("~", "*").Replace("!!", ".").Replace("_", "/").Replace("²²", "?").Replace("³³", "<").Replace("%%", ">")
                            .Replace("$#", ":").Replace("$", ":").Replace("%1", ":").Replace("%2", "/").Replace("%3", "/").Replace("%4", ".").Replace("%5", "*")
                            .Replace("%6", "?").Replace("%7", "\"").Replace("%8", "<").Replace("%9", ">").Replace("%A", "|").Replace("%0", "%");
                    }
                    else
                        originalFileName = null;
                }
                else
                    originalFileName = null;

                // No exit condition of its own: only cancel, success or an exception leaves the
                // loop, and a too short or wrong password starts another round.
                while (true)
                {
                    MessageWindow msgBox = new MessageWindow() { Width = 430, Title = createFolder == null ? Localization.FileEncryption.DecryptionPasswordTitleNewContact : Localization.FileEncryption.DecryptionPasswordTitle, ShowDontShowAgain = false };
                    if (ownerHwnd != 0)
                        new WindowInteropHelper(msgBox).Owner = new IntPtr(ownerHwnd);
                    string msg = null;
                    // Only one message is shown per round, in priority order: too short, wrong
                    // typed password, wrong saved contact password, wrong saved SClip password.
                    if (userPassword != null && userPassword.Length < 6)
                        msg = Localization.FileEncryption.ErrorPasswordTooShort;
                    else if (wrongEnteredPassword)
                        msg = savePasswordAs == PasswordKind.Contact ? Localization.FileEncryption.DecryptionPasswordWrongEnteredContactPassword : Localization.FileEncryption.DecryptionPasswordWrongEnteredSClipPassword;
                    else if (wrongSavedContactPassword)
                        msg = Localization.FileEncryption.DecryptionPasswordWrongSavedContactPassword;
                    else if (wrongSavedSclipPassword)
                        msg = Localization.FileEncryption.DecryptionPasswordWrongSavedSClipPassword;
                    if (msg != null)
                    {
                        msgBox.Append(msg, MessageWindow.TextFontStyle.Normal);
                        msgBox.AppendLineBreak(2);
                    }
                    // Contact saving uses a prompt naming the sender and, if known, the decoded
                    // original file name.
                    if (savePasswordAs == PasswordKind.Contact)
                    {
                        msgBox.Append((originalFileName == null ? Localization.FileEncryption.DecryptionPasswordContactPasswordPrompt_1Param : Localization.FileEncryption.DecryptionPasswordContactPasswordPrompt_2Params).Replace("#+#FileName#+#", (originalFileName ?? fileName)).Replace("#+#Contact#+#", fromContact), MessageWindow.TextFontStyle.Normal);
                        msgBox.AppendLineBreak(1);
                        // Fields are read back by their key strings, so passwordKey,
                        // overwriteContactPasswordKey and createFolderKey must match the
                        // ControlValue calls below.
                        msgBox.AppendTextBox(passwordKey, Localization.FileEncryption.DecryptionPasswordContactPasswordCaption, "", 0, 1, 48);
                        if (wrongSavedContactPassword)
                        {
                            msgBox.AppendLineBreak(1);
                            // Shown only when the saved contact password was wrong; its checked
                            // state is carried over from the previous round through
                            // savePasswordOrEmpty.
                            msgBox.AppendCheckBox(overwriteContactPasswordKey, Localization.FileEncryption.DecryptionPasswordOverwriteContactPasswordLabel, savePasswordOrEmpty == true, 1, 48);
                        }
                    }
                    else
                    {
                        // The template is picked by which details are known: no sender; sender
                        // only, with or without original file name; or sender and recipient, with
                        // or without it.
                        msgBox.Append((fromContact == null ? Localization.FileEncryption.DecryptionPasswordFilePasswordPrompt_1Param : toContact == null ? (originalFileName == null ? Localization.FileEncryption.DecryptionPasswordFilePasswordPromptNoFile_1Param : Localization.FileEncryption.DecryptionPasswordFilePasswordPrompt_2Params) : (originalFileName == null ? Localization.FileEncryption.DecryptionPasswordFilePasswordPromptNoFile_2Params : Localization.FileEncryption.DecryptionPasswordFilePasswordPrompt_3Params)).Replace("#+#FileName#+#", (originalFileName ?? fileName)).Replace("#+#FromContact#+#", fromContact).Replace("#+#ToContact#+#", toContact), MessageWindow.TextFontStyle.Normal);
                        msgBox.AppendLineBreak(1);
                        msgBox.AppendTextBox(passwordKey, Localization.FileEncryption.DecryptionPasswordSClipPasswordCaption, "", 0, 1, 48);
                    }
                    // After the first confirmed dialog createFolder is true or false, so the
                    // checkbox is shown only in the first round.
                    if (createFolder == null)
                    {
                        msgBox.AppendLineBreak(1);
                        msgBox.AppendCheckBox(createFolderKey, Localization.FileEncryption.DecryptionPasswordCreateFolderCaption, true, 1, 48);
                    }

                    msgBox.ShowButtons(MessageWindow.MainButtons.OKCancel);

                    // A cancelled or closed dialog ends the method with false and leaves the
                    // partial output to the caller's cleanup.
                    if (msgBox.ShowDialog() == true)
                    {
                        userPassword = msgBox.ControlValue(passwordKey);
                        savePasswordOrEmpty = msgBox.BooleanControlValue(overwriteContactPasswordKey);
                        if (createFolder == null)
                            createFolder = (msgBox.ControlValue(createFolderKey) == "true");
                    }
                    else
                        return false;

                    // Typed passwords shorter than six characters are not tried; the next round
                    // shows the too-short message.
                    if (userPassword.Length >= 6)
                    {
                        try
                        {
                            // Typed text is converted the same way as in EncryptFile, so files
                            // encrypted through EncryptFile can be opened with the same text.
                            password = Encryption.Create32ByteKey(userPassword);
                            if (!TryDecrypt(encryptedFile, password, decryptedFile))
                                wrongEnteredPassword = true;
                            else
                            {
                                // An unchecked overwrite box keeps the contact's existing password
                                // and stores the working one for this file only, by switching to
                                // SClip.
                                if (savePasswordOrEmpty == false)
                                    savePasswordAs = PasswordKind.SClip;
                                switch (savePasswordAs)
                                {
                                    case PasswordKind.Contact:
                                        // AddContact is tried first; when it returns false,
                                        // SetFilePassword stores the typed text for the existing
                                        // contact instead.
                                        if (fromContact != null && !contactPasswordManager.AddContact(fromContact, userPassword, -1, "", 0, true))
                                            contactPasswordManager.SetFilePassword(fromContact, userPassword, -1, "", 0);
                                        break;

                                    case PasswordKind.SClip:
                                        // The SClip store receives the converted key string, not
                                        // the typed text, matching what the search loop passes to
                                        // TryDecrypt.
                                        SClipPasswordManager.SavePassword(encryptedFile.Name, password);
                                        break;
                                }
                                // The folder is named after the sender under
                                // ValreRiaIni.NetBasePath; a folder that already exists is left as
                                // is by Directory.CreateDirectory.
                                if (createFolder == true)
                                    Directory.CreateDirectory(Path.Combine(ValreRiaIni.NetBasePath, fromContact));
                                return true;
                            }
                        }
                        catch (Exception e)
                        {
                            Helper.LogEncryption("Decryption: Fehler beim Versuch, mit eingegebenem Passwort (" + (password == null ? "=" : "!") + "=null) \"" + encryptedFile.Name + "\" zu entschlüsseln: " + e);
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Helper.LogEncryption("Decryption: Fehler bei Passworteingabe (" + (password == null ? "=" : "!") + "=null) für Entschlüsselung von " + encryptedFile.Name + ": " + e);
                return false;
            }
        }

        /// <summary>
        /// Creates a new file next to filePath that does not exist yet and returns it open. With
        /// the default, "a.doc" gives "a.doc.decr", then "a.doc.decr1", "a.doc.decr2" while those
        /// exist.
        /// </summary>
        private static FileStream GetTempFile(string filePath, FileAccess access, FileShare share, string suggestedExtension = ".decr")
        {
            int i = 0;
            // An extension without a dot gets one added, so "decr" and ".decr" behave alike; null,
            // empty or "." adds nothing.
            if (!string.IsNullOrEmpty(suggestedExtension) && suggestedExtension != ".")
            {
                if (!suggestedExtension.StartsWith("."))
                    suggestedExtension = "." + suggestedExtension;
                filePath += suggestedExtension;
            }
            FileStream fileHandle;
            while (true)
            {
                string filePath_I = filePath;
                if (i > 0)
                    filePath_I += i.ToString();
                try
                {
                    // CreateNew fails instead of overwriting, which is how an existing name is
                    // detected.
                    fileHandle = new FileStream(filePath_I, FileMode.CreateNew, access, share);
                }
                catch(PathTooLongException)
                {
                    // A too-long path drops its last extension and restarts numbering at 1, e.g.
                    // "a.doc.decr" becomes "a.doc1".
                    filePath = Path.ChangeExtension(filePath, null);
                    i = 1;
                    continue;
                }
                catch
                {
                    // Other errors are rethrown unless a file or folder with that name exists, in
                    // which case the next counter is tried.
                    if (!File.Exists(filePath_I) && !Directory.Exists(filePath_I))
                        throw;
                    i++;
                    continue;
                }
                break;
            }
            return fileHandle;
        }

        /// <summary>
        /// COM entry point mirroring EncryptFile: the password is converted by
        /// Encryption.Create32ByteKey before DecryptFP uses it.
        /// </summary>
        public bool DecryptFile(string sourceFilePath, string password, string targetFilePath, bool DeleteSourceFile = true)
        {
            return FileEncryption.DecryptFP(sourceFilePath, Encryption.Create32ByteKey(password), targetFilePath, DeleteSourceFile);
        }

        /// <summary>
        /// Decrypts a file to targetFilePath and returns true only if the marker check passed. The
        /// target is deleted on every other outcome, and the source is deleted only on success when
        /// requested.
        /// </summary>
        public static bool DecryptFP(string sourceFilePath, string filePassword, string targetFilePath, bool deleteSourceFile = true)
        {
            // Set only after the marker check passed; the finally block uses it to delete the
            // target on an early return false as well as on exceptions.
            bool done = false;
            try
            {
                using (FileStream source = File.Open(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
                {
                    using (FileStream target = new FileStream(targetFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete))
                    {
                        if (!FileEncryption.DecryptFP(source, filePassword, target))
                            return false;
                        done = true;
                    }
                }
                // Runs after both streams are closed, so the source can be deleted and the target
                // is complete.
                if (deleteSourceFile)
                    FileSystemHelper.LoggedFileDelete(sourceFilePath, "DTSL.FileEncryption.DecryptFP(string)", "try");
                return true;
            }
            catch(Exception e)
            {
                Helper.LogEncryption("DecryptFP: " + e);
            }
            finally
            {
                // Also runs after the early return false inside the using blocks, so a wrong key
                // never leaves a partial target behind.
                if (!done)
                    FileSystemHelper.LoggedFileDelete(targetFilePath, "DTSL.FileEncryption.DecryptFP(string)", "finally");
            }
            return false;
        }

        /// <summary>
        /// Tries one candidate password on the shared streams and returns whether it worked;
        /// decryption exceptions, such as padding errors from a wrong key, count as failure.
        /// </summary>
        private static bool TryDecrypt(Stream source, string filePassword, Stream target)
        {
            bool wasSuccessful = false;
            try
            {
                wasSuccessful = DecryptFP(source, filePassword, target);
            }
            catch { }
            // Before the retry, the source is rewound and the target emptied, so the second
            // attempt starts from a clean state.
            if (!wasSuccessful)
            {
                source.Seek(0, SeekOrigin.Begin);
                target.SetLength(0);
                try
                {
                    // Second attempt with a key derived from the marker text itself through
                    // Encryption.Create32ByteKey.
                    wasSuccessful = DecryptFP(source, Encryption.Create32ByteKey("encrypted by selvolio"), target);
                }
                catch { }
            }
            // After a final failure the streams are reset again, so the caller's next candidate
            // also starts at byte zero with an empty target.
            if (!wasSuccessful)
            {
                source.Seek(0, SeekOrigin.Begin);
                target.SetLength(0);
            }
            return wasSuccessful;
        }

        /// <summary>
        /// Decrypts all of source into target, then checks that the plaintext ends with the marker
        /// and truncates target to drop it. A wrong key throws from DecryptStream or returns false
        /// here; a plaintext shorter than the marker makes the Seek throw.
        /// </summary>
        public static bool DecryptFP(Stream source, string filePassword, Stream target)
        {
            FileEncryption.DecryptStream(source, filePassword, target);
            // 21 is the UTF-8 byte length of the marker, so targetPos is where the real plaintext
            // ends.
            long targetPos = target.Seek(-21, SeekOrigin.End);
            // The reader is left undisposed, because disposing a StreamReader also closes target,
            // which callers keep using.
            if (new StreamReader(target).ReadToEnd() != "encrypted by selvolio")
                return false;
            // Cuts off the marker, e.g. a 121-byte decrypted stream keeps its first 100 bytes.
            target.SetLength(targetPos);
            return true;
        }

        /// <summary>
        /// Reverse of EncryptStream and of the cipher part of EncryptFP; with a wrong key, PKCS7
        /// padding removal at the end usually throws.
        /// </summary>
        public static void DecryptStream(Stream source, string filePassword, Stream target)
        {
            AesManaged aes = new AesManaged();
            aes.BlockSize = 128;
            aes.KeySize = 256;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            using (aes)
            {
                using (ICryptoTransform decryptor = aes.CreateDecryptor(GetKey(Encoding.UTF8.GetBytes(filePassword), aes), new byte[16]))
                {
                    // The CryptoStream reads ciphertext from source's current position, so callers
                    // rewind source before each attempt.
                    new CryptoStream(source, decryptor, CryptoStreamMode.Read).CopyTo(target);
                }
            }
        }

        /// <summary>
        /// Builds a key of the algorithm's largest legal size by repeating the given bytes, with
        /// the last copy cut short. For AES that is 32 bytes: a 12-byte input fills offsets 0 and
        /// 12 in full and offset 24 with its first 8 bytes.
        /// </summary>
        private static byte[] GetKey(byte[] suggestedKey, SymmetricAlgorithm p)
        {
            // LegalKeySizes[0].MaxSize is in bits; for AES it is 256, giving a 32-byte array.
            byte[] array = new byte[p.LegalKeySizes[0].MaxSize / 8];
            // Steps by the input length; num is the room left, so the final copy never writes past
            // the array.
            for (int i = 0; i < array.Length; i+=suggestedKey.Length)
            {
                int num = array.Length - i;
                if (num >= suggestedKey.Length)
                    suggestedKey.CopyTo(array, i);
                else
                    Array.Copy(suggestedKey, 0, array, i, num);
            }
            return array;
        }

    }
}
