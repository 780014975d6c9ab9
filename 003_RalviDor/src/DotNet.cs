/*
 * Exposes a COM-callable object whose methods mostly forward to static helpers (DotNetStatic,
 * FileSystemHelper, GridViewHelper, ImportHelper, OptionsHelper, SoundCore and others) and turn
 * their results into plain strings, string arrays, bools and integer codes. The instance holds
 * little state of its own. It keeps the progress window between ProgressBarWindow commands. It
 * keeps the player and recorder device indices, which the public setters only store until
 * SoundOpenFile applies them. It keeps SoundBackupFilePath, which SoundRecord opens when no file
 * is loaded. Mail transfer works through XML files with timestamped names in subfolders of
 * ValreRiaIni.LocalBasePath, written or read around a GridViewHelper.StartMailRedemption call.
 * Most sound methods return 0 on success and, on failure, unload the current file and return 255.
 */
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Serialization;

namespace RalviDor
{
    /// <summary>
    /// The class is exposed to COM under this fixed GUID, with no generated class interface, so COM
    /// clients reach its members through IDotNet; changing the GUID changes the identity that
    /// registered clients bind to.
    /// </summary>
    [
        ComVisible(visibility: true),
        ClassInterface(classInterfaceType: ClassInterfaceType.None),
        Guid(guid: "9E44BA80-9B10-4AD3-86C3-6565A3109E4D")
    ]
    public class DotNet : IDotNet
    {
        /// <summary>
        /// Holds the chat window only while ShowModalGetFilename runs in SetMessageGetFilename; it
        /// is null before and after that call.
        /// </summary>
        private ChatMessageWindow thisChatWindow;

        /// <summary>
        /// Passed as the timeout to each of the four FileSystemHelper existence checks further
        /// down.
        /// </summary>
        private const int IOTimeOut = 2000; // ms, 2 s

        /// <summary>
        /// Win32 call whose argument 0 requests a DPI-unaware process; its only caller is
        /// TurnOffDpiAwareness, which ignores the returned HRESULT.
        /// </summary>
        [DllImport("Shcore.dll")]
        private static extern IntPtr SetProcessDpiAwareness(int value);

        private string _debugName = "";

        /// <summary>
        /// Source tag passed as the first argument to the DebugFile.SetDebugText calls in this
        /// class; the getter returns the fixed text "DotNet".
        /// </summary>
        string debugName
        {
            get { return "DotNet"; }
            set { _debugName = value; }
        }

        public void SetupDPI(float dpi)
        {
            DotNetStatic.SetupDPI(dpi);
        }

        public bool ArePathsIdentical(string path1, string path2)
        {
            return DotNetStatic.ArePathsIdentical(path1, path2);
        }

        /// <summary>
        /// These three read-only properties pass DotNetStatic's values through unchanged so COM
        /// callers can read them.
        /// </summary>
        public bool IsLocalNetPathIdentical
        {
            get { return DotNetStatic.IsLocalNetPathIdentical; }
        }

        public bool IsLocalNormalNetPathIdentical
        {
            get { return DotNetStatic.IsLocalNormalNetPathIdentical; }
        }

        public bool IsNetNormalNetPathIdentical
        {
            get { return DotNetStatic.IsNetNormalNetPathIdentical; }
        }

        /// <summary>
        /// Returns matching processes as concatenated "id#*#session#+#" pairs, for example
        /// "1200#*#1#+#3400#*#1#+#" for two hits in session 1. A match must have the given name (or
        /// the caller's own name when procName is empty) and run in the caller's session. The
        /// result is "" when nothing matches or when the name is vb6.
        /// </summary>
        public string GetUserNameOfExe(string procName, string domainName, int currentProcessId)
        {
            DebugFile.SetDebugText(debugName, 8, "GetUserNameOfExe", "Initialize", true);
            string foundProcesses = "";
            // GetProcessesByName expects a name without extension, so "Tool.EXE" becomes "Tool";
            // the check is case-insensitive, and only the last dot is cut.
            if (procName != "" && procName.ToLower().EndsWith(".exe"))
            {
                procName = procName.Substring(0, procName.LastIndexOf("."));
            }
            DebugFile.SetDebugText(debugName, 8, "GetUserNameOfExe", "ProcName : " + procName, true);
            // get current process
            Process current = Process.GetCurrentProcess();
            // With an empty procName the search looks for instances of the calling process itself,
            // so the result includes the caller's own id.
            string processName = (procName != "" ? procName : current.ProcessName);
            DebugFile.SetDebugText(debugName, 8, "GetUserNameOfExe", "ProcessName : " + processName, true);
            // A process name of vb6 in any casing skips the search entirely and leaves the result
            // empty.
            if (processName.ToLower() != "vb6")
            {
                foreach (System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcessesByName(processName, System.Environment.MachineName))
                {
                    DebugFile.SetDebugText(this.debugName, 8, "GetUserNameOfExe", "Process : " + proc.ProcessName + " --- ID: " + proc.Id.ToString()
                              + " ---- Session: " + proc.SessionId.ToString() + " ---- Machine: " + proc.MachineName, true);
                    // The session filter drops instances of the same program that belong to other
                    // logged-on sessions; names are compared lower-cased.
                    if (proc.ProcessName.ToLower() == processName.ToLower() && proc.SessionId == current.SessionId)
                    {
                        //It has values
                        foundProcesses += proc.Id.ToString() + "#*#" + proc.SessionId.ToString() + "#+#";
                        DebugFile.SetDebugText(debugName, 8, "GetUserNameOfExe", "Prozess gefunden ", true);
                    }
                    
                }
            }
            else
            {
                DebugFile.SetDebugText(debugName, 8, "GetUserNameOfExe", "Found VB6 Process. Ignore Process", true);
            }
            DebugFile.SetDebugText(this.debugName, 8, "GetUserNameOfExe", "foundProceses: " + foundProcesses, true);
            return foundProcesses;
        }

