/*
 * Moves local dictation files into a network folder for synchronisation and encrypts them on the
 * way. SetVModePath picks and creates the target folder. StartSyncProcess launches an external
 * sync executable on a separate thread. TransferFilesToNetFolder gathers each dictation's files,
 * encrypts them, and moves them into the target. SetEncryptFile chooses a password by trying a
 * dictation-specific password, then address-book contact entries, then a dicta-box owner's
 * password, and writes a ".enc" copy. Progress and sync state go out through the static
 * ProcessingKey event via OnProcessingKey, so listeners must subscribe before a transfer or sync
 * starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace RalviDor
{
    /// <summary>
    /// Every member is static. Shared state is the ProcessingKey event, the ValreRiaIni settings
    /// read at call time, and the two static path fields at the end, so all callers see the same
    /// values.
    /// </summary>
    public static class VModeHelper
    {
        /// <summary>
        /// quote string
        /// </summary>
        const string quote = "\"";

        /// <summary>
        /// set VMode folderpath for sync to RC
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        internal static string SetVModePath(string sourceFile, string targetPath)
        {
            // result starts as targetPath. It is replaced only when all of these hold: V-mode is
            // on, the source lies under a "\_cloud\" folder or the local backup folder, and
            // targetPath is outside LocalBasePath. In every other case targetPath is returned
            // unchanged apart from the trailing backslash.
            string result = targetPath;
            string localPath = ValreRiaIni.LocalBasePath;
            string netPath = ValreRiaIni.NetBasePath;
            bool vMode = ValreRiaIni.VModus;
            int vModeTyp = ValreRiaIni.VModusTyp;
            if (vMode)
            {
                  // Doubled backslashes are collapsed so the substring tests below match a path
                  // written with escaped separators.
                  sourceFile =  sourceFile.Replace(@"\\", @"\");
                  // Both tests ignore case. For example, "C:\Data\_cloud\d1.ds2" matches, and so
                  // does any path under "<LocalBasePath>\backup".
                  if (sourceFile.ToLower().IndexOf(@"\_cloud\") > -1 || sourceFile.ToLower().IndexOf(Path.Combine(localPath, "backup").ToLower()) > -1)
                  {
                      if (result.ToLower().IndexOf(localPath.ToLower()) == -1)
                      {
                          string typistPath = "";

                          // NetTypistPath is cut down to its last folder name and re-rooted under
                          // LocalBasePath. For example, "\\srv\share\Typist\" loses the trailing
                          // backslash, becomes "Typist", and gives "<LocalBasePath>\Typist".
                          string typistFolderName = ValreRiaIni.NetTypistPath;
                          if (typistFolderName != "")
                          {
                              if (typistFolderName.EndsWith(@"\"))
                              {
                                  typistFolderName = typistFolderName.Substring(0, typistFolderName.Length - 1);
                              }

                              if (typistFolderName.IndexOf("\\") > -1)
                              {
                                  typistFolderName = typistFolderName.Substring((typistFolderName.LastIndexOf("\\") + 1));
                              }
                              typistPath = Path.Combine(ValreRiaIni.LocalBasePath, typistFolderName);
                              // If that local folder does not exist, the folder named by
                              // TypistShortcut under LocalBasePath is used instead, without
                              // checking that it exists.
                              if ((typistPath != "") && (!Directory.Exists(typistPath)))
                              {
                                  string key = ValreRiaIni.TypistShortcut;
                                  typistPath = Path.Combine(ValreRiaIni.LocalBasePath, key);
                              }
                          }

                          // typistPath can only still be empty here when NetTypistPath was empty.
                          // LocalTypistPath is then used, or LocalBasePath combined with
                          // TypistShortcut if that setting is empty too.
                          if (typistPath == "")
                          {
                              result = ValreRiaIni.LocalTypistPath;
                              if (result == "")
                              {
                                  string typistFolder = ValreRiaIni.TypistShortcut;
                                  result = Path.Combine(ValreRiaIni.LocalBasePath, typistFolder);
                              }
                          }
                          else
                          {
                              result = typistPath;
                          }
                      }
                  }
            }

            // Callers can append a file name directly, because the returned path always ends with
            // a backslash.
            if (!result.EndsWith(@"\"))
            {
                result += @"\";
            }

            // CreateDirectory also creates any missing parent folders. Failures such as access
            // errors are not caught and reach the caller.
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }

            return result;
        }

        /// <summary>
        /// starting the sync background process
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="targetPath"></param>
        internal static void StartSyncProcess(string sourcePath, string targetPath)
        {
            // The work runs on a new thread, so the caller returns at once. Any exception is only
            // written to debug output, so the caller never learns of a failure.
            Thread thread = new Thread(() =>
            {
              try
              {
                CentralParamter centralParamter = new CentralParamter();

                // Nothing happens unless the target folder passes FastFolderExists and the sync
                // executable exists under the application's dpb folder. In that case no event is
                // raised either.
                if (FileSystemHelper.FastFolderExists(targetPath, 2000))
                {
                    if(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"dpb\VModeSync.exe")))
                    {
                        //no sync for templates if there are not dictations
                        FolderInfo getWFMFolderInfo = BackgroundProcess.GetWorkFlowData(BackgroundProcess.DictationFolder.LocalBasePath, sourcePath, centralParamter);
                        // Templates alone do not trigger a sync. The workflow data for sourcePath
                        // must list at least one dictation.
                        if (getWFMFolderInfo.FolderDictationList.ToList().Count > 0)
                        {
                            // Only one sync process is allowed. If any process named VModeSync is
                            // already running, none is started and no event is raised.
                            Process[] processes = Process.GetProcessesByName("VModeSync");
                            if (processes.Length == 0)
                            {
                                // VModeRefreshFolder is cleared before the new process starts.
                                ValreRiaIni.VModeRefreshFolder = false;

                                ProcessStartInfo info = new ProcessStartInfo();
                                info.CreateNoWindow = false;
                                info.UseShellExecute = false;
                                info.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"dpb\VModeSync.exe");
                                info.WindowStyle = ProcessWindowStyle.Hidden;
                                // Each path is wrapped in double quotes so a path containing
                                // spaces stays one argument. For example, "C:\a b" and "\\srv\x"
                                // become "\"C:\a b\" \"\\srv\x\"".
                                info.Arguments = quote + sourcePath + quote + " " + quote + targetPath + quote;
                                Process proc = Process.Start(info);

                                // Listeners receive the new process id, which they can later pass
                                // to ProcessVModeExeExists.
                                OnProcessingKey(ProcessingVModeKeys.VModeSyncExeRunning, proc.Id);
                            }
                        }
                        else
                        {
                            // The string "nosync" tells listeners there was no dictation to
                            // synchronise.
                            OnProcessingKey(ProcessingVModeKeys.VModeSyncStopRunnung, "nosync");
                        }
                    }
                }
              }
              catch (Exception e)
              {
                  Debug.WriteLine(e.ToString());
              }
            });

            thread.Start();
        }

        /// <summary>
        /// process is still running
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal static bool ProcessVModeExeExists(int id)
        {
            // Returns true while any process with this id exists. The process name is not checked.
            return Process.GetProcesses().Any(x => x.Id == id);
        }

        /// <summary>
        /// process is still running
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        internal static bool ProcessExeExistByName(string processName)
        {
            Process[] processes;
            // GetProcessesByName expects the name without the ".exe" extension.
            processes = Process.GetProcessesByName(processName);
            if (processes.Length != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// actual transfer to network folder
        /// </summary>
        /// <param name="sourceFolderPath"></param>
        /// <param name="targetFolderPath"></param>
        internal static void TransferFilesToNetFolder(string sourceFolderPath, string targetFolderPath)
        {
            // Runs synchronously in three phases: collect each dictation's files, encrypt them
            // into filesWithEncryption, then move that list into targetFolderPath. The method does
            // nothing if the target is unreachable or the workflow data lists no dictations.
            FileEncryption fileEncryption = new FileEncryption();
            FolderPasswordManager folderPasswordManager = new FolderPasswordManager();
            CentralParamter centralParamter = new CentralParamter();
            List<FileInfo> filesForMove = new List<FileInfo>();
            
            if (FileSystemHelper.FastFolderExists(targetFolderPath, 2000))
            {
                //only folders without templates
                FolderInfo getWFMFolderInfo = BackgroundProcess.GetWorkFlowData(BackgroundProcess.DictationFolder.LocalBasePath, sourceFolderPath, centralParamter);
                //list of dictations
                if (getWFMFolderInfo.FolderDictationList.ToList().Count > 0)
                {
                    List<DictationList> getWFMDictationList = getWFMFolderInfo.FolderDictationList.ToList();

                    // ProgressClear carries the total for the next phase. Each ProgressValue event
                    // carries a boxed copy of the progressValues struct as it stands at that
                    // moment.
                    OnProcessingKey(ProcessingVModeKeys.ProgressClear, getWFMDictationList.Count);
                    ProgressValues progressValues = new ProgressValues();
                    progressValues.thisCount = filesForMove.Count;

                    int counter = 0;
                    foreach (DictationList listing in getWFMDictationList)
                    {
                        counter++;
                        progressValues.thisValue = counter;
                        progressValues.thisText = "Datei: " + listing.Filename + " für Synchronisation hinzugefügt";

                        // Filename is a full path. For example, "C:\L\Typ\d123.ds2" gives the
                        // folder "C:\L\Typ" and the name "d123". The name is cut at the first dot,
                        // so "d1.v2.ds2" gives "d1".
                        string innerFolderpath = listing.Filename.Substring(0, listing.Filename.LastIndexOf("\\"));
                        string fileWithOutExtension = listing.Filename.Substring(listing.Filename.LastIndexOf("\\") + 1);
                        fileWithOutExtension = fileWithOutExtension.Substring(0, fileWithOutExtension.IndexOf("."));

                        // make sync file
                        CreateVModeInfoFile(innerFolderpath, fileWithOutExtension);

                        //get all files that starts with the dictation name
                        //.ds2
                        //.aus
                        //.pdf
                        //.html
                        string[] files = Directory.GetFiles(innerFolderpath, fileWithOutExtension +".*");

                        // The marker created above is named "<name>.syn", so the "<name>.*" search
                        // also returns it. If any file of the group is locked, the whole group is
                        // left behind, so a dictation is never moved in part.
                        bool found = false;
                        foreach (string s in files)
                        {
                            if (GridViewHelper.IsFileLocked(s))
                            {
                                //one file is open
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            foreach (string s in files)
                            {
                                filesForMove.Add(new FileInfo(s));
                            }
                        }
                        // One progress step is reported per dictation, whether or not its files
                        // were queued.
                        OnProcessingKey(ProcessingVModeKeys.ProgressValue, progressValues);
                    }

                    if (filesForMove.Count > 0)
                    {
                        // Looks in the target for .png, .jpg or .gif files whose names contain
                        // '^'. The text before the first '^' of the first match becomes
                        // appCreatorID, which is used as the user name for SetEncryptFile. For
                        // example, "owner1^logo.png" gives "owner1".
                        var appPictureFiles = Directory.GetFiles(targetFolderPath, "*^*.*", SearchOption.TopDirectoryOnly).Where(s => (s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".gif")));

                        string appCreatorID = "";
                        if(appPictureFiles.ToList().Count > 0)
                        {
                            appCreatorID = appPictureFiles.First();
                            if(appCreatorID.IndexOf("\\") > -1)
                            {
                                appCreatorID = appCreatorID.Substring(appCreatorID.LastIndexOf("\\") + 1);
                            }
                            appCreatorID = appCreatorID.Substring(0, appCreatorID.IndexOf("^"));
                        }

                        List<FileInfo> filesWithEncryption = new List<FileInfo>();

                        OnProcessingKey(ProcessingVModeKeys.ProgressClear, filesForMove.Count);
                        progressValues.thisCount = filesForMove.Count;
                        int encryptCounter = 0;
                        foreach (FileInfo item in filesForMove)
                        {
                            encryptCounter++;
                            progressValues.thisValue = encryptCounter;                            
                            progressValues.thisText = "Verschlüssle Datei: " + item.Name;

                            // Files with the listed extensions, including ".enc" and ".syn", are
                            // moved as they are. Every other file is moved only if an encrypted
                            // copy is produced.
                            string extension = item.Extension.ToLower();
                            switch (extension)
                            {
                                case ".uer":
                                case ".llk":
                                case ".trg":
                                case ".who":
                                case ".fin":
                                case ".flg":
                                case ".cpy":
                                case ".eb":
                                case ".dud":
                                case ".enc":
                                case ".syn":
                                    filesWithEncryption.Add(new FileInfo(item.FullName));
                                    break;
                                default:
                                    // encrypt files copy to network
                                    if (folderPasswordManager.IsFolderEncrypted(targetFolderPath))
                                    {
                                        string encryptPassword = folderPasswordManager.GetFolderPassword(targetFolderPath);
                                        fileEncryption.EncryptFile(item.FullName, encryptPassword, item.FullName + ".enc", true);

                                        if (FileSystemHelper.FastFileExists(item.FullName + ".enc", 2000))
                                        {
                                            filesWithEncryption.Add(new FileInfo(item.FullName + ".enc"));
                                        }
                                    }
                                    else if (appCreatorID != "")
                                    {                                        
                                        // SetEncryptFile returns the original path when encryption
                                        // fails, so this comparison keeps plain files out of the
                                        // move list. Files with neither a folder password nor
                                        // appCreatorID are never queued and stay in the local
                                        // folder.
                                        string encryptedFile = SetEncryptFile(item.FullName, appCreatorID, targetFolderPath, false, -1);
                                        if(encryptedFile != item.FullName && FileSystemHelper.FastFileExists(encryptedFile, 2000))
                                        {
                                            filesWithEncryption.Add(new FileInfo(encryptedFile));
                                        }
                                    }
                                    break;
                            }
                            OnProcessingKey(ProcessingVModeKeys.ProgressValue, progressValues);
                        }

                        // The target is checked again before moving, because the encryption phase
                        // can take a while.
                        if (FileSystemHelper.FastFolderExists(targetFolderPath, 2000))
                        {
                            OnProcessingKey(ProcessingVModeKeys.ProgressClear, filesWithEncryption.Count);
                            // A fresh struct is used for the move phase, so its progress values
                            // restart from the first file.
                            progressValues = new ProgressValues();

                            //all files relevant transfer to targetpath
                            int counter2 = 0;
                            foreach (FileInfo item in filesWithEncryption)
                            {
                                counter2++;
                                progressValues.thisValue = counter2;
                                progressValues.thisText = "Verschiebe Datei: " + item.Name + " nach " + targetFolderPath;
                                // MoveTo is not wrapped in a try block. If a file of the same name
                                // already exists in the target, the exception stops the loop, and
                                // the files not yet moved stay local.
                                item.MoveTo(Path.Combine(targetFolderPath, item.Name));
                                OnProcessingKey(ProcessingVModeKeys.ProgressValue, progressValues);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// make files for local and network process
        /// </summary>
        /// <param name="filePath"></param>
        private static void CreateVModeInfoFile(string filePath, string dictationName)
        {
            // The marker is an empty "<dictationName>.syn" file in the dictation's own folder. An
            // existing marker is left untouched.
            string fileName = dictationName + ".syn";

            string filePathComplete = Path.Combine(filePath, fileName);

            if (!File.Exists(filePathComplete))
            {
                // The handle is closed immediately so the marker can be found and moved later in
                // the same transfer.
                File.Create(filePathComplete).Close();
            }
        }

        /// <summary>
        /// Verschlüsselt die Datei (filePath) mit dem diktatspezifischen Passwort, dem Kontakt-Passwort oder dem DictaBox-Passwort.
        /// 
        /// Zuerst wird nach einem diktatspezifischen Passwort gesucht.
        /// Ansonsten wird das Kontakt-Passwort bzw. das DictaBox-Passwort ermittelt.
        /// </summary>
        /// <param name="userName"> 
        /// UserName (Partial File Name) of the sender. 
        /// If empty then extract it from the file name.
        /// </param>
        /// <returns> The path of the encrypted file </returns>
        public static string SetEncryptFile(string filePath, string userName, string destinationFolder, bool isEPK = false, int fenbetecUserNo = -1)
        {
            // This default is returned even when filePath does not exist, in which case no
            // encryption is attempted. After a failed encryption the plain filePath is returned
            // instead.
            string encrFile = filePath + ".enc";
            // aesService only decrypts the passwords stored in the address book. The file itself
            // is encrypted by FileEncryption.EncryptStream.
            Encryption aesService = new Encryption("ENCRYPTION_KEY_PLACEHOLDER");
            string dictaBoxPw = "";
            bool allPasswordsEmpty = false;
            string dictaBoxOwner = "";
            // treeNumber stays 0 and is passed to every lookup. passwordSource records where the
            // password came from (1 dictation, 2 contact, 3 dicta-box) and is used only in the
            // failure log.
            int treeNumber = 0;
            int passwordSource = 0;

            // Wenn in destinationFolder bzw. einem übergeordneten Ordner die DictaBox eines Benutzers enthalten ist -> UserName dieses Benutzers ermitteln.
            // Dann wird dieser später nach dessen Passwort befragt (damit der Sender bzw. die eigentlich berechtigten Empfänger Zugriff haben,
            // auch wenn dieses Verzeichnis mehreren Benutzern gehört (z. B. unter "\_cloud")).
            if (destinationFolder.ToLower().IndexOf("\\!dicta-box ") > -1)
            {
                // The owner segment keeps its prefix. For example, "\\srv\in\!dicta-box
                // Owner1\sub" gives "!dicta-box Owner1", because the leading backslash is skipped
                // and the text is cut at the next backslash.
                dictaBoxOwner = destinationFolder.Substring(destinationFolder.ToLower().LastIndexOf("\\!dicta-box ") + 1);
                if (dictaBoxOwner.IndexOf("\\") > -1)
                {
                    dictaBoxOwner = dictaBoxOwner.Substring(0, dictaBoxOwner.IndexOf("\\"));
                }
            }

            if (File.Exists(filePath))
            {
                // For non-EPK calls the folder id is an empty string, not null. The fourth attempt
                // below passes null explicitly, which is a different lookup from this one.
                string effectiveFolderID = isEPK ? (ContactPasswordManager.FindFolderID(destinationFolder)) : ("");

                // Falls der destinationFolder nicht existiert, den übergeordneten Ordner verwenden.
                if (!Directory.Exists(destinationFolder))
                {
                    // Only one parent level is tried. If that parent is missing too,
                    // destinationFolder becomes empty, which is then what the dialog and the log
                    // messages show.
                    destinationFolder = Directory.GetParent(destinationFolder).FullName;
                }
                if (!Directory.Exists(destinationFolder))
                {
                    destinationFolder = "";
                }

                string sendedFileUserName = "";
                // An explicit userName wins. An empty userName means the sender is parsed from the
                // file name.
                if (userName == "")
                {
                    sendedFileUserName = GetUserNameSender(filePath);
                }
                else
                {
                    sendedFileUserName = userName;
                }

                // For a file inside an "!ra-box" folder with no userName given, the sender is the
                // folder name after its first space. For example, "C:\x\!ra-box User1\f.ds2" gives
                // "!ra-box User1" and then "User1".
                if (filePath.ToLower().IndexOf("\\!ra-box ") > -1 && userName == "")
                {
                    sendedFileUserName = filePath.Substring(0, filePath.LastIndexOf("\\"));
                    sendedFileUserName = sendedFileUserName.Substring(sendedFileUserName.LastIndexOf("\\") + 1);
                    sendedFileUserName = sendedFileUserName.Substring(sendedFileUserName.IndexOf(" ") + 1);
                    sendedFileUserName = sendedFileUserName.Trim();
                }

                string password = "";
                // The body runs once. It either ends with a password or, when none is found, sets
                // allPasswordsEmpty, so the condition ends the loop in both cases.
                while ((password == "") && !allPasswordsEmpty)
                {
                    try
                    {
                        // Erster Versuch: Individuelles Diktat-Passwort
                        try
                        {
                            // A null result counts as no password. An exception here is only
                            // logged, and the contact lookup continues.
                            password = SClipPasswordManager.GetPassword(filePath) ?? "";

                            if (password != "")
                            {
                                passwordSource = 1;
                                // Wer bei einem Diktat-Passwort etwas einträgt, will, dass dieses Diktat individuell mit diesem Passwort ver-/entschlüsselbar seien soll.
                                // Also stattdessen keine pauschalen Passwörter ausprobieren!
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            Helper.LogEncryption("Exception bei der Ermittlung eines diktatspezifischen Passworts fürs Verschlüsseln von \"" + filePath + "\" (weiter mit Ermittlung eines Kontakt-Passworts); userName=\"" + userName + "\" destinationFolder=\"" + destinationFolder + "\" isEPK=" + isEPK.ToString() + " fenbetecUserNo=" + fenbetecUserNo.ToString() + " treeNumber=" + treeNumber.ToString() + " effectiveFolderID=" + effectiveFolderID + ";" + Environment.NewLine + e?.ToString());
                        }

                        // The address book is loaded fresh on each call. Changes made through the
                        // dialog below are written back with SaveIndividualUserInfos.
                        ContactPasswordManager contactPasswordManager = new ContactPasswordManager();
                        var contactConfigs = contactPasswordManager.GetIndividualUserInfos();

                        // Zweiter Versuch: Passwort für sich (oder Empfänger) speziell in DictaBox eingetragen - Ordner ist "..\<DictaBoxBesitzer>"
                        if (dictaBoxOwner != "")
                        {
                            // Zwar gibt es hier explizit keine FolderID, aber wir wollen einen "Treffer" mit richtigem Partner.
                            int userIndex = ContactPasswordManager.FindUserIndex(contactConfigs, dictaBoxOwner, 0, null, treeNumber);

                            // The dicta-box password is only held back here. It is used only if no
                            // dictation or contact password is found.
                            if ((userIndex > -1) && (contactConfigs[userIndex].UserPassword != ""))
                            {
                                dictaBoxPw = aesService.Decrypt(contactConfigs[userIndex].UserPassword);
                            }
                        }

                        // Dritter Versuch: Passwort ermitteln, das in ".." eingetragen wurde, aber mit effectiveFolderID:
                        int contactIndex = ContactPasswordManager.FindUserIndex(contactConfigs, sendedFileUserName, -1, effectiveFolderID, treeNumber);

                        // With the folder id, user numbers are tried in this order: -1, then
                        // fenbetecUserNo unless it is -1, then 0. For example, fenbetecUserNo 5
                        // tries -1, 5, 0; -1 tries -1, 0; and 0 tries -1, 0.
                        if ((contactIndex == -1) && (fenbetecUserNo != -1))
                        {
                            contactIndex = ContactPasswordManager.FindUserIndex(contactConfigs, sendedFileUserName, fenbetecUserNo, effectiveFolderID, treeNumber);
                        }
                        // When fenbetecUserNo is already 0, this step would repeat the lookup made just
                        // above, so it is skipped.
                        if ((contactIndex == -1) && (fenbetecUserNo != 0))
                        {
                            contactIndex = ContactPasswordManager.FindUserIndex(contactConfigs, sendedFileUserName, 0, effectiveFolderID, treeNumber);
                        }

                        // Vierter Versuch: Passwort ermitteln, das in ".." eingetragen wurde, aber OHNE effectiveFolderID:
                        if (contactIndex == -1)
                        {
                            // The same sequence of user numbers is repeated with a null folder id.
                            // This matches entries stored without a folder binding.
                            contactIndex = ContactPasswordManager.FindUserIndex(contactConfigs, sendedFileUserName, -1, null, treeNumber);

                            if ((contactIndex == -1) && (fenbetecUserNo != -1))
                            {
                                contactIndex = ContactPasswordManager.FindUserIndex(contactConfigs, sendedFileUserName, fenbetecUserNo, null, treeNumber);
                            }
                            if ((contactIndex == -1) && (fenbetecUserNo != 0))
                            {
                                contactIndex = ContactPasswordManager.FindUserIndex(contactConfigs, sendedFileUserName, 0, null, treeNumber);
                            }

                            // Den Benutzer gibt es in ".." bereits; er ist allerdings anderer Ordnerbesitzer als die effektive ID im Adressbuch (Info-Dialog wird angeboten)
                            if (contactIndex != -1)
                            {
                                // A match found only without the folder id opens a modal dialog.
                                // The call blocks until the user makes a choice.
                                using (LegacyPasswordPrompt dlg = new LegacyPasswordPrompt(PasswordOperation.Encrypt))
                                {
                                    if (isEPK)
                                    {
                                        dlg.FolderPath = destinationFolder;
                                    }

                                    dlg.UserName = sendedFileUserName;

                                    dlg.ShowDialog();

                                    switch (dlg.Choice)
                                    {
                                        // Apply keeps contactIndex, so that entry's password is
                                        // used below. Discard and Ignore set the index to -1, so
                                        // no contact password is taken.
                                        case LegacyPasswordChoice.Apply:
                                            // Der gezeigte destinationFolder wurde als Kontakt-Ordner übernommen.
                                            contactConfigs[contactIndex].FolderID = effectiveFolderID;
                                            // "Folder" muss dann aber RM- bzw. EN-Folder sein, nicht FENBETEC-Folder.
                                            contactConfigs[contactIndex].FENBETECUserNo = -1;
                                            break;

                                        case LegacyPasswordChoice.Discard:
                                            contactConfigs.RemoveAt(contactIndex);
                                            // Index des Benutzers: Nicht vorhanden
                                            contactIndex = -1;
                                            break;

                                        case LegacyPasswordChoice.Ignore:
                                            // destinationFolder ist nicht der Kontakt-Ordner: Eintrag ohne Passwort für diesen Ordner anlegen
                                            contactConfigs.Add(
                                                new IndividuellUserInfos()
                                                {
                                                    UserID = sendedFileUserName,
                                                    FENBETECUserNo = -1,
                                                    UserInTree = treeNumber,
                                                    FolderID = effectiveFolderID,
                                                    UserPassword = null
                                                }
                                            );
                                            // Index des Benutzers: Nicht vorhanden
                                            contactIndex = -1;
                                            break;
                                    }

                                    // The address book is saved after every dialog, whatever was
                                    // chosen.
                                    contactPasswordManager.SaveIndividualUserInfos(contactConfigs);
                                }
                            }
                        }

                        // Adressbucheintrag besitzt Passwort
                        if ((contactIndex != -1) && (contactConfigs[contactIndex].UserPassword != null))
                        {
                            password = aesService.Decrypt(contactConfigs[contactIndex].UserPassword);
                            passwordSource = 2;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception during the contact lookups clears the password, so only
                        // the dicta-box password can still apply.
                        password = "";
                        Helper.LogEncryption("Exception bei der Ermittlung des Kontakt-Passworts von \"" + sendedFileUserName + "\" fürs Verschlüsseln von \"" + filePath + "\"; userName=\"" + userName + "\" destinationFolder=\"" + destinationFolder + "\" isEPK=" + isEPK.ToString() + " fenbetecUserNo=" + fenbetecUserNo.ToString() + " treeNumber=" + treeNumber.ToString() + " effectiveFolderID=" + effectiveFolderID + ";" + Environment.NewLine + e?.ToString());
                    }

                    // Fünfter Versuch: Für sich (oder Empfänger) speziell in DictaBox eingetragenes Passwort
                    if ((password == "") && (dictaBoxPw != ""))
                    {
                        // The dicta-box password is the last resort. It is cleared after use, and
                        // passwordSource 3 marks it for the log.
                        password = dictaBoxPw;
                        dictaBoxPw = "";
                        passwordSource = 3;
                    }

                    // Gab es keine Passwort-Treffer
                    if (password == "")
                    {
                        // Setting this flag ends the loop with an empty password, which leads to
                        // the "no password found" log below.
                        allPasswordsEmpty = true;
                    }
                }

                bool success = false;

                // A password made only of whitespace is treated as no password.
                if (password.Trim() != "")
                {
                    // The marker text is appended to the plain source before encryption. The
                    // source file is therefore changed even if the encryption below fails.
                    StreamWriter sw = File.AppendText(filePath);
                    sw.Write("encrypted by selvolio");
                    sw.Close();

                    try
                    {
                        // The input is opened with FileShare.Delete so it can be deleted
                        // afterwards. The output is created new or overwritten.
                        using (FileStream fileToEncryptIn = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
                        {
                            using (FileStream fileToEncryptOut = new FileStream(encrFile, FileMode.Create, FileAccess.Write, FileShare.Read))
                            {
                                FileEncryption.EncryptStream(fileToEncryptIn, password, fileToEncryptOut);
                            }
                        }

                        success = true;
                    }
                    catch (Exception e)
                    {
                        success = false;
                        Helper.LogEncryption("Folgender Fehler beim Verschlüsseln von \"" + filePath + "\""
                            + " mit " + (passwordSource == 3 ? "DictaBox-Passwort von \"" + dictaBoxOwner + "\"" : (passwordSource == 2 ? "Kontakt-Passwort von \"" + sendedFileUserName + "\"" : (passwordSource == 1 ? "diktatspezifischem Passwort" : "[interner Fehler bei der Verfolgung der Passwortherkunft]")))
                            + "; userName=\"" + userName + "\" destinationFolder=\"" + destinationFolder + "\" isEPK=" + isEPK.ToString() + " fenbetecUserNo=" + fenbetecUserNo.ToString() + " treeNumber=" + treeNumber.ToString() + " effectiveFolderID=" + effectiveFolderID);
                        Helper.LogEncryption(e?.ToString());
                    }
                }
                else
                {
                    Helper.LogEncryption("Kein Passwort von \"" + sendedFileUserName + "\" gefunden fürs Verschlüsseln von \"" + filePath + "\"; userName=\"" + userName + "\" destinationFolder=\"" + destinationFolder + "\" isEPK=" + isEPK.ToString() + " fenbetecUserNo=" + fenbetecUserNo.ToString() + " treeNumber=" + treeNumber.ToString() + " effectiveFolderID=" + effectiveFolderID);
                }

                // On success the plain file is deleted through LoggedFileDelete, and the ".enc"
                // path is returned. On failure the plain path is returned, so the caller can
                // compare it with its input.
                if (success)
                {
                    Console.WriteLine("File correctly encrypted.");
                    Console.WriteLine("Path: " + encrFile);
                    FileSystemHelper.LoggedFileDelete(filePath, "DTS.SendtoCloud.SetEncryptFile");
                }
                else
                {
                    Console.WriteLine("File uncorrectly encrypted.");
                    encrFile = filePath;
                }
            }

            return encrFile;
        }

        /// <summary>
        /// get username from filename (Partial User Name ->un_.. )
        /// </summary>
        /// <param name="filePath"> The complete file path. </param>
        /// <returns> The username of the sender. </returns>
        private static string GetUserNameSender(string filePath)
        {
            // Takes the file name from the path. Names that do not start with "sclip" only get the
            // replacements at the end. For example, "jo_do!!x.ds2" becomes "jo.do.x.ds2".
            string userName = "";
            userName = filePath;

            if (userName.IndexOf("\\") > -1)
            {
                userName = userName.Substring(userName.LastIndexOf("\\") + 1);
            }

            // Prüfung für Lieferung an SClip-Funktion
            if (userName.Substring(0, 5).ToLower() == "sclip")
            {
                // The first marker found, in the order "h_", "#@#", "_", decides where the name
                // starts. Without any of them, the first six characters are dropped.
                if (userName.IndexOf("h_") > -1)
                {
                    userName = userName.Substring(userName.IndexOf("h_") + 2);
                }
                else if (userName.IndexOf("#@#") > -1)
                {
                    userName = userName.Substring(userName.LastIndexOf("#@#") + 4);
                }
                else if (userName.IndexOf("_") > -1)
                {
                    userName = userName.Substring(userName.IndexOf("_") + 1);
                }
                else
                {
                    userName = userName.Substring(6);
                }

                // The recipient part follows "_to_", "_an_" or "~". Otherwise the text before "^"
                // is taken, and with none of these markers the name is empty. For example,
                // "sclip_abc_to_jo_do.ds2" becomes "abc_to_jo_do.ds2", then "jo_do.ds2", then
                // "jo.do.ds2".
                if (userName.IndexOf("_to_") > -1)
                {
                    userName = userName.Substring(userName.IndexOf("_to_") + 4);
                }
                else if (userName.IndexOf("_an_") > -1)
                {
                    userName = userName.Substring(userName.IndexOf("_an_") + 4);
                }
                else if (userName.IndexOf("~") > -1)
                {
                    userName = userName.Substring(userName.IndexOf("~") + 1);
                }
                else if (userName.IndexOf("^") > -1)
                {
                    userName = userName.Substring(0, userName.IndexOf("^") - 1);
                }
                else
                {
                    userName = "";
                }
            }            

            // "!!" is replaced before "_", and both become dots. The file extension is kept.
            userName = userName.Replace("!!", ".");
            userName = userName.Replace("_", ".");
            return userName;
        }

        /// <summary>
        /// Writes a three-line route file "&lt;NetBasePath&gt;\_routes\&lt;authorName&gt;.rt". It
        /// does so only when all three arguments are non-empty and the target folder exists. An
        /// existing route file is never overwritten.
        /// </summary>
        internal static void CreateDNWorkflowManagerRTFile(string sourcePath, string targetPath, string authorName)
        {
            if (sourcePath != "" && targetPath != "" && authorName != "")
            {
                if (Directory.Exists(targetPath))
                {
                    string netBasePath = ValreRiaIni.NetBasePath;

                    //path / folder _routes
                    netBasePath = Path.Combine(netBasePath, "_routes");
                    if (!Directory.Exists(netBasePath))
                    {
                        Directory.CreateDirectory(netBasePath);
                    }

                    //filename
                    string rtRouteFile = Path.Combine(netBasePath, authorName + ".rt");
                    if (!File.Exists(rtRouteFile))
                    {
                        //write _all lines in file
                        List<string> lines = new List<string>();
                        // The first two lines are the "erl" subfolders of the source and target.
                        // The third line quotes the author; for example, author "Doe" gives 3$ ist
                        // "Doe".
                        lines.Add(Path.Combine(sourcePath, "erl"));
                        lines.Add(Path.Combine(targetPath, "erl"));
                        lines.Add("3$ ist " + "\"" + authorName + "\"");
                        File.WriteAllLines(rtRouteFile, lines.ToArray(), Encoding.Default);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the author's route file if it exists. A locked file is left in place without any
        /// error being reported.
        /// </summary>
        internal static void DeleteDNWorkflowManagerRTFile(string authorName)
        {
            if(authorName != "")
            {
                string netBasePath = ValreRiaIni.NetBasePath;

                //path / folder _routes
                netBasePath = Path.Combine(netBasePath, "_routes");

                //filename
                string rtRouteFile = Path.Combine(netBasePath, authorName + ".rt");
                if (File.Exists(rtRouteFile))
                {
                    if (!GridViewHelper.IsFileLocked(rtRouteFile))
                    {
                            File.Delete(rtRouteFile);
                    }
                }
            }
        }

        /// <summary>
        /// The manager executable is started only when three things hold: it exists under the dpb
        /// folder, the "_routes" folder contains at least one ".rt" file, and no process of that
        /// name is running.
        /// </summary>
        internal static void StartTorsaLioManager()
        {
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"dpb\TorsaLio Manager.exe")))
            { 
                //any routes defined?
                string routePath = Path.Combine(ValreRiaIni.NetBasePath, "_routes");
                bool existAnyRoutes = false;
                if(Directory.Exists(routePath))
                {
                    var getRoutes = Directory.GetFiles(routePath, "*.rt");
                    existAnyRoutes = getRoutes.ToList().Count > 0;
                }

                //only if any routes defined we start the TorsaLio Manager
                if (existAnyRoutes)
                {
                    Process[] processes = Process.GetProcessesByName("TorsaLio Manager");
                    if (processes.Length == 0)
                    {
                        ProcessStartInfo info = new ProcessStartInfo();
                        info.CreateNoWindow = false;
                        info.UseShellExecute = false;
                        info.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"dpb\TorsaLio Manager.exe");
                        info.WindowStyle = ProcessWindowStyle.Hidden;
                        Process.Start(info);
                    }
                }
            }
        }

        internal delegate void ProcessingVModeDel(ProcessingVModeKeys processKey, object keyValue);
        internal static event ProcessingVModeDel ProcessingKey;

        /// <summary>
        /// The event is raised on the calling thread. From StartSyncProcess that is the worker
        /// thread, so a UI listener has to switch threads itself.
        /// </summary>
        internal static void OnProcessingKey(ProcessingVModeKeys processKey, object keyValue)
        {
            if (ProcessingKey != null)
            {
                ProcessingKey(processKey, keyValue);
            }
        }

        /// <summary>
        /// Prosess vkeys
        /// </summary>
        internal enum ProcessingVModeKeys
        {
            /// <summary>
            /// progress value
            /// </summary>
            ProgressValue,
            /// <summary>
            /// The payload depends on the key. ProgressClear carries an int total, ProgressValue
            /// carries a ProgressValues, VModeSyncExeRunning carries the int process id, and
            /// VModeSyncStopRunnung carries the string "nosync".
            /// </summary>
            ProgressClear,
            VModeSyncExeRunning,
            VModeSyncStopRunnung
        }

        /// <summary>
        /// Process key for WFM refresh views
        /// </summary>
        public enum ProcessingWFVModeKeys
        {
            /// <summary>
            /// A separate set of keys for workflow view refreshes. OnProcessingKey takes only
            /// ProcessingVModeKeys, so these keys cannot be sent through it.
            /// </summary>
            RefreshAllViews,
        }

        /// <summary>
        /// thisValue is the 1-based position within the current phase, thisCount is that phase's
        /// total, and thisText is the status line shown to the user.
        /// </summary>
        internal struct ProgressValues
        {
            public int thisValue;
            public int thisCount;
            public string thisText;
        }

        internal static string localVModePath = "", netVModePath = "";
    }
}