        /// <summary>
        /// Calls GridViewHelper.GetAllLists, then returns the field list named by listName as an
        /// array. The key "ShortUserName" reads ShortUserNameList, unlike the other keys, which
        /// match their list names. An unknown key or a null list yields a one-element array holding
        /// null, so the COM caller never receives a null array.
        /// </summary>
        public string[] ReadFromDataFile(string listName)
        {
            string[] returnValue = null;
            GridViewHelper.GetAllLists();
            switch (listName)
            {
                case "AuthorList":
                    if (GridViewHelper.thisFieldLists.AuthorList.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.AuthorList.ListofField.ToArray<string>();
                    }
                    break;
                case "BGSRIDList":
                    if (GridViewHelper.thisFieldLists.BGSRIDList.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.BGSRIDList.ListofField.ToArray<string>();
                    }
                    break;
                case "Column1List":
                    if (GridViewHelper.thisFieldLists.Column1List.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.Column1List.ListofField.ToArray<string>();
                    }
                    break;
                case "Column2List":
                    if (GridViewHelper.thisFieldLists.Column2List.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.Column2List.ListofField.ToArray<string>();
                    }
                    break;
                case "FileList":
                    if (GridViewHelper.thisFieldLists.FileList.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.FileList.ListofField.ToArray<string>();
                    }
                    break;
                case "GroupNumberList":
                    if (GridViewHelper.thisFieldLists.GroupNumberList.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.GroupNumberList.ListofField.ToArray<string>();
                    }
                    break;
                case "SendenAnEMailList":
                    if (GridViewHelper.thisFieldLists.SendenAnEMailList.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.SendenAnEMailList.ListofField.ToArray<string>();
                    }
                    break;
                case "ShortUserName":
                    if (GridViewHelper.thisFieldLists.ShortUserNameList.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.ShortUserNameList.ListofField.ToArray<string>();
                    }
                    break;
                case "TypistList":
                    if (GridViewHelper.thisFieldLists.TypistList.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.TypistList.ListofField.ToArray<string>();
                    }
                    break;
                case "UserNotesList":
                    if (GridViewHelper.thisFieldLists.UserNotesList.ListofField != null)
                    {
                        returnValue = GridViewHelper.thisFieldLists.UserNotesList.ListofField.ToArray<string>();
                    }
                    break;
            }
            // new string[1] holds a single null entry, which is the value returned for unknown
            // keys and missing lists.
            if (returnValue == null)
            {
                returnValue = new string[1];
            }
            return returnValue;
        }

        #region ProgressBar
        /// <summary>
        /// Created with the instance, replaced on "initialize" and set to null on "close"; every
        /// other command checks it for null first.
        /// </summary>
        private ImportProgress fileProgress = new ImportProgress();

        /// <summary>
        /// Dispatches progress-window commands by a case-sensitive key ("addMainTitle" is mixed
        /// case). titleString carries a title or text for most keys but acts as a flag for
        /// "setcancelbutton". It returns false for every key except "getiscanceled". Unknown keys
        /// do nothing. After "close", every key except "initialize" is ignored until the next
        /// "initialize".
        /// </summary>
        public bool ProgressBarWindow(string keyString, string titleString, double progValue, double progMaxValue)
        {
            bool returnValue = false;
            switch (keyString)
            {
                case ("initialize"):
                    // A new ImportProgress replaces the field, so counters and titles from an
                    // earlier run do not carry over.
                    this.fileProgress = new ImportProgress();
                    this.fileProgress.InitializeProgress(titleString, progMaxValue);
                    break;
                case ("setcancelbutton"):
                    // Only the exact text "1" enables the cancel button; any other value,
                    // including "", disables it.
                    if (this.fileProgress != null) this.fileProgress.WithCancelButton = (titleString == "1");
                    break;
                case ("addMainTitle"):
                    if (this.fileProgress != null) this.fileProgress.SetMainTitle(titleString);
                    break;
                case ("addprogress"):
                    if (this.fileProgress != null) this.fileProgress.AddToProgress(titleString, progValue, progMaxValue);
                    break;
                case ("addfilecount"):
                    if (this.fileProgress != null) this.fileProgress.AddFileCount(titleString, progValue, progMaxValue);
                    break;
                case ("show"):
                    if (this.fileProgress != null) this.fileProgress.Show();
                    break;
                case ("close"):
                    if (this.fileProgress != null)
                    {
                        this.fileProgress.Close();
                    }
                    // Clearing the field is what makes later commands silent no-ops instead of
                    // touching a closed window.
                    this.fileProgress = null;
                    break;
                case ("setforeground"):
                    if (this.fileProgress != null) this.fileProgress.SetToForground();
                    break;
                case ("getiscanceled"):
                    // The only command that can return true; with no window the result stays
                    // false, which reads as not canceled.
                    if (this.fileProgress != null) returnValue = this.fileProgress.GetIfCanceled();
                    break;

            }
            return returnValue;
        }
        #endregion

        #region Channel
        /// <summary>
        /// An empty userName shows an error dialog and returns "". Otherwise a modal chat window
        /// runs and its returned name is passed back, with a null pathOfFile replaced by "" first.
        /// </summary>
        public string SetMessageGetFilename(string userName, string pathOfFile = null)
        {
            string fileNameWithoutExt = "";
            if (userName != "")
            {
                string path = (pathOfFile == null ? "" : pathOfFile);
                this.thisChatWindow = new ChatMessageWindow();
                fileNameWithoutExt = this.thisChatWindow.ShowModalGetFilename(userName, path);
                this.thisChatWindow = null;
            }
            else
            {
                
                MessageDialog thiMessageDialog = new MessageDialog();
                thiMessageDialog.ShowMessage(Localization.ucChatControl.ErrorMessageKeinBenutzer, Localization.ucChatControl.HeaderMessageKeinBenutzer, true, 1, null, 3);
            }
            return fileNameWithoutExt;
        }

        /// <summary>
        /// Creates the _dwnredemp folder if needed and asks GridViewHelper.StartMailRedemption to
        /// download into pathToDownload and write its result XML to a timestamped path. It then
        /// deserializes that XML. The ref arrays are filled and true is returned only when the XML
        /// exists at that moment and lists at least one attachment; otherwise both refs are left as
        /// they were.
        /// </summary>
        public bool DownloadEMailRedemption(ref string[] fileField, ref string emailList, string pathToDownload)
        {
            bool returnValue = false;
            string xmlPath = Path.Combine(ValreRiaIni.LocalBasePath, "_dwnredemp");
            if (!Directory.Exists(xmlPath))
            {
                Directory.CreateDirectory(xmlPath);
            }
            // The file name is day, month, two-digit year, 12-hour hour, minutes and seconds
            // followed by .xml.
            xmlPath = Path.Combine(xmlPath, DateTime.Now.ToString("ddMMyyhhmmss") + ".xml");
            GridViewHelper.StartMailRedemption("-download", pathToDownload, xmlPath);

            // The check runs as soon as StartMailRedemption returns; if the XML is not there yet,
            // the method returns false.
            if (File.Exists(xmlPath))
            {
                AttachmentFileList eMailValues;
                var xml = new XmlSerializer(typeof(AttachmentFileList));
                StreamReader file = new System.IO.StreamReader(xmlPath);
                eMailValues = (AttachmentFileList)xml.Deserialize(file);
                file.Close();
                if (eMailValues.AttachmentFiles.Count > 0)
                {
                    fileField = eMailValues.AttachmentFiles.ToArray();
                    emailList = eMailValues.EMailAdressList;
                    returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Builds an EMailRedemption from the subject, note, recipient and attachment entries and
        /// serializes it to a timestamped XML file in _sndredemp. It then passes that path to
        /// StartMailRedemption with "-send". attachmentFiles is read only; the ref array is not
        /// changed.
        /// </summary>
        public void SendMailRedemption(string subjectText, string noteText, string recipientAdress, ref string[] attachmentFiles)
        {
            EMailRedemption eMailValues = new EMailRedemption();
            eMailValues.AttachmentFiles = new List<EMailItemAttachments>();
            eMailValues.SubjectText = subjectText;
            eMailValues.NoteText = noteText;
            eMailValues.RecipientAdress = recipientAdress;
            if (attachmentFiles.ToList<string>().Count > 0)
            {
                foreach (string fileString in attachmentFiles)
                {
                    if (fileString != null)
                    {
                        // Entries without a NUL separator are skipped. For
                        // "rec1.wav\0Letter.wav\x01rest", FileName becomes "rec1.wav" and
                        // AttachmentName becomes "Letter.wav"; parts after a second NUL are
                        // ignored.
                        if (fileString.IndexOf('\x00') > -1)
                        {
                            string[] splitFile = fileString.Split('\x00');
                            string testFilename = splitFile[0];
                            string testAttachment = splitFile[1];
                            if (testFilename.IndexOf('\x01') > -1)
                            {
                                testFilename = testFilename.Substring(0, testFilename.IndexOf('\x01'));
                            }
                            if (testAttachment.IndexOf('\x01') > -1)
                            {
                                testAttachment = testAttachment.Substring(0, testAttachment.IndexOf('\x01'));
                            }

                            eMailValues.AttachmentFiles.Add(new EMailItemAttachments()
                            {
                                FileName = testFilename,
                                AttachmentName = testAttachment
                            });
                        }
                    }
                }
            }
            string xmlPath = Path.Combine(ValreRiaIni.LocalBasePath, "_sndredemp");
            if (!Directory.Exists(xmlPath))
            {
                Directory.CreateDirectory(xmlPath);
            }
            xmlPath = Path.Combine(xmlPath, DateTime.Now.ToString("ddMMyyhhmmss") + ".xml");
            var xml = new XmlSerializer(typeof(EMailRedemption));
            // FileMode.Create overwrites any existing file with the same timestamped name.
            var fileOut = new FileStream(xmlPath, FileMode.Create);
            xml.Serialize(fileOut, eMailValues);
            fileOut.Close();

            // For sending, the XML path goes in the second argument; for downloading it goes in
            // the third.
            GridViewHelper.StartMailRedemption("-send", xmlPath, "");
        }
        
        /// <summary>
        /// Looks in the _dnsclip folder under LocalBasePath for a file that matches the wildcard
        /// pattern and has a .jpg, .png or .bmp extension in any casing. It returns the full path
        /// of the first match, or "" when none exists.
        /// </summary>
        public string GetOwnUser()
        {
            string returnvalue = "";
            string imagePath = Path.Combine(ValreRiaIni.LocalBasePath, "_dnsclip");
            var files = Directory.EnumerateFiles(imagePath, "*@@*@@98$ownuser@@*.*")
                      .Where(s => s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".bmp"));

            if (files.ToList<string>().Count > 0)
            {
                // EnumerateFiles does not promise an order, so with several matches the returned
                // one is whichever the file system yields first.
                returnvalue = files.First<string>();
            }

            return returnvalue;
        }
        #endregion

        /// <summary>
        /// Returns true when the native call does not throw, even if Windows rejects the request
        /// through its HRESULT; false covers exceptions such as a missing DLL or entry point.
        /// </summary>
        public bool TurnOffDpiAwareness()
        {
            try
            {
                IntPtr result = SetProcessDpiAwareness(0);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the WPF render mode for the whole process, SoftwareOnly when software is true and
        /// Default otherwise; false means the assignment threw.
        /// </summary>
        public bool SetWpfProcessRenderMode(bool software)
        {
            try
            {
                var mode = software ? RenderMode.SoftwareOnly : RenderMode.Default;
                RenderOptions.ProcessRenderMode = mode;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds up the working-area widths of all screens, which leave out areas such as the
        /// taskbar, while the log records the full bounds widths. Example: two 1920-pixel screens
        /// with a 60-pixel vertical taskbar on one give 1860 + 1920 = 3780. The sum ignores layout,
        /// so vertically stacked screens are added as well.
        /// </summary>
        public int GetAllScreenWidth()
        {
            var screens = System.Windows.Forms.Screen.AllScreens;
            var netWidth = screens.Aggregate(0, (width, screen) => width + screen.WorkingArea.Width);
            var grossWidths = screens.Select(s => s.Bounds.Width);
            DebugFile.SetDebugText(this.debugName, 16, "GetAllScreenWidth",
                string.Format("{0} screen{1}; widths: {2}; net result: {3}",
                    screens.Length, screens.Length==1?"":"s", string.Join(", ", grossWidths), netWidth), false);
            return netWidth;
        }

        #region Channel

        /// <summary>
        /// Forwards to TreeViewHelper.SetSendType and returns its result unchanged.
        /// </summary>
        public bool SetChannelMessage(bool lastChecked, string userName, string pathName, bool isAutoSend)
        {
            return TreeViewHelper.SetSendType(lastChecked, userName, pathName, isAutoSend);
        }

        public void SetFinishedDictationDocument(string fileName)
        {
            Helper.SetFinishedDictationDocument(fileName);
        }

        #endregion

        /// <summary>
        /// Both logging methods forward to FileSystemHelper and return the string it produces.
        /// </summary>
        public string LogDeletion(string deletedPath, string removalRoutine, string caller, string logText = null)
        {
            return FileSystemHelper.LogDeletion(deletedPath, removalRoutine, caller, logText);
        }
        public string LogMove(string movedPath, string removalRoutine, string caller, string moveDestination, string logText = null)
        {
            return FileSystemHelper.LogMove(movedPath, removalRoutine, caller, moveDestination, logText);
        }

        /// <summary>
        /// The four existence checks below forward to FileSystemHelper's Fast* methods, each
        /// bounded by IOTimeOut.
        /// </summary>
        public bool SpecificFileExists(string fileName)
        {
            return FileSystemHelper.FastSpecificFileExist(fileName, IOTimeOut);
        }
        public bool FileExists(string fileName)
        {
            return FileSystemHelper.FastFileExists(fileName, IOTimeOut);
        }
        public bool DirectoryExists(string directoryPath)
        {
            return FileSystemHelper.FastFolderExists(directoryPath, IOTimeOut);
        }
        public bool DriveExists(string driveLetter)
        {
            return FileSystemHelper.FastDriveReady(driveLetter, IOTimeOut);
        }

        /// <summary>
        /// The retention period comes from ValreRiaIni.DelSendedDicInMonths.
        /// </summary>
        public void DeleteSendedFilesInMonths()
        {
            OptionsHelper.DeleteSendedFilesAfterMonths(ValreRiaIni.DelSendedDicInMonths);
        }
        #region VMode

        public string SetVModePath(string sourceFile, string targetPath)
        {
            return VModeHelper.SetVModePath(sourceFile, targetPath);
        }

        /// <summary>
        /// Acts only when the StereoConferenceMode setting is non-empty and the record device is
        /// not stereo; in that case OptionsHelper reverts the mode. An empty setting does nothing.
        /// </summary>
        public void CheckRevertStereoConferenceMode()
        {
            if (ValreRiaIni.StereoConferenceMode.Length > 0)
            {
                if (!DNFrameworkDevice.RecordDeviceIsStereo())
                {
                    OptionsHelper.RevertStereoConferenceMode();
                }
            }
        }
        /// <summary>
        /// Returns 1 when the image is under 110000 bytes and any metadata value, read as ASCII
        /// with NULs and spaces removed, contains the lowercase text "silhouette". It returns 0 for
        /// larger files or no match, and -1 when any step throws, such as a missing or unreadable
        /// file.
        /// </summary>
        public int IsImageSilhouette(string fileName)
        {
            int returnValue = 0;

            DebugFile.SetDebugText(debugName, 16, "IsImageSilhouette", "Filename: " + fileName, true);
            try
            {
                FileInfo thisFrileInfo = new FileInfo(fileName);
                // Files of 110000 bytes or more are not opened and give 0.
                if (thisFrileInfo.Length < 110000)
                {
                    DebugFile.SetDebugText(debugName, 16, "IsImageSilhouette", "Step 1", true);
                    // Image.FromFile keeps the file locked until the bitmap is disposed, so the
                    // using block releases it before returning.
                    using (Bitmap imageData1 = (Bitmap)Image.FromFile(fileName))
                    {
                        DebugFile.SetDebugText(debugName, 16, "IsImageSilhouette", "Step 2", true);
                        PropertyItem[] propertyItemsColl = imageData1.PropertyItems;
                        DebugFile.SetDebugText(debugName, 16, "IsImageSilhouette", "Step 3", true);
                        ASCIIEncoding enc = new ASCIIEncoding();
                        string testString = "";
                        DebugFile.SetDebugText(debugName, 16, "IsImageSilhouette", "Step 4", true);
                        foreach (PropertyItem pItem in propertyItemsColl)
                        {
                            testString = enc.GetString(pItem.Value);
                            // UTF-16 text in a property decodes as letters separated by NULs;
                            // turning them into spaces and then dropping all spaces joins
                            // "s\0i\0l..." into "silhouette", and it also joins words that were
                            // split by real spaces.
                            testString = testString.Replace('\x00', ' ');
                            testString = testString.Replace(" ", "");
                            if (testString.IndexOf("silhouette") > -1)
                            {
                                returnValue = 1;
                                break;
                            }
                        }
                        imageData1.Dispose();
                        DebugFile.SetDebugText(debugName, 16, "IsImageSilhouette", "Step 5", true);
                    }
                }
            }
            catch
            {
                // -1 separates a read failure from a plain "not a silhouette" result of 0.
                returnValue = -1;
            }
            DebugFile.SetDebugText(debugName, 16, "IsImageSilhouette", "Step 6", true);
            return returnValue;
        }

        /// <summary>
        /// Empties the _cloud folder under LocalBasePath. Subfolders are deleted recursively and
        /// files go through FileSystemHelper.LoggedDelete, and a failure on one item does not stop
        /// the others. The folder itself is kept.
        /// </summary>
        public void CleanUpCloudFolder()
        {
            string directoryName = Path.Combine(ValreRiaIni.LocalBasePath, "_cloud");
            // The first test needs at least one backslash; the next line's @"\\" is a
            // two-backslash UNC prefix, while this "\\" is a single backslash.
            if (directoryName.Trim() != "" && directoryName.IndexOf("\\") > -1)
            {
                if (directoryName.IndexOf(":") > -1 || directoryName.IndexOf(@"\\") > -1) // Direkt unter Laufwerksbuchstabe oder UNC Pfad
                {
                    if (System.IO.Directory.Exists(directoryName))
                    {
                        foreach (System.IO.DirectoryInfo d in new DirectoryInfo(directoryName).GetDirectories())
                        {
                            try
                            {
                                // Subfolders are removed directly without an entry in the deletion
                                // log; only files below go through LoggedDelete.
                                d.Delete(true);
                            }
                            catch { }
                        }
                        foreach (System.IO.FileInfo f in new DirectoryInfo(directoryName).GetFiles())
                        {
                            try
                            {
                                FileSystemHelper.LoggedDelete(f, "DTSL.DotNet.CleanUpCloudFolder", "");
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        #endregion

        public void ShowKnowHowWindows(int ownerHwnd)
        {
            var kHWindows = new List<Window>(2);

            if (kHWindows.Count == 0)
                return;

            System.Windows.Window parentWindow = null;
            foreach (var window in kHWindows)
            {
                if (ownerHwnd > 0)
                {
                    new WindowInteropHelper(window).Owner = new System.IntPtr(ownerHwnd);
                }

                if (parentWindow != null)
                {
                    parentWindow.Closed += (a, b) => window.Show();
                }

                parentWindow = window;
            }

            kHWindows[0].Show();
        }

        public void ShowChoosenKnowHowWindows(int ownerHwnd, string keyValue)
        {
            var kHWindows = new List<Window>(2);
            
            if (kHWindows.Count == 0)
                return;

            System.Windows.Window parentWindow = null;
            foreach (var window in kHWindows)
            {
                if (ownerHwnd > 0)
                {
                    new WindowInteropHelper(window).Owner = new System.IntPtr(ownerHwnd);
                }

                if (parentWindow != null)
                {
                    parentWindow.Closed += (a, b) => window.Show();
                }

                parentWindow = window;
            }

            kHWindows[0].Show();
        }

        /// <summary>
        /// Any ref array the caller supplies is passed on as it is; the method never writes back to
        /// it.
        /// </summary>
        public void CreateAndAssignDragonSpeaker(string speakerName, string contactName, ref string[] prioritizedLanguageCodes)
        {
            if (string.IsNullOrEmpty(speakerName) || string.IsNullOrEmpty(contactName))
            {
                // ignore silently; this method is used on main thread, so throwing exceptions would downright cause the VB6 app to crash
                return;
            }

            // A null or empty language list is replaced by this default order, whose last entry is
            // null and reaches the helper unchanged.
            Dragon.CreateAndAssignDragonSpeaker(speakerName, contactName,
                (prioritizedLanguageCodes == null || prioritizedLanguageCodes.Length==0) ? new[] { "de", "de-DE", "de-*", "en", "en-GB", "en-US", "en-*", null } : prioritizedLanguageCodes);
        }

        /// <summary>
        /// Launches the QR code connection only when a user name is given, e-mail channel or
        /// DesyWLAN is enabled, and ContactWindow is off. The e-mail address is passed only when
        /// the e-mail channel is enabled; otherwise "" is passed, along with the product code.
        /// </summary>
        public void SetValreRiaAppConnection(string ownUserName)
        {
            bool initializeQRCode = false;
            if (ownUserName != "")
            {
                if (ValreRiaIni.ChannelEMailActivated || ValreRiaIni.DesyWLAN) initializeQRCode = true;
                

            }
            if (initializeQRCode && !ValreRiaIni.ContactWindow)
            {
                Helper.LaunchValreRiaQRCodeConnection(ownUserName, (ValreRiaIni.ChannelEMailActivated ? ValreRiaIni.DeSyncYourEMailAdress : ""), OptionsHelper.GetProductCode());
            }
        }


        /// <summary>
        /// Shows the contact window modally, owned by the caller's window handle when one is given
        /// so it stays above that window. It returns true only for a DialogResult of true;
        /// canceling or closing the window gives false.
        /// </summary>
        public bool ShowContactInfo(string mailAppPath, int ownerHwnd)
        {
            var window = new ContactInfoWindow(mailAppPath);
            if (ownerHwnd != 0) new WindowInteropHelper(window).Owner = new System.IntPtr(ownerHwnd);
            return window.ShowDialog() == true;
        }

        /// <summary>
        /// Maps the device code to an import type: "1" to "4" mean DSS, the listed codes map as
        /// shown, and any other value, such as "5" or "7", stays MultiConvertSystem. importValues
        /// must hold at least four entries, read in the order author, schedule, Rubrik, Vorgang; a
        /// shorter array throws IndexOutOfRangeException.
        /// </summary>
        public void AddDictationInfos(string deviceStringType, ref string[] toConvertFiles, ref string[] convertedFiles, ref string[] importValues)
        {
            ImportDeviceType importValue = ImportDeviceType.MultiConvertSystem;
            switch (deviceStringType)
            {
                case "1":
                    importValue = ImportDeviceType.DSS;
                    break;
                case "2":
                    importValue = ImportDeviceType.DSS;
                    break;
                case "3":
                    importValue = ImportDeviceType.DSS;
                    break;
                case "4":
                    importValue = ImportDeviceType.DSS;
                    break;
                case "6":
                    importValue = ImportDeviceType.ValreRiaCDVR2WAV;
                    break;
                case "8":
                    importValue = ImportDeviceType.Findentity;
                    break;
                case "9":
                    importValue = ImportDeviceType.iPhone;
                    break;
                case "10":
                    importValue = ImportDeviceType.RAEDiktat;
                    break;
                case "950":
                    importValue = ImportDeviceType.Smartphones;
                    break;
            }
            var tempValues = new ImportValues();
            tempValues.Author = importValues[0];
            tempValues.Schedule = importValues[1];
            tempValues.Rubrik = importValues[2];
            tempValues.Vorgang = importValues[3];
            ImportHelper.AddDictationInfos(importValue, ref toConvertFiles, ref convertedFiles, tempValues);
        }

        public bool ConvertSoundFile(string inFilename, string outFilename)
        {
            return ImportHelper.ConvertSoundFile(inFilename, outFilename);
        }

        /// <summary>
        /// Leaves fileArray untouched when it is empty; otherwise it replaces the array with the
        /// list that ImportHelper.DecryptCipFiles returns.
        /// </summary>
        public void DecryptCIPFiles(ref string[] fileArray)
        {
            List<string> inFiles = new List<string>();
            inFiles.AddRange(fileArray);
            if (fileArray.ToList<string>().Count > 0)
            {
                inFiles = ImportHelper.DecryptCipFiles(inFiles);
                fileArray = inFiles.ToArray();
            }
        }


        #region Codecs
        public string SoundFilePath { get { return SoundCore.LoadedFilePath; } }

        /// <summary>
        /// Translates SoundCore's state into integer codes for COM callers, using 0 for no file and
        /// powers of two otherwise. Paused and any state not listed both report 8.
        /// </summary>
        public int SoundState
        {
            get
            {
                switch (SoundCore.State)
                {
                    case SoundCoreState.NoFileLoaded:
                        return 0;
                    case SoundCoreState.Stopped:
                        return 1;
                    case SoundCoreState.Playing:
                        return 2;
                    case SoundCoreState.Recording:
                        return 4;
                    case SoundCoreState.Rewinding:
                        return 16;
                    case SoundCoreState.FastForwarding:
                        return 32;
                    case SoundCoreState.Paused:
                    default:
                        return 8;
                }
            }
        }


        /// <summary>
        /// Setting the position stops playback or recording first. If the seek throws, the file is
        /// unloaded and the exception is rethrown, so the caller sees the error with nothing
        /// loaded.
        /// </summary>
        public double SoundPositionMs
        {
            get { return SoundCore.Position.TotalMilliseconds; }
            set
            {
                try
                {
                    SoundCore.Stop();
                    SoundCore.Position = SoundCore.TimeSpanFromMilliseconds(value);
                }
                catch
                {
                    SoundHandleError();
                    throw;
                }
            }
        }

        public double SoundLengthMs
        {
            get { return SoundCore.Length.TotalMilliseconds; }
        }

        /// <summary>
        /// -100 is returned whenever the core is neither playing nor recording, so level readings
        /// are only taken during those two states.
        /// </summary>
        public int SoundCurrentVolumeLevel
        {
            get
            {
                var state = SoundCore.State;
                return
                    state == SoundCoreState.Playing || state == SoundCoreState.Recording
                    ? SoundCore.CurrentVolumeLevel
                    : -100;
            }
        }

        /// <summary>
        /// This property and SoundMutePlayback share SoundCore.MutePlayback. Setting
        /// SoundMutePlayback true makes this one read true as well, and setting either one false
        /// sets Never, which clears both.
        /// </summary>
        public bool SoundMuteScanning
        {
            get { return SoundCore.MutePlayback != SoundSystem.MuteCondition.Never; }
            set { SoundCore.MutePlayback = value ? SoundSystem.MuteCondition.WhenScanning : SoundSystem.MuteCondition.Never; }
        }

        public bool SoundMutePlayback
        {
            get { return SoundCore.MutePlayback == SoundSystem.MuteCondition.Always; }
            set { SoundCore.MutePlayback = value ? SoundSystem.MuteCondition.Always : SoundSystem.MuteCondition.Never; }
        }

        /// <summary>
        /// Set by SoundCheckForBackupFile and opened by SoundRecord when no file is loaded.
        /// </summary>
        public string SoundBackupFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// The setter casts through ushort so negative shorts reach the high tags: -2 becomes 65534
        /// (0xFFFE, NAudio's Extensible), and the getter turns it back into -2.
        /// </summary>
        public short SoundDefaultWaveFormat
        {
            get { return (short)SoundCore.DefaultFormatTag; }
            set { SoundCore.DefaultFormatTag = (WaveFormatEncoding)(ushort)value; }
        }

        public int SoundDefaultSampleRate
        {
            get { return SoundCore.DefaultSampleRate; }
            set { SoundCore.DefaultSampleRate = value; }
        }

        public short SoundDefaultChannels
        {
            get { return SoundCore.DefaultChannels; }
            set { SoundCore.DefaultChannels = value; }
        }

        /// <summary>
        /// -1 means no device has been chosen; the public setter only stores the index, and the
        /// private overload applies it when SoundOpenFile runs.
        /// </summary>
        private int SoundPlayerDeviceNumber = -1;
        public void SoundSetPlayerDevice(int deviceNumber)
        {
            SoundPlayerDeviceNumber = deviceNumber;
        }
        /// <summary>
        /// Applies the stored index: an in-range index selects that playback device, otherwise null
        /// is assigned. A failed assignment is retried for up to 21 attempts with 50 ms pauses,
        /// about one second in total. After that the first device is tried, unless index 0 was the
        /// one that failed. The final null assignment is not guarded here, and SoundOpenFile
        /// catches its failure.
        /// </summary>
        private void SoundSetPlayerDevice()
        {
            IReadOnlyList<AudioDevice> devices = null;
            // With a negative index the && stops before GetPlaybackDevices runs, leaving devices
            // null; the fallback below fetches the list in that case.
            AudioDevice device = (SoundPlayerDeviceNumber >= 0 && SoundPlayerDeviceNumber < (devices = SoundCore.GetPlaybackDevices()).Count)
                ? devices[SoundPlayerDeviceNumber]
                : null;
            for (int i = 0; ; i++)
                try
                {
                    SoundCore.PlaybackDevice = device;
                    return;
                }
                catch
                {
                    if (i >= 20) break;
                    Thread.Sleep(50);
                }
            if ((devices = devices ?? SoundCore.GetPlaybackDevices()).Count > 0 &&
                SoundPlayerDeviceNumber != 0)
                try
                {
                    SoundCore.PlaybackDevice = devices[0];
                    return;
                }
                catch { }
            SoundCore.PlaybackDevice = null;
        }

        /// <summary>
        /// Stores the index only; it takes effect the next time SoundOpenFile calls the private
        /// overload below.
        /// </summary>
        public void SoundSetRecorderDevice(int deviceNumber)
        {
            SoundRecorderDeviceNumber = deviceNumber;
        }
        /// <summary>
        /// Same retry and fallback sequence as the playback overload: up to 21 attempts 50 ms
        /// apart, then device 0 unless that index already failed, then null.
        /// </summary>
        private void SoundSetRecorderDevice()
        {
            IReadOnlyList<AudioDevice> devices = null;
            AudioDevice device = (SoundRecorderDeviceNumber >= 0 && SoundRecorderDeviceNumber < (devices = SoundCore.GetRecordingDevices()).Count)
                ? devices[SoundRecorderDeviceNumber]
                : null;
            for (int i = 0; ; i++)
                try
                {
                    SoundCore.RecordingDevice = device;
                    return;
                }
                catch
                {
                    if (i >= 20) break;
                    Thread.Sleep(50);
                }
            if ((devices = devices ?? SoundCore.GetRecordingDevices()).Count > 0 &&
                SoundRecorderDeviceNumber != 0)
                try
                {
                    SoundCore.RecordingDevice = devices[0];
                    return;
                }
                catch { }
            SoundCore.RecordingDevice = null;
        }

        private int SoundRecorderDeviceNumber = -1;
        /// <summary>
        /// Returns the recorder endpoint's master volume as a scalar between 0 and 1, or -1 when no
        /// device could be resolved. The using statements accept null and dispose whatever was
        /// opened.
        /// </summary>
        public float SoundGetRecorderDeviceVolume()
        {
            using (MMDevice device = SoundGetRecorderDevice())
            using (var audioEndpointVolume = device?.AudioEndpointVolume)
                return audioEndpointVolume?.MasterVolumeLevelScalar ?? -1;
        }
        /// <summary>
        /// Clamps the request to the range 0 to 1 before writing it, so 1.3 becomes 1 and -0.2
        /// becomes 0. It returns the value that was written, or -1 without a device.
        /// </summary>
        public float SoundSetRecorderDeviceVolume(float masterVolumeLevelScalar)
        {
            using (MMDevice device = SoundGetRecorderDevice())
            using (var audioEndpointVolume = device?.AudioEndpointVolume)
                if (audioEndpointVolume != null)
                    return audioEndpointVolume.MasterVolumeLevelScalar = Math.Min(Math.Max(masterVolumeLevelScalar, 0), 1);
                else
                    return -1;
        }
        /// <summary>
        /// Adds the change to the current level and clamps the result, so 0.8 + 0.3 gives 1 and 0.1
        /// - 0.25 gives 0; it returns -1 without a device.
        /// </summary>
        public float SoundChangeRecorderDeviceVolume(float masterVolumeLevelScalarChange)
        {
            using (MMDevice device = SoundGetRecorderDevice())
            using (var audioEndpointVolume = device?.AudioEndpointVolume)
                if (audioEndpointVolume != null)
                {
                    float? currentMasterVolumeLevelScalar = audioEndpointVolume.MasterVolumeLevelScalar;
                    return audioEndpointVolume.MasterVolumeLevelScalar =
                        Math.Min(Math.Max((currentMasterVolumeLevelScalar ?? 0) + masterVolumeLevelScalarChange, 0), 1);
                }
                else
                    return -1;
        }
        /// <summary>
        /// Chooses a recording device in three steps. First, a device whose name matches the
        /// ValreRiaIni.Capture setting through Helper.Contains. Second, if the setting matches the
        /// localized "standard device" label, the device that is default for the Console role.
        /// Third, the first device. The chosen id is then opened as an NAudio MMDevice for the
        /// caller to dispose; the result is null when no device exists or the lookup throws.
        /// </summary>
        private MMDevice SoundGetRecorderDevice()
        {
            var captureDevices = SoundCore.GetRecordingDevices();
            string captureDeviceName = ValreRiaIni.Capture;
            var device = captureDevices.FirstOrDefault(d => Helper.Contains(d.Name, captureDeviceName, StringComparison.CurrentCultureIgnoreCase));
            if (device == null) // fallback if the IValreRiaApp method was not used to set device
            {
                // The label is checked in the current UI language and in the other of German and
                // English: a German UI also checks the English text, and any other UI also checks
                // the German text.
                if (Helper.Contains(Localization.ucOptionTabRecorder.CheckStandardCaptureRenderDevice, captureDeviceName, StringComparison.CurrentCultureIgnoreCase) ||
                    Helper.Contains(Localization.ucOptionTabRecorder.ResourceManager.GetString(@"CheckStandardCaptureRenderDevice", CultureInfo.GetCultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "en" : "de")), captureDeviceName, StringComparison.CurrentCultureIgnoreCase))
                {
                    device = captureDevices.FirstOrDefault(d => d.DefaultFor.HasFlag(AudioDevice.Roles.Console));
                }
            }
            if (device == null) device = captureDevices.FirstOrDefault();
            // The type pattern also filters out a null device or a null Id.
            if (device?.Id is string deviceId)
                try
                {
                    // The enumerator is disposed after GetDevice, while the returned MMDevice
                    // belongs to the caller's using block.
                    using (MMDeviceEnumerator deviceEnumerator = new MMDeviceEnumerator())
                        return deviceEnumerator.GetDevice(deviceId);
                }
                catch { }
            return null;
        }

        /// <summary>
        /// Always stores filePath as the backup path, even when the file does not exist. It then
        /// returns 0 for a missing file or SoundOpenFile's code for an existing one.
        /// </summary>
        public int SoundCheckForBackupFile(string filePath)
        {
            try
            {
                return File.Exists(SoundBackupFilePath = filePath) ? SoundOpenFile(SoundBackupFilePath) : 0;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        /// <summary>
        /// Unloads the current file, applies the configured playback and recording latencies, and
        /// applies the stored device indices, all before loading. Device choices made while a file
        /// is open therefore take effect only at the next open. It returns 0, or 255 with nothing
        /// loaded on failure.
        /// </summary>
        public int SoundOpenFile(string filePath)
        {
            try
            {
                SoundCore.UnloadFile();
                SoundCore.DesiredPlaybackLatencyMS = ValreRiaIni.PlaybackLatency;
                SoundCore.DesiredRecordingLatencyMS = ValreRiaIni.RecordLatency;
                SoundSetPlayerDevice();
                SoundSetRecorderDevice();
                SoundCore.LoadFile(filePath);
                return 0;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        /// <summary>
        /// Returns 255 directly on failure rather than going through SoundHandleError, which would
        /// attempt a second unload.
        /// </summary>
        public int SoundCloseFile()
        {
            try
            {
                SoundCore.UnloadFile();
                return 0;
            }
            catch
            {
                return 255;
            }
        }

        public int SoundStop()
        {
            try
            {
                SoundCore.Stop();
                return 0;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        /// <summary>
        /// The state is captured before Play. If starting from any state other than Playing fails,
        /// the method returns 3 and keeps the file loaded. If Play fails while already playing, the
        /// file is unloaded and 255 is returned.
        /// </summary>
        public int SoundPlay()
        {
            bool restarting = SoundCore.State != SoundCoreState.Playing;
            try
            {
                SoundCore.Play();
                return 0;
            }
            catch
            {
                return restarting ? 3 : SoundHandleError();
            }
        }

        /// <summary>
        /// The pause, rewind and fast-forward wrappers return 0 unless the Try call throws; in that
        /// case they unload the file and return 255.
        /// </summary>
        public int SoundPause()
        {
            try
            {
                SoundCore.TryPause();
                return 0;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        public int SoundRewind()
        {
            try
            {
                SoundCore.TryRewind();
                return 0;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        public int SoundFastForward()
        {
            try
            {
                SoundCore.TryFastForward();
                return 0;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        /// <summary>
        /// With no file loaded, the backup path is opened first, and any non-zero code from that
        /// open is returned as is. A SoundException with ErrorCode 16 returns 16 and keeps the file
        /// loaded; any other failure unloads it and returns 255.
        /// </summary>
        public int SoundRecord()
        {
            try
            {
                if (SoundCore.State == SoundCoreState.NoFileLoaded)
                {
                    var result = SoundOpenFile(SoundBackupFilePath);
                    if (result != 0) return result;
                }
                SoundCore.Record();
                return 0;
            }
            catch (SoundSystem.SoundException ex) when (ex.ErrorCode == 16)
            {
                return 16;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        /// <summary>
        /// Without a filePath the loaded file is read; with one, that file is read instead. A null
        /// result and any exception both become "".
        /// </summary>
        public string SoundGetChunkTextData(string chunkTag, string filePath = null)
        {
            try
            {
                var result =
                    string.IsNullOrEmpty(filePath)
                    ? SoundCore.GetChunkTextData(chunkTag)
                    : SoundCore.GetChunkTextData(filePath, chunkTag);
                return result ?? "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// A failure writing to another file through filePath still unloads the currently loaded
        /// file, because SoundHandleError always unloads.
        /// </summary>
        public int SoundSetChunkTextData(string chunkTag, string text, string filePath = null)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                    SoundCore.SetChunkTextData(chunkTag, text);
                else
                    SoundCore.SetChunkTextData(filePath, chunkTag, text);
                return 0;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        /// <summary>
        /// Indices 0 to 999 become three-digit tags, so 7 reads chunk "i007"; any index outside
        /// that range returns "" without touching the file.
        /// </summary>
        public string SoundGetInfoChunkText(int index, string filePath = null)
        {
            try
            {
                var result = index < 0 || index > 999
                    ? ""
                    : (string.IsNullOrEmpty(filePath)
                        ? SoundCore.GetChunkTextData($@"i{index:000}")
                        : SoundCore.GetChunkTextData(filePath, $@"i{index:000}"));
                return result ?? "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Range handling for the index is left to SoundCore here. As with the other setters, any
        /// failure unloads the loaded file and returns 255.
        /// </summary>
        public int SoundSetInfoChunkText(int index, string text, string filePath = null)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                    SoundCore.SetInfoChunkText(index, text);
                else
                    SoundCore.SetInfoChunkText(filePath, index, text);
                return 0;
            }
            catch
            {
                return SoundHandleError();
            }
        }

        /// <summary>
        /// Unloads the current file, ignoring any error from that step, and returns the code. Every
        /// caller in this class uses the default of 255.
        /// </summary>
        private int SoundHandleError(int soundErrorValue = (int)byte.MaxValue /*=255*/ )
        {
            try { SoundCore.UnloadFile(); } catch { }
            return soundErrorValue;
        }
        #endregion
    }
}
