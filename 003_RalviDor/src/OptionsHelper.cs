/*
 * Static helpers behind the options screens. They read and write settings through ValreRiaIni and
 * small list or config files, and they manage each user's picture and companion files in the
 * _dnsclip folder under LocalBasePath. Much of the per-user state lives in file names.
 * SetDeSyncSclipImage and CreateExternOwnSclipUser build those names from '$'-tagged segments
 * joined by '@@', and GetUserFileInfo, GetUsername and the search methods read the same segments
 * back, so builders and parsers must keep one layout. Helpers that show modal dialogs run them
 * through WithoutFolderCheck, which switches FolderCheckEnabled off through the caller's delegate
 * and back on afterwards. The rest maps keys to characters through user32, picks audio devices in
 * combo boxes, saves and restores stereo conference settings as a single string, and starts
 * talnevansync.exe and waits for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalviDor.Localization;
using Microsoft.Win32;

namespace RalviDor
{
    /// <summary>
    /// Helfer-Klasse für das Einlesen von ValreRia-Optionen und -Anzeigen
    /// </summary>
    public class OptionsHelper
    {
        #region statische (public) Eigenschaften
        /// <summary>
        /// Name der Klasse für die Debug-Ausgabe
        /// </summary>
        public static string debugName
        {
            // Always yields the same tag, and the setter discards any value. Every DebugFile entry
            // from this class therefore carries this fixed name.
            get { return "OptionsHelper"; }
            set { }
        }

        /// <summary>
        /// Ob es sich um den Player handelt
        /// </summary>
        public static bool IsPlayer
        {
            // Caches the value on first read by assigning through the setter, so
            // ValreRiaIni.IsPlayer is read only once unless a caller sets IsPlayer explicitly.
            get { return _isPlayer ?? (IsPlayer = ValreRiaIni.IsPlayer); }
            // Setting a value pins the role used by GetProductCode, SetDeSyncSclipImage and
            // CheckCaptureRenderDeviceList, and nothing here resets it to null. GetAboProducts
            // reads ValreRiaIni.IsPlayer directly instead, so the two can differ once a caller has
            // set this property.
            set { _isPlayer = value; }
        }
        #endregion

        /// <summary>
        /// der (englische) Name der Standard-Audiokarte
        /// </summary>    
        internal const string StandardAudioDeviceEnglish = "standard audio device";
        /// <summary>
        /// der (deutsche) Name der Standard-Audiokarte
        /// </summary>
        internal const string StandardAudioDeviceGerman = "primärer audio";

        /// <summary>
        /// Rückgabe des virtuellen Keycodes aus Windows (siehe auch http://wiki.winehq.org/List_Of_Windows_Messages)
        /// </summary>
        /// <param name="uCode"></param>
        /// <param name="uMapType"></param>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int MapVirtualKey(int uCode, int uMapType);

        /// <summary>
        /// Values for the uMapType argument of MapVirtualKey. GetCharFromKey uses only
        /// MAPVK_VK_TO_VSC, which turns a virtual key into the scan code that ToUnicode needs.
        /// </summary>
        internal enum MapType
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }

        /// <summary>
        /// Translates a virtual key and scan code, under the given 256-byte keyboard state, into
        /// characters in pwszBuff. It returns the number of characters written, 0 for none, or a
        /// negative value for a dead key, and GetCharFromKey branches on that result.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int ToUnicode(
            uint wVirtKey,
            uint wScanCode,
            byte[] lpKeyState,
            [Out, MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder pwszBuff,
            int cchBuff,
            uint wFlags);

        /// <summary>
        /// Fills a 256-byte array with the up/down and toggle state of every virtual key. Passing
        /// that array to ToUnicode makes Shift, AltGr and Caps Lock count in the translation.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        internal static extern int GetKeyboardState(byte[] keystate);

        /// <summary>
        /// Datentypen für die einzulesenden DNData-Dateien
        /// </summary>
        public enum ReadDataFilesName
        {
            /// <summary>
            /// Name der Userliste (entweder DNBGSRUser.dn oder DNBGSRSecUser.dn [bei der Schreibkraft])
            /// </summary>
            DragonUserList,

            /// <summary>
            /// Name der Datei mit den DragonProfilen für die ausgewählten Sprecher
            /// </summary>
            DragonProfiles,

            /// <summary>
            /// Name der Datei mit den für die Schreibkraft ausgewählten Sprecher-Profilen (enthält werden die E-Mail-Adressen der Sprecher mit "!" getrennt angezeigt)
            /// </summary>
            DragonChoosenUserProfiles,

            /// <summary>
            /// Datei mit den Unterverzeichnissen eines zu synchronisierenden Überverzeichnisses 
            /// </summary>
            FolderCheckList,

            /// <summary>
            /// Datei mit einer Liste der per Default auf dem Recorder aktivierten Ordner, auf denen BGSR für das Diktat genutzt werden soll
            /// </summary>
            DragonRecIsBGSRFolder,

            /// <summary>
            /// Datei mit einer Liste der auf dem Player aktivierten Ordner, auf denen BGSR für das Diktat genutzt werden soll
            /// </summary>
            DragonPlayerIsBGSRFolder
        }

        /// <summary>
        /// Beschreibung der Pfade der aus dem ValreRia-Unterverzeichnis "dictapad" zu öffnenden Protokolle
        /// </summary>
        internal struct ProtocolFile
        {
            /// <summary>
            /// Pairs the path of a protocol file with the caption of the window that shows it.
            /// </summary>
            internal string FilePath;
            internal string TitleCaption;

            /// <summary>
            /// Konstruktor für Dateiname
            /// </summary>
            /// <param name="filePath">der Dateiname des Protkolls</param>
            /// <param name="titleCaption">die Überschrift für das Fenster</param>
            internal ProtocolFile(string filePath, string titleCaption)
            {
                FilePath = filePath;
                TitleCaption = titleCaption;
            }
        }

        /// <summary>
        /// Sequential layout with eight 16-bit fields in this exact order is what the kernel32 time
        /// functions fill in. Reordering or retyping a field breaks the marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        } ;

        /// <summary>
        /// Fills the structure with the current system time in UTC; GetSystemTimeAsDate is the
        /// caller.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern void GetSystemTime(ref SYSTEMTIME lpSystemTime);

        [DllImport("kernel32.dll")]
        private static extern UInt32 SetSystemTime(ref SYSTEMTIME lpSystemTime);

        /// <summary>
        /// Datentypen um den Aufrufer von SelectRenderCaptureDevice Informieren zu können welches Device RENDER oder CAPTURE er geben soll
        /// </summary>
        internal enum RenderCaptureType
        {
            /// <summary>
            /// Der Anwender hat CAPTURE gewählt
            /// </summary>
            CaptureDevices,

            /// <summary>
            /// Der Anwender hat RENDER gewählt
            /// </summary>
            RenderDevices
        }

        /// <summary>
        /// abonnierbare Produkte (Bitmaske)
        /// </summary>
        internal enum eStoreProducts
        {
            /// <summary>
            /// Each value is a distinct power of two, so several products combine into one integer.
            /// GetAboProducts tests the same bits 1, 2, 4, 8 and 16 directly on
            /// ValreRiaIni.SubscribedProducts.
            /// </summary>
            Player = 1,
            Recorder = 2,
            RecorderWithDragon = 4,
            PlayerWF = 8,
            RecorderWF = 16,
            DNGoUpgrade = 32
        }


        /// <summary>
        /// Stays null until IsPlayer is first read or set. The nullable type is what lets the
        /// getter tell "not loaded yet" apart from a real false.
        /// </summary>
        static bool? _isPlayer;
        /// <summary>
        /// Löschen der versendeten Dateien nach "deleteAfterMonths" Monaten (01..06 | mehr wird ignoriert)
        /// </summary>    
        internal static void DeleteSendedFilesAfterMonths(int deleteAfterMonths)
        {
            DebugFile.SetDebugText(debugName, 16, "DeleteSendedFilesAfterMonths", "Start (Lösche nach Montaten): " + deleteAfterMonths, false);

            var netBasePath = ValreRiaIni.NetBasePath;

            // The cleanup runs only if NetBasePath is non-blank, contains a backslash, and the
            // month count is 1 to 6. Zero, negative values and 7 or more do nothing except write
            // the start and end debug lines. Each direct subfolder of NetBasePath may hold a
            // 'send' folder, and that folder is where files get deleted.
            if (netBasePath.Trim() != "" && netBasePath.IndexOf("\\", StringComparison.Ordinal) > -1 && deleteAfterMonths > 0 && deleteAfterMonths < 7)
            {
                // ProvedDeleteSendedDate holds the day of the month of the last run, as text. An
                // empty value, a non-numeric value or a day other than today triggers a run: a
                // stored '14' skips on the 14th and runs on the 15th. Only the day number is kept,
                // so the same day number in a later month also counts as already done.
                var provDeleteSendDate = ValreRiaIni.ProvedDeleteSendedDate;
                var deleteSendedIni = false;

                if (provDeleteSendDate == null ||
                    provDeleteSendDate == "")
                    deleteSendedIni = true;
                else
                    if (Common.IsNumeric(provDeleteSendDate))                // falscher Wert wurde gesetzt
                {
                    if (provDeleteSendDate != DateTime.Now.Day.ToString())
                        deleteSendedIni = true;
                } else
                    deleteSendedIni = true;

                DebugFile.SetDebugText(debugName, 16, "DeleteSendedFilesAfterMonths", "Tag der letzten Löschung: " +ValreRiaIni.ProvedDeleteSendedDate, false);

                if (deleteSendedIni)                                    // einmal am Tag abgleichen
                {
                    // The marker is saved before anything is deleted. A run that stops partway
                    // still counts as today's run.
                    ValreRiaIni.ProvedDeleteSendedDate = DateTime.Now.Day.ToString();

                    if (Directory.Exists(netBasePath))
                    {
                        var allSubDirectories = Directory.GetDirectories(netBasePath).ToList();
                        if (allSubDirectories.Count > 0)
                            foreach (var directory in allSubDirectories)
                            {
                                var sendedDir = Path.Combine(directory, "send");

                                if (Directory.Exists(sendedDir))
                                {
                                    var diSendDir = new DirectoryInfo(sendedDir);

                                    DebugFile.SetDebugText(debugName, 16, "DeleteSendedFilesAfterMonths", "Verzeichnis: " + sendedDir, false);

                                    // Only top-level files whose names contain '@@7$' are
                                    // candidates. GridViewHelper.FilterDictationInfos takes the
                                    // creation date from the file name, not from the file system.
                                    // A file is kept if it is not older than months × 30 days, or
                                    // if its lower-cased full path contains '2$stop@@'. With 3
                                    // months the cutoff is 90 days, so a dictation dated 91 days
                                    // ago is deleted.
                                    var allGezFiles = diSendDir.GetFiles("*@@7$*", SearchOption.TopDirectoryOnly).Where(s => (DateTime.Now - GridViewHelper.FilterDictationInfos(s.Name).CreateDate).TotalDays > (deleteAfterMonths * 30) && s.FullName.ToLower().IndexOf("2$stop@@", StringComparison.Ordinal) == -1).ToList();

                                    if (allGezFiles.Count > 0)
                                        foreach (var item in allGezFiles)
                                            try
                                            {
                                                DebugFile.SetDebugText(debugName, 16, "DeleteSendedFilesAfterMonths", "Datei: " + item.FullName, false);
                                                
                                                // Each deletion has its own try block. An error on
                                                // one file, such as a file still in use, is
                                                // swallowed and the loop moves on to the next file.
                                                FileSystemHelper.LoggedDelete(item, $"DTSL.{nameof(OptionsHelper)}.{nameof(DeleteSendedFilesAfterMonths)}", "");
                                            }
                                            catch
                                            {
                                                // Fehler (z. B. werden Dateien noch benutzt, dann wird eben nicht gelöscht)
                                            }
                                }
                            }
                    }
                }
            }

            DebugFile.SetDebugText(debugName, 16, "DeleteSendedFilesAfterMonths", "Ende", false);
        }

        /// <summary>
        /// Radiobutton-Einstellung für die SplittingTime im whisperX-Dropdown in die Datei SaveWaveFile=1 oder SaveWaveFile=0
        /// in C:\Users\<Username>\AppData\Roaming\valreria\dictapad.cfg 
        /// schreiben bzw., falls die Datei am Zielort nicht vorliegt (wie bei der Transkriptionstellen-Installation der Fall), sie
        /// erstellen
        /// 
        /// PS Das kann ich vom Player aus machen, denn der wird für die Ausspielung von Transkriptionstellen immer immer auch und 
        /// als erstes als Recorder installiert (insofern liegt der Load-Parameter "/mode:installer" dann vor, sodass C:\Users\<Username>\AppData\Roaming\valreria\
        /// angelegt werden kann
        /// </summary>
        /// <param name="isSplitting">Schreibeparameter, der den Radiobutton-Wert angibt (True = Gerlegtes Schreiben; False = Nicht zerlegtes Schreiben </param>
        internal static void SetDictaPadCfg(bool isSplitting)
        {
            // The file sits in a 'valreria' folder under the roaming application data folder. Only
            // that folder is created here, and then the value is written through Ini at the same
            // path whether or not the file already existed.
            string dictaPadCfg = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "valreria", "dictapad.cfg");

            if (!File.Exists(dictaPadCfg))
            {
                string dictaPadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "valreria");

                if (!Directory.Exists(dictaPadPath))
                {
                    Directory.CreateDirectory(dictaPadPath);
                }
            }

            Ini iniSaveWaveFile = new Ini(dictaPadCfg);
                       
            // Writes '1' for split writing and '0' otherwise, in section DictaPad under key
            // SaveWaveFile. GetDictaPadCfg reads back this same pair.
            iniSaveWaveFile.IniWriteValue("DictaPad", "SaveWaveFile", ((isSplitting) ? "1" : "0"));
        }

        /// <summary>
        /// Radiobutton-Zustand des whisperX-Dropdowns anhand von SaveWaveFile=1 oder SaveWaveFile=0 in der Datei 
        /// C:\Users\<Username>\AppData\Roaming\valreria\dictapad.cfg bestimmen (wird zur Anzeige von DictaPad benötigt) 
        /// </summary>
        /// <returns>true = zerlegtes Schreiben (SaveWaveFile=1) oder false = nicht zerlegtes Schreiben (SaveWaveFile=0)</returns>
        internal static bool GetDictaPadCfg()
        {
            bool isSplitting = false;

            var dictaPadCfg = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "valreria", "dictapad.cfg");

            // A missing file means false. Otherwise only the exact text '1' counts as true, so the
            // default '0' or any other stored value gives false.
            if (File.Exists(dictaPadCfg))
            {
                Ini iniSaveWaveFile = new Ini(dictaPadCfg);
                
                isSplitting = (iniSaveWaveFile.IniReadValue("DictaPad", "SaveWaveFile", "0", 0) == "1") ? true : false;
            }

            return isSplitting;
        }
        
        /// <summary>
        /// Einlesen der Inhalte aus dem Dateityp (DragonUserList | DragonProfiles | DragonChoosenUserProfiles) der im 
        /// ValreRiaSync u. a. für die Benutzer-, Profil- und die bei der Schreibkraft ausgewählten Dragon-Profile genutzt wird
        /// </summary>
        /// <param name="dataFile">der Dateityp, der geladen werden soll</param>
        /// <returns>das Array mit den Inhalten der Datei (bzw. ein leeres Array, wenn die Datei nicht gefunden wurde)</returns> 
        internal static string[] ReadFromDataFile(ReadDataFilesName dataFile)
        {
            // Starts as an empty array, so callers get zero lines rather than null when the base
            // path is empty or the file is absent.
            string[] dataArray = new string[0];

            var localBasePath = ValreRiaIni.LocalBasePath;

            if (localBasePath != "")
            {
                // Appends a trailing backslash so the folder name can be joined by plain
                // concatenation. The empty case is excluded above because Substring on a
                // zero-length string would throw.
                if (localBasePath.Substring(localBasePath.Length - 1, 1) != "\\")
                    localBasePath = localBasePath + "\\";

                var dataPath = localBasePath + "_DNData\\" + DataFilename(dataFile);

                // Reads with Encoding.Default, the same encoding WriteToDataFile uses, so text
                // written there reads back unchanged.
                if (File.Exists(dataPath))
                    dataArray = File.ReadAllLines(dataPath, Encoding.Default);
            }

            return dataArray;
        }


        /// <summary>
        /// Schreiben der Inhalte in den Dateityp (DragonUserList | DragonProfiles | DragonChoosenUserProfiles) der im ValreRia
        /// u. a. für die Benutzer-, Profil- und die bei der Schreibkraft ausgewählten Dragon-Profilen genutzt wird
        /// </summary>
        /// <param name="dataFile">der Dateityp, der geschrieben werden soll</param>
        /// <param name="dataArray">das zu schreibende Array mit den entsprechenden Informationen</param>
        internal static void WriteToDataFile(ReadDataFilesName dataFile, string[] dataArray)
        {
            var localBasePath = ValreRiaIni.LocalBasePath;

            if (localBasePath != "")
            {
                if (localBasePath.Substring(localBasePath.Length - 1, 1) != "\\")
                    localBasePath = localBasePath + "\\";

                // Creates the _DNData folder on demand so the first write works on a new setup.
                // WriteAllLines then replaces any existing file completely.
                if (!Directory.Exists(localBasePath + "_DNData\\"))
                    Directory.CreateDirectory(localBasePath + "_DNData\\");

                var dataPath = localBasePath + "_DNData\\" + DataFilename(dataFile);
                File.WriteAllLines(dataPath, dataArray, Encoding.Default);
            }
        }

        /// <summary>
        /// Pfad für einen bestimmten DNData-Dateityp ermitteln (z. B. für Index-Erstellung vom Volltextpool im Admin-Tool)
        /// </summary>
        /// <param name="dataFile">der Dateityp, der geschrieben werden soll</param>
        internal static string GetDNFilePath(ReadDataFilesName dataFile)
        {
            var dataPath = "";

            var localBasePath = ValreRiaIni.LocalBasePath;

            if (localBasePath != "")
            {
                // Unlike the read and write methods, this lets Path.Combine supply the separator.
                // It returns the path whether or not the file exists, and an empty LocalBasePath
                // gives an empty string.
                dataPath = Path.Combine(localBasePath, "_DNData", DataFilename(dataFile));
            }

            return dataPath;
        }


        /// <summary>
        /// DataFilename ermittelt
        /// </summary>
        /// <param name="dataFile">der Dateityp, der geladen werden soll</param>
        /// <returns>gibt den Namen der DNFatenfile zurück </returns> 
        private static string DataFilename(ReadDataFilesName dataFile)
        {
            var dataPath = "";
            // Maps each ReadDataFilesName value to its fixed file name inside _DNData. A value
            // without a case gives an empty string.
            switch (dataFile)
            {
                case OptionsHelper.ReadDataFilesName.DragonUserList:
                    dataPath = "dnbgsruser.dn";
                    break;
                case OptionsHelper.ReadDataFilesName.DragonProfiles:
                    dataPath = "dnDgnUs.dn";
                    break;
                case OptionsHelper.ReadDataFilesName.DragonChoosenUserProfiles:
                    dataPath = "dndpbemail.dn";
                    break;
                //Dateien die im Ordner Daten liegen
                case OptionsHelper.ReadDataFilesName.FolderCheckList:
                    dataPath = "dnfolderchk.dn";
                    break;
                case OptionsHelper.ReadDataFilesName.DragonRecIsBGSRFolder:
                    dataPath = "dnARecBGSRFolder.dn";
                    break;
                case OptionsHelper.ReadDataFilesName.DragonPlayerIsBGSRFolder:
                    dataPath = "dnABGSRBL.dn";
                    break;
            }
            return dataPath;
        }




        /// <summary>
        /// Öffnen eines Dialogs, um ein Verzeichnis wählen zu können (Anzeige am Ende des actualPath)
        /// </summary>
        /// <param name="actualPath">der aktuelle Datenpfad</param>
        /// <param name="headerText">der Text im Dialog - Kopf</param>
        /// <param name="ownerWindowHandle">das "Besitzer"-Fernsterhandle</param>
        /// <returns>der gewählte Datenpfad</returns>
        internal static string GetDataFolder(string actualPath, string headerText, int? ownerWindowHandle = null)
        {
            // Starts from actualPath, so Cancel or closing the dialog returns the caller's path
            // unchanged.
            var pathResult = actualPath;

            var dialog = new System.Windows.Forms.FolderBrowserDialog() {Description = headerText, SelectedPath = pathResult};

            var dialogResult = System.Windows.Forms.DialogResult.Cancel;

            // Without a handle, the dialog is shown without an explicit owner. With a handle, a
            // NativeWindow wraps the raw value so that a window known only by its handle, such as
            // a WPF window, can own the modal dialog.
            if (ownerWindowHandle == null)
            {
                dialogResult = dialog.ShowDialog();
                dialog.Dispose();
            }
            else
            {
                var win32 = new System.Windows.Forms.NativeWindow();
                win32.AssignHandle(new IntPtr(ownerWindowHandle.Value));
                dialogResult = dialog.ShowDialog(win32);
                dialog.Dispose();
            }

            // Only OK replaces the result with the folder the user picked.
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
                pathResult = dialog.SelectedPath;

            return pathResult;
        }


        /// <summary>
        /// durchsucht das Verzeichnis _dnsclip nach Dateien der eigenen Sprecher-Id (8-er Prefix)
        /// </summary>
        /// <returns>der vollständige Bildpfad des Eigentümers</returns>
        internal static string SearchForOwnUserPicture()
        {
            // Delegates to the overload with LocalBasePath\_dnsclip, the folder where
            // SetDeSyncSclipImage and CreateExternOwnSclipUser write picture files.
            return SearchForOwnUserPicture(Path.Combine(ValreRiaIni.LocalBasePath, "_dnsclip"));
        }

        /// <summary>
        /// durchsucht das Verzeichnis _dnsclip nach Dateien der eigenen Sprecher-Id (8-er Prefix)
        /// </summary>
        /// <param name="dnsclipDir">der Pfad zum _dnsclip-Verzeichnis</param>
        /// <returns>der vollständige Bildpfad des Eigentümers</returns>
        internal static string SearchForOwnUserPicture(string dnsclipDir)
        {
            // A missing folder gives an empty string. ShowEMailSettingsDialog, SetOwnerImage and
            // CreateExternOwnSclipUser treat empty as "no own picture".
            if (!System.IO.Directory.Exists(dnsclipDir))
                return "";

            // The own picture is a file starting with '1$' that contains '@@98$ownuser@@', the
            // marker SetDeSyncSclipImage adds when isOwner is true. Only jpg, png or bmp count,
            // compared without regard to case. If several files match, the first one enumerated
            // wins; neither name nor date decides.
            return System.IO.Directory.EnumerateFiles(dnsclipDir, "1$*@@98$ownuser@@*.*")
                                              .Where(s => s.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
                                                          s.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ||
                                                          s.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase))
                                              .FirstOrDefault() ?? "";
        }

        /// <summary>
        /// Datentypen für den Dateizugriff bei GetUserFileWithExtension
        /// </summary>
        internal enum UserFileExtensions
        {
            /// <summary>
            /// alle Dateien des Sprechers
            /// </summary>
            AllSameFiles = 0,

            /// <summary>
            /// alle eigenen Sprecher-Dateien
            /// </summary>
            AllOwnUserFiles = 1,

            /// <summary>
            /// JPG-, PNG- und BMP-Bilddateien
            /// </summary>
            PictureFiles = 2,

            /// <summary>
            /// UML-Dateien (E-Mail-Adressen des jeweiligen Sprechers)
            /// </summary>
            UML = 3
        }

        /// <summary>
        /// Rückgabe der Dateinamen des Benutzernamens in einer Liste, auf die die Dateierweiterung und der entsprechende Prefix zutreffen
        /// </summary>
        /// <param name="userName">der bestimmte Benutzername</param>
        /// <param name="userFileExtension">die gewünschte Dateierweiterung</param>
        /// <returns>die gelisteten Dateinamen</returns>
        internal static List<string> GetUserFileWithExtension(string userName, UserFileExtensions userFileExtension)
        {
            // Unlike SearchForOwnUserPicture, this does not check whether _dnsclip exists. If the
            // folder is missing, EnumerateFiles throws DirectoryNotFoundException.
            var localBasePath = ValreRiaIni.LocalBasePath;

            if (!localBasePath.EndsWith("\\"))
                localBasePath += "\\";

            var pathImgFile = localBasePath + "_dnsclip";

            // Every case uses the same wildcard, '*2$' + userName + '@@*.*', and only the filter
            // after it differs. The UML and picture filters compare extensions case-sensitively,
            // so a name ending in '.JPG' is not returned here.
            switch (userFileExtension)
            {
                case UserFileExtensions.UML:      //alle E-Mail-Dateien des entsprechenden Sprechers
                    var ownUserPictureEMail = Directory.EnumerateFiles(pathImgFile, "*2$" + userName + "@@*.*")
                        .Where(s => s.EndsWith(".uml"));
                    return ownUserPictureEMail.ToList();
                case UserFileExtensions.PictureFiles:      //alle Bilddateien des entsprechenden Sprechers
                    var ownUserPicture = Directory.EnumerateFiles(pathImgFile, "*2$" + userName + "@@*.*")
                        .Where(s => s.EndsWith(".jpg") || 
                                    s.EndsWith(".png") || 
                                    s.EndsWith(".bmp"));
                    return ownUserPicture.ToList();
                case UserFileExtensions.AllOwnUserFiles:      //alle eigenen Sprecherdateien
                    var ownUserPicturesFile = Directory.EnumerateFiles(pathImgFile, "*2$" + userName + "@@*.*")
                        .Where(s => s.ToLower().IndexOf("98$ownuser@@") > -1);
                    return ownUserPicturesFile.ToList();
                default:      //alle Dateien des entsprechenden Sprechers
                    // The default case, used for AllSameFiles, keeps every file whose lower-cased
                    // path contains '2$' + the lower-cased user name + '@@'.
                    var ownUserPictureFile = Directory.EnumerateFiles(pathImgFile, "*2$" + userName + "@@*.*")
                        .Where(s => s.ToLower().IndexOf("2$" + userName.ToLower() + "@@") > -1);
                    return ownUserPictureFile.ToList();
            }
        }


        /// <summary>
        /// Rückgabe des Benutzernamens aus dem Namen der Bilddatei
        /// </summary>
        /// <param name="fileName">der Dateiname der Bilddatei</param>
        /// <returns>der Nutzername</returns>
        internal static string GetUsername(string fileName)
        {
            var userName = "";

            // Returns empty unless the name contains '@@2$'. The folder part is cut off first,
            // then the text between '@@2$' and the next '@@' is taken: '…\1$mail@@2$Anna@@50$…'
            // gives 'Anna'. If no '@@' follows the name, Substring gets -1 and throws
            // ArgumentOutOfRangeException.
            if (fileName.IndexOf("@@2$", StringComparison.Ordinal) != -1)
            {
                if (fileName.IndexOf("\\", StringComparison.Ordinal) > -1)
                    userName = fileName.Substring(fileName.LastIndexOf("\\", StringComparison.Ordinal) + 1);
                else
                    userName = fileName;


                userName = userName.Substring(userName.IndexOf("@@2$", StringComparison.Ordinal) + 4);
                userName = userName.Substring(0, userName.IndexOf("@@", StringComparison.Ordinal));

            }

            return userName;
        }


        /// <summary>
        /// Rückgabe des korrekten Webservice-Parameters für die Aboverwaltung
        /// </summary>
        /// <returns>der ausgelesene Produktcode</returns>
        internal static string GetProductCode()
        {
            // The central flags come first. If DNOffice or DNOfficeBasis is set, the code depends
            // only on the role: 'dnpcp' for the player and 'dnpcr' otherwise.
            if (((CentralFENBETECStoreProducts) ValreRiaIni.SubscribedCentralProducts).HasFlag(CentralFENBETECStoreProducts.DNOffice) ||
                ((CentralFENBETECStoreProducts) ValreRiaIni.SubscribedCentralProducts).HasFlag(CentralFENBETECStoreProducts.DNOfficeBasis))
            {
                return IsPlayer ? "dnpcp" : "dnpcr";
            }
            else
            {
                // Otherwise the local subscription bits decide, and only those for the current
                // role count. A player needs Player or PlayerWF, a recorder needs Recorder or
                // RecorderWF.
                var rmoproducts = (FENBETECStoreProducts) ValreRiaIni.SubscribedProducts;
                var isplayer = IsPlayer;

                if (isplayer)
                {
                    if (rmoproducts.HasFlag(FENBETECStoreProducts.Player))
                        return "dnpcp";
                    if (rmoproducts.HasFlag(FENBETECStoreProducts.PlayerWF))
                        return "dnpcp";
                }
                else
                {
                    if (rmoproducts.HasFlag(FENBETECStoreProducts.Recorder))
                    {
                        return "dnpcr";
                    }

                    if (rmoproducts.HasFlag(FENBETECStoreProducts.RecorderWF))
                        return "dnpcr";
                }
            }
            
            // With no matching subscription, the first two characters of ChiffreID, lower-cased,
            // choose the fallback. 'cd' gives the role code, 'fv' and 'cv' give 'dnchiffre', and a
            // null ID, a one-character ID or any other prefix gives an empty string. For example,
            // 'CV123' returns 'dnchiffre'.
            switch (ValreRiaIni.ChiffreID?.Length >= 2 ? ValreRiaIni.ChiffreID.Substring(0, 2).ToLowerInvariant() : null)
            {
                case "cd":
                    return IsPlayer ? "dnpcp" : "dnpcr";
                case "fv":
                    return "dnchiffre";
                case "cv":
                    return "dnchiffre";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gibt an ob eines der 4.5 .NET Framework-Versionen auf dem System installiert ist.
        /// </summary>
        /// <returns></returns>
        internal static bool Get45orNewerFromRegistry()
        {
            bool grVersion = false;

            // Reads the Release value from the 32-bit registry view of the NDP v4 Full key. A
            // missing key makes OpenSubKey return null, and the GetValue call then throws. A
            // missing Release value converts to 0 and gives false.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).
                OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                int releaseKey = Convert.ToInt32(ndpKey.GetValue("Release"));
                grVersion = CheckFor45DotVersion(releaseKey);
            }

            return grVersion;
        }

        private static bool CheckFor45DotVersion(int releaseKey)
        {
            // The checks run from the highest threshold down and every hit returns true, so the
            // result is simply releaseKey >= 378389. For example, 379893 passes at the second
            // check, and 378388 falls through to false.
            if (releaseKey >= 393273)
            {
                // .NET Framework 4.6 RC und höher
                return true;
            }
            if (releaseKey >= 379893)
            {
                // .NET Framework 4.5.2 oder 4.6 auf Windows 10
                return true;
            }
            if (releaseKey >= 378675)
            {
                // .NET Framework 4.5.1 auf Windows 8.1 oder Windows Server 2012 R2
                return true;
            }
            if (releaseKey >= 378389)
            {
                // .NET Framework 4.5 (oder 4.6 RC) oder höher
                return true;
            }
            // keine .NET Framework Version gefunden
            return false;
        }

        /// <summary>
        /// die E-Mail-Adresse dem Benutzer zuordnen
        /// </summary>
        /// <param name="fileName">Dateiname der Bilddatei</param>
        /// <param name="userName">Anzeigename des Benutzers</param>
        /// <param name="emailAdress">E-Mail-Adresse des Benutzers</param> 
        internal static void SetUserEMail(string fileName, string userName, string emailAdress)
        {
            // An empty address changes nothing. Otherwise every .uml file of the speaker is
            // deleted first, so afterwards exactly one address file sits next to the picture.
            if (emailAdress != "")
            {
                var umlFile = GetUserFileWithExtension(userName, UserFileExtensions.UML);

                if (umlFile.Count > 0)
                    foreach (var file in umlFile)
                        if (file != "")
                            FileSystemHelper.LoggedFileDelete(file, $"DTSL.{nameof(OptionsHelper)}.{nameof(SetUserEMail)}", "");

                // Swaps the picture's extension for 'uml': '…@@.jpg' becomes '…@@.uml'. If the
                // name has no dot, LastIndexOf gives -1 and the whole name becomes the relative
                // name 'uml'.
                fileName = fileName.Substring(0, fileName.LastIndexOf(".") + 1) + "uml";
                
                // '!' separates the customer and user numbers in the '53$' segment that
                // GetUserFileInfo splits on, so the stored address has it replaced by '_'.
                emailAdress = emailAdress.Replace("!", "_");
                
                string[] content = {emailAdress};
                
                File.WriteAllLines(fileName, content);
            }
        }

        /// <summary>
        /// die gefundenen Mitteilungsdaten zum Sprecher
        /// </summary>
        internal struct UserFileInfo
        {
            /// <summary>
            /// GetUserFileInfo fills these from file-name segments and sets each of them to an
            /// empty string first, so callers can compare with "" without checking for null.
            /// </summary>
            internal string UserEMail;
            internal string userName;
            internal string customerNumber;
            internal string userNumber;
        }


        /// <summary>
        /// Rückgabe der Mitteilungsdaten jeweils zur Bilddatei des Sprechers 
        /// </summary>
        /// <param name="fileName">der Dateiname des Benutzers</param>
        /// <returns>die gefundenen Benutzerdaten (E-Mail, Sprecher-Id, Kundennummer/Benutzernummer</returns>
        internal static UserFileInfo GetUserFileInfo(string fileName)
        {
            // An empty name, which SearchForOwnUserPicture returns when it finds nothing, matches
            // none of the markers and yields an all-empty result.
            UserFileInfo userFileInfo = new UserFileInfo();
            userFileInfo.customerNumber = "";
            userFileInfo.UserEMail = "";
            userFileInfo.userName = "";
            userFileInfo.userNumber = "";

            // The address is the text after '\1$' up to the next '@@'. It is found only when
            // fileName includes a folder part; a bare '1$…' name leaves UserEMail empty.
            if (fileName.IndexOf("\\1$", StringComparison.Ordinal) > -1)
            {
                userFileInfo.UserEMail = fileName.Substring(fileName.IndexOf("\\1$", StringComparison.Ordinal) + 3);
                userFileInfo.UserEMail = userFileInfo.UserEMail.Substring(0, userFileInfo.UserEMail.IndexOf("@@", StringComparison.Ordinal));
            }

            // Same rule as GetUsername, but without cutting off the folder part first. A name
            // segment with no closing '@@' makes Substring throw.
            if (fileName.IndexOf("@@2$", StringComparison.Ordinal) > -1)
            {
                userFileInfo.userName = fileName.Substring(fileName.IndexOf("@@2$", StringComparison.Ordinal) + 4);
                userFileInfo.userName = userFileInfo.userName.Substring(0, userFileInfo.userName.IndexOf("@@", StringComparison.Ordinal));

            }
            
            // The '53$' segment holds 'customer!user'. For '@@53$12-34!7@@', customerNumber is
            // '12-34' and userNumber is '7'. Without '!', both stay empty.
            if (fileName.IndexOf("@@53$", StringComparison.Ordinal) > -1)
            {
                var tempStr = fileName.Substring(fileName.IndexOf("@@53$", StringComparison.Ordinal) + 5);
                tempStr = tempStr.Substring(0, tempStr.IndexOf("@@", StringComparison.Ordinal));

                if (tempStr.IndexOf("!", StringComparison.Ordinal) > -1)
                {
                    userFileInfo.customerNumber = tempStr.Substring(0, tempStr.IndexOf("!", StringComparison.Ordinal));
                    userFileInfo.userNumber = tempStr.Substring(tempStr.IndexOf("!", StringComparison.Ordinal) + 1);
                }
            }

            return userFileInfo;
        }

        /// <summary>
        /// Anzeigen des Dialogfensters zur Eingabe der E-Mail-Daten
        /// </summary>
        /// <param name="ownerHandle">Handle des aufrufenden Programms</param>
        /// <param name="activateEMailChannel">true = E-Mail-Channel im ValreRiaSync aktivieren</param>
        /// <param name="showProviderData">true = vorgegebene Daten (abhängig von E-Mail-Adresse ggf. ausfüllen)</param>
        /// <returns>true, wenn der Dialog bestätigt wurde</returns>
        internal static bool ShowEMailSettingsDialog(int ownerHandle = 0, bool activateEMailChannel = false, bool showProviderData = false)
        {
            // Loads the dialog from the DeSync* settings and shows it modally. Only when the user
            // confirms does it write every field back, rename the own picture files to carry the
            // new address, and recompute ProviderChecked.
            var emailSettingsDialog = new EMailSettingsWindow();

            emailSettingsDialog.EMailAddress = ValreRiaIni.DeSyncYourEMailAdress;

            // The account name appears as the Exchange name only when it differs from both the
            // address and the empty string. On save, an empty Exchange name is stored as the
            // address, so the two rules round-trip.
            if (!(new[] {emailSettingsDialog.EMailAddress, ""}).Contains(ValreRiaIni.DeSyncYourAccountName))
                emailSettingsDialog.ExchangeName = ValreRiaIni.DeSyncYourAccountName;

            emailSettingsDialog.ShowKnownProviderData = showProviderData;
            emailSettingsDialog.Password = ValreRiaIni.DeSyncYourAccountPassword;
            emailSettingsDialog.UseExchange = ValreRiaIni.DeSyncUseExchange;

            emailSettingsDialog.IMAPServer = ValreRiaIni.DeSyncYourPOPServer;
            emailSettingsDialog.IMAPPort = ValreRiaIni.DeSyncPortPOP3;
            emailSettingsDialog.IMAPName = ValreRiaIni.DeSyncYourIMAPName;
            emailSettingsDialog.IMAPEncryption = ValreRiaIni.DeSyncIMAPSSL;

            emailSettingsDialog.SMTPServer = ValreRiaIni.DeSyncYourSMTPServer;
            emailSettingsDialog.SMTPPort = ValreRiaIni.DeSyncPortSMTP;
            emailSettingsDialog.SMTPName = ValreRiaIni.DeSyncYourSMTPName;
            emailSettingsDialog.SMTPEncryption = ValreRiaIni.DeSyncSSL;

            // WindowInteropHelper gives the WPF window a Win32 owner, keeping it above the calling
            // window identified by its handle. A handle of 0 means the dialog has no owner.
            if (ownerHandle != 0)
                new System.Windows.Interop.WindowInteropHelper(emailSettingsDialog).Owner = new IntPtr(ownerHandle);

            var result = emailSettingsDialog.ShowDialog();

            if (result == true)
            {
                ValreRiaIni.DeSyncYourEMailAdress = emailSettingsDialog.EMailAddress;
                    
                ValreRiaIni.DeSyncYourAccountName = String.IsNullOrEmpty(emailSettingsDialog.ExchangeName)
                                                  ? emailSettingsDialog.EMailAddress
                                                  : emailSettingsDialog.ExchangeName;
                
                ValreRiaIni.DeSyncYourAccountPassword = emailSettingsDialog.Password;
                ValreRiaIni.DeSyncUseExchange = emailSettingsDialog.UseExchange;

                ValreRiaIni.DeSyncYourPOPServer = emailSettingsDialog.IMAPServer;
                ValreRiaIni.DeSyncPortPOP3 = emailSettingsDialog.IMAPPort;
                ValreRiaIni.DeSyncYourIMAPName = emailSettingsDialog.IMAPName;
                ValreRiaIni.DeSyncIMAPSSL = emailSettingsDialog.IMAPEncryption;

                ValreRiaIni.DeSyncYourSMTPServer = emailSettingsDialog.SMTPServer;
                ValreRiaIni.DeSyncPortSMTP = emailSettingsDialog.SMTPPort;
                ValreRiaIni.DeSyncYourSMTPName = emailSettingsDialog.SMTPName;
                ValreRiaIni.DeSyncSSL = emailSettingsDialog.SMTPEncryption;

                // The own picture and its user name are looked up after the settings are saved.
                // With no own picture, GetUsername returns empty and the whole rename block is
                // skipped.
                var searchForOwnImage = OptionsHelper.SearchForOwnUserPicture();
                var username = OptionsHelper.GetUsername(searchForOwnImage);

                var email = ValreRiaIni.DeSyncYourEMailAdress;

                if (searchForOwnImage != "")
                {
                    // SetUserEMail writes the new .uml file before the rename loop. That file
                    // carries the owner marker of the picture it was named after, so
                    // AllOwnUserFiles picks it up and renames it with the others.
                    OptionsHelper.SetUserEMail(searchForOwnImage, username, emailSettingsDialog.EMailAddress);

                    var imageFiles = OptionsHelper.GetUserFileWithExtension(username, OptionsHelper.UserFileExtensions.AllOwnUserFiles);
                    if (imageFiles.Count > 0)
                    {
                        foreach (var imageFile in imageFiles)
                        {
                            string newFileName;

                            // An empty address segment '1$@@' gets the saved address inserted. A
                            // name that already starts with '1$' has everything up to its first
                            // '@@' replaced: '1$old@@2$Anna@@…' becomes '1$new@@2$Anna@@…'.
                            if (imageFile.IndexOf("1$@@", StringComparison.Ordinal) > -1)
                                newFileName = imageFile.Replace("1$@@", "1$" + email + "@@");
                            else if (imageFile.Substring(imageFile.LastIndexOf("\\", StringComparison.Ordinal) + 1, 2) == "1$")
                                newFileName = imageFile.Substring(0, imageFile.LastIndexOf("\\", StringComparison.Ordinal) + 1) + "1$" + email + imageFile.Substring(imageFile.IndexOf("@@", StringComparison.Ordinal));
                            else
                                newFileName = imageFile.Substring(0, imageFile.LastIndexOf("\\", StringComparison.Ordinal)) + "1$" + email + "@@" + imageFile.Substring(imageFile.LastIndexOf("\\", StringComparison.Ordinal));


                            // Names are compared without regard to case, so an unchanged address
                            // causes no move. An existing file at the target name is deleted first
                            // so the move does not collide with it.
                            if (newFileName.ToLower() != imageFile.ToLower())
                            {
                                if (File.Exists(newFileName))
                                {
                                    FileSystemHelper.LoggedFileDelete(newFileName, $"DTSL.{nameof(OptionsHelper)}.{nameof(ShowEMailSettingsDialog)}", "");
                                }
                                FileSystemHelper.LoggedFileMove(imageFile, newFileName, $"DTSL.{nameof(OptionsHelper)}.{nameof(ShowEMailSettingsDialog)}", "");
                            }
                        }
                    }
                }

                // ProviderChecked becomes true only when all of these hold: the address contains
                // '@', the password is non-empty, and either Exchange is used or both servers are
                // filled with ports in 0..65535. For example, IMAP port 993 with SMTP port 70000
                // gives false unless UseExchange is set.
                ValreRiaIni.ProviderChecked = (email.Contains("@") && (emailSettingsDialog.Password != "") &&
                                              (emailSettingsDialog.UseExchange ||
                                               ((emailSettingsDialog.IMAPServer != "") &&
                                                (emailSettingsDialog.IMAPPort >= 0) && (emailSettingsDialog.IMAPPort <= 65535) &&
                                                (emailSettingsDialog.SMTPServer != "") &&
                                                ((emailSettingsDialog.SMTPPort >= 0) && (emailSettingsDialog.SMTPPort <= 65535)))));
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rückgabe des korrigierten Nutzernamens (keine Sonderzeichen!)
        /// </summary>
        /// <param name="userName">der zu korriegerende Username</param>
        /// <returns>der korrigierte Username</returns>
        internal static String GetCorrectedUserName(String userName)
        {
            // Null or empty input is returned as it is, so null stays null.
            if (string.IsNullOrEmpty(userName))
                return userName;

            // First removes forbidden characters. Then the loop repeats PoolPattern removal and
            // collapses '@@' to '@' until the length stops changing, because one pass can create a
            // new match: '@@@@' becomes '@@' after the first pass and '@' after the second. Every
            // changing pass only shortens the string, so the loop ends.
            var remplacedUserName = Common.IllegalUsernameCharSet.Replace(userName, "");
            int oldLength;

            do
            {
                oldLength = remplacedUserName.Length;
                remplacedUserName = Common.PoolPattern.Replace(remplacedUserName, "" ).Replace("@@", "@");
            } while (remplacedUserName.Length != oldLength);

            // Start and end patterns are trimmed once, after the repeated cleanup.
            remplacedUserName = Common.IllegalUsernameStartPattern.Replace(remplacedUserName, "");
            remplacedUserName = Common.IllegalUsernameEndPattern.Replace(remplacedUserName, "");

            // A name starting with a digit gets a leading 'D', so '7Anna' becomes 'D7Anna'. A name
            // that ended up empty stays empty.
            if (remplacedUserName != "" &&
                Common.IsNumeric(remplacedUserName.Substring(0, 1)))
                remplacedUserName = "D" + remplacedUserName;

            return remplacedUserName;
        }

        /// <summary>
        /// Rückgabe des Zeichens, das ein angeklickter Key besitzt
        /// </summary>
        /// <param name="key">der geklickte Key</param>
        /// <returns>das Zeichen, das der Key darstellen soll</returns>
        internal static char GetCharFromKey(System.Windows.Input.Key key)
        {
            // A space is the result for keys that produce no character.
            char ch = ' ';

            // Converts the WPF Key into a Win32 virtual key and captures the current keyboard
            // state, so held modifiers such as Shift take part in the translation.
            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            byte[] keyboardState = new byte[256];
            OptionsHelper.GetKeyboardState(keyboardState);

            var scanCode = OptionsHelper.MapVirtualKey(virtualKey, (int)OptionsHelper.MapType.MAPVK_VK_TO_VSC);
            // Capacity 2 is passed as the buffer size. At most two characters can be written, and
            // only the first is used.
            StringBuilder stringBuilder = new StringBuilder(2);

            int result = OptionsHelper.ToUnicode((uint)virtualKey, (uint)scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            // -1 (dead key) and 0 keep the space. A result of 1, or any larger count, returns the
            // first character from the buffer.
            switch (result)
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }
            return ch;
        }


        /// <summary>
        /// Neues Bild auf die entsprechende Datei eines Benutzers anwenden
        /// </summary>
        /// <param name="picturePath">der Pfad des neuen Bildes</param>
        /// <returns>der neue PNG/BMP/JPG-Dateiname (mit Pfad)</returns>
        internal static string SetNewPicture(string picturePath)
        {
            // Reuses the speaker data parsed from the current own picture name, so the new file
            // keeps the address, name and numbers. With no own picture, all of these are empty.
            // The password is passed empty and isOwner true, so the result carries the
            // '98$ownuser' marker.
            var searchForOwnImage = OptionsHelper.SearchForOwnUserPicture();
            var userFileInfos = GetUserFileInfo(searchForOwnImage);

            //Bild dekodieren und vom _dnsclip-Ordner auswählbar setzen
            var imageFile = SetDeSyncSclipImage(picturePath, userFileInfos.UserEMail, userFileInfos.userName, userFileInfos.customerNumber, userFileInfos.userNumber, "", true, 0);

            return imageFile;
        }

        /// <summary>
        /// Auswahl eines neuen Bildes für den eigenen Benutzer
        /// </summary>
        /// <param name="processingKeyEvent">die zu prüfende Eigenschaft</param>
        /// <param name="ownerWindowHandle">das Handle des Los- u. Zielfensters</param>
        internal static void SetPictureEvent(ProcessingKeyDel processingKeyEvent, int ownerWindowHandle)
        {
            var preDialog = new System.Windows.Forms.OpenFileDialog();
            preDialog.Filter = "JPG Files (*.jpg)|*.jpg|PNG Files (*.png)|*.png|Bitmap Files (*.bmp)|*.bmp";
            preDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            // The dialog runs inside WithoutFolderCheck, so folder checking is paused only while
            // the modal dialog is open and is resumed even if ShowDialog throws. The path returned
            // by SetNewPicture is not used here.
            if (WithoutFolderCheck(processingKeyEvent, () => preDialog.ShowDialog(new FakeIWin32Window(ownerWindowHandle)) == System.Windows.Forms.DialogResult.OK))
            {
                SetNewPicture(preDialog.FileName);
            }
        }

        /// <summary>
        /// drehen des Bildes wenn dies notwendig ist.
        /// </summary>
        /// <param name="fileName"></param>  
        internal static string RotateImge(String fileName)
        {
            // No rotation is the default, for pictures without an orientation tag or with value 1.
            RotateFlipType rotatenecessary = RotateFlipType.RotateNoneFlipNone;

            var image = System.Drawing.Image.FromFile(fileName);

            PropertyItem[] propItems = image.PropertyItems;

            foreach (PropertyItem propItem in propItems)
            {
                if (propItem.Id == 0X112) //Die EXIF-Orientierung ist unter dem Tag 0x0112 gespeichert.
                {
                    // Reads the orientation value as Int16 from the first two bytes. Each value
                    // from 2 to 8 maps to the RotateFlip that brings the pixels upright; for
                    // example, 6 becomes Rotate90FlipNone, a 90-degree clockwise turn.
                    switch (BitConverter.ToInt16(propItem.Value, 0))
                    {
                        case 1:
                            rotatenecessary = RotateFlipType.RotateNoneFlipNone;
                            break;
                        case 2:
                            rotatenecessary = RotateFlipType.RotateNoneFlipX;
                            break;
                        case 3:
                            rotatenecessary = RotateFlipType.Rotate180FlipNone;
                            break;
                        case 4:
                            rotatenecessary = RotateFlipType.Rotate180FlipX;
                            break;
                        case 5:
                            rotatenecessary = RotateFlipType.Rotate90FlipX;
                            break;
                        case 6:
                            rotatenecessary = RotateFlipType.Rotate90FlipNone;
                            break;
                        case 7:
                            rotatenecessary = RotateFlipType.Rotate270FlipX;
                            break;
                        case 8:
                            rotatenecessary = RotateFlipType.Rotate270FlipNone;
                            break;
                        default:
                            rotatenecessary = RotateFlipType.RotateNoneFlipNone;
                            break;
                    }
                    // After rotating, the orientation tag is removed so viewers do not rotate the
                    // picture again. The image is saved as JPEG under a '-save' name beside the
                    // original. It is disposed so GDI+ releases the lock it holds on the file
                    // opened by FromFile, and only then is the original deleted and the copy moved
                    // into its place.
                    if (rotatenecessary != RotateFlipType.RotateNoneFlipNone)
                    {
                        image.RotateFlip(rotatenecessary);
                        image.RemovePropertyItem(0X112); // EXIF Orientation, 0X112
                     
                        var filenamesave= fileName.Substring(0, fileName.LastIndexOf(".")) + "-save" + fileName.Substring(fileName.LastIndexOf("."));

                        image.Save(filenamesave, ImageFormat.Jpeg);
                        image.Dispose();
                        FileSystemHelper.LoggedFileDelete(fileName, $"DTSL.{nameof(OptionsHelper)}.{nameof(RotateImge)}", "");
                        FileSystemHelper.LoggedFileMove(filenamesave, fileName, $"DTSL.{nameof(OptionsHelper)}.{nameof(RotateImge)}", "");
                    }
                }
            }
            // Returns the same path in every case; after a rotation, the rotated content sits
            // under the original name.
            image.Dispose();
            return fileName;  
        }

        /// <summary>
        /// Vorhandenen Benutzer (Schreibkraft) mit FENBETEC-Kunden- und Benutzerdaten anmelden
        /// </summary>
        /// <param name="processingKeyEvent">die zu prüfende Eigenschaft</param>
        /// <param name="ownerWindowHandle">das Handle des Los- u. Zielfensters</param>
        /// <param name="userName">der Name des Users per default den alten verwenden</param>
        /// <returns>true, wenn ein Bild ausgewählt wurde</returns>
        internal static bool ChooseOwnerImage(ProcessingKeyDel processingKeyEvent, int ownerWindowHandle, string userName="", string fenbetecCustomerNumber="", string fenbetecUserNumber="", string fenbetecUserPassword="") 
        {
            var preDialog = new System.Windows.Forms.OpenFileDialog();
            preDialog.Filter = "JPG Files (*.jpg)|*.jpg|PNG Files (*.png)|*.png|Bitmap Files (*.bmp)|*.bmp";
            preDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            preDialog.Title = Localization.ucOptionTabFENBETECUser.DialogHeaderChooseOwnImage;

            // Cancel returns false without touching any file. OK hands the chosen file to
            // SetOwnerImage.
            if (false == WithoutFolderCheck(processingKeyEvent, () => preDialog.ShowDialog(new FakeIWin32Window(ownerWindowHandle)) == System.Windows.Forms.DialogResult.OK))
            {
                return false;
            }

            SetOwnerImage(preDialog.FileName, userName, fenbetecCustomerNumber, fenbetecUserNumber, fenbetecUserPassword);

            return true;
        }


        /// <summary>
        /// Vorhandenen Benutzer (Schreibkraft) mit FENBETEC-Kunden- und Benutzerdaten anmelden.
        /// Das neu ausgewählte Bild wird dem Schreibkraft-FENBETEC-Login zugeordnet.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="userName">der Name des Users per default den alten verwenden</param>
        /// <param name="fenbetecCustomerNumber"></param>
        /// <param name="fenbetecUserNumber"></param>
        /// <param name="fenbetecUserPassword"></param>
        /// <returns>der neue Bild-Dateiname (inkl. Pfad)</returns>
        internal static string SetOwnerImage(string fileName, string userName = "", string fenbetecCustomerNumber = "", string fenbetecUserNumber = "", string fenbetecUserPassword = "")
        {
            //*****eigenes Bild fertigstellen
            File.SetAttributes(fileName, FileAttributes.Normal);

            string imageFile;
            // An existing own picture supplies the address, name and numbers. Only when there is
            // none do the non-empty arguments fill them in, so with an existing own picture the
            // userName and number arguments are ignored, though the password is still passed on.
            var searchForOwnImage = OptionsHelper.SearchForOwnUserPicture();
            var userFileInfo = GetUserFileInfo(searchForOwnImage);

            if (searchForOwnImage == "")
            {
                if (userName != "")
                    userFileInfo.userName = userName;
                if (fenbetecCustomerNumber != "")
                    userFileInfo.customerNumber = fenbetecCustomerNumber;
                if (fenbetecUserNumber != "")
                    userFileInfo.userNumber = fenbetecUserNumber;
            }

            //Erst eventuell gesetztes Bild entfernen und Bild dekodieren und am Dict.Name setzen
            imageFile = SetDeSyncSclipImage(fileName, userFileInfo.UserEMail, userFileInfo.userName, userFileInfo.customerNumber, userFileInfo.userNumber, fenbetecUserPassword, true, 0);

            return imageFile;
        }

        /// <summary>
        /// Mitteilungsbild setzen auf eine neue Datei eines Benutzers
        /// </summary>
        /// <param name="userName">der Name des Benutzers</param>
        /// <param name="customerNumber">die Kundennummer</param>
        /// <param name="userNumber">die Benutzernummer</param>
        /// <param name="lTree">der Index des Baums (Mehrstrom)</param>
        /// <returns>der neue PNG/JPG-Dateiname (mit Pfad)</returns>
        internal static string SetDeSyncSclipImage(string picturePath, string userEMail, string userName, string customerNumber, string userNumber, string fenbetecUserPassword, bool isOwner, int lTree, int iChannel = 0)
        {
            // Takes the bare file name and its lower-cased extension including the dot:
            // 'C:\p\Me.JPG' gives '.jpg'. A name without a dot keeps the whole name as its
            // "extension".
            var picName = picturePath;
            if (picName.IndexOf("\\", StringComparison.Ordinal) > -1)
                picName = picName.Substring(picName.LastIndexOf("\\", StringComparison.Ordinal) + 1);

            var fileExt = picName;

            if (fileExt.IndexOf(".", StringComparison.Ordinal) > -1)
                fileExt = fileExt.ToLower().Substring(fileExt.LastIndexOf("."));

            // playerInfo fills the '51$' segment. ownerInfo adds the '98$ownuser' marker that
            // SearchForOwnUserPicture and AllOwnUserFiles look for.
            var playerInfo = (IsPlayer) ? "1" : "0";
            var ownerInfo = (isOwner) ? "@@98$ownuser" : "";

            var pFenbeTecCustomerUserInfo = "";
            // The '53$' segment is filled only when both numbers are given. Characters that
            // disturb file names become '-', and the two parts are joined with '!': '12/34' and
            // '7' give '12-34!7'. Otherwise the segment stays empty.
            if ((customerNumber != "") && (userNumber != ""))
            {
                customerNumber = customerNumber.Replace("/", "-");
                customerNumber = customerNumber.Replace(".", "-");
                customerNumber = customerNumber.Replace(",", "-");
                customerNumber = customerNumber.Replace(":", "-");
                customerNumber = customerNumber.Replace("\\", "-");

                pFenbeTecCustomerUserInfo = ReplaceCustomerNumberChars(customerNumber) + "!" + userNumber;
            }

            // The name is a fixed sequence of '$'-tagged segments joined by '@@': address after
            // '1$', user after '2$', numbers after '53$', a timestamp after '9$', then the
            // optional owner marker and a trailing '@@' before the extension. GetUserFileInfo and
            // GetUsername parse it back by these markers, so a field value containing '@@' shifts
            // every segment after it.
            var imageFileName = "1$" + userEMail + "@@2$" + userName + "@@50$@@51$" + playerInfo + "@@52$0@@53$" + pFenbeTecCustomerUserInfo + "@@58$1@@60$0" + 
                                "@@9$" + DateTime.Now.ToString("yymmddHHMMss") + ownerInfo + "@@" + fileExt;

            var syncPath = Path.Combine(ValreRiaIni.LocalBasePath, "_dnsclip");
            // CreateDirectory does nothing if the folder already exists, so this is safe on every
            // call.
            Directory.CreateDirectory(syncPath);

            // Fixed here from the full new name and returned unchanged at the end, even when the
            // copy below is skipped.
            var finalImagePath = Path.Combine(syncPath, imageFileName);

            var jsonFile = "";
            var textFile = "";
            var htmlFile = "";
            var pdfFile = "";
            var oldImageFile = "";          

            //wenn es nicht das eigene ValreRiaSync-Bild, oder eine neue (mit dem export) kommende ValreRiaSync-Bild ist: kompletten Datensatz löschen
            if (picturePath.IndexOf("@@9$", StringComparison.Ordinal) == -1 || picturePath.ToLower().IndexOf("_dnsclip", StringComparison.Ordinal) == -1)
            {
                //wenn nicht contactuser(-online).jpg, nicht das alte (schwarz-weiße) ValreRiaSync-Foto "Schreibkraft"
                if (picturePath.ToLower().IndexOf("contactuser.jpg", StringComparison.Ordinal) == -1 && picturePath.IndexOf("Fotorahmen_87x112.png", StringComparison.OrdinalIgnoreCase) == -1)                  
                {
                    //zuerst das alte ValreRiaSync-Bild bestimmen (UML-Datei  belassen bzw. eigene .uml-Datei)
                    var tempFiles = Directory.EnumerateFiles(syncPath, "*@@2$" + userName + "@@*@@98$ownuser@@*.*")
                        .Where(s => s.ToLower().EndsWith(".jpg") || 
                                    s.ToLower().EndsWith(".png") ||
                                    s.ToLower().EndsWith(".bmp"));

                    // The search looks first for this user's own picture, which carries
                    // '98$ownuser'. If there is none, it looks for the user's picture carrying
                    // '60$0'. Only jpg, png and bmp count, without regard to case.
                    var tempFilesList = tempFiles.ToList();
                    if (tempFilesList.Count == 0)
                    {
                        tempFiles = Directory.EnumerateFiles(syncPath, "*@@2$" + userName + "@@*@@60$0@@*.*")
                            .Where(s => s.ToLower().EndsWith(".jpg") ||
                                        s.ToLower().EndsWith(".png") ||
                                        s.ToLower().EndsWith(".bmp"));
                        tempFilesList = tempFiles.ToList();
                    }

                    if (tempFilesList.Count > 0)
                        oldImageFile = tempFilesList.First();

                    // If an old picture was found, its name without extension selects all files
                    // that share that stem, such as 'X@@.jpg' and 'X@@.uml'. Otherwise files are
                    // chosen by user name, or by the '1$' address prefix when the name is empty or
                    // '---'.
                    if (oldImageFile != "")
                    {
                        oldImageFile = oldImageFile.Substring(oldImageFile.LastIndexOf("\\")+1);
                        
                        oldImageFile = oldImageFile.Substring(0, oldImageFile.LastIndexOf("."));

                        tempFiles = Directory.EnumerateFiles(syncPath, oldImageFile + ".*");
                    }
                    //sonst anhand des Sprechers bestimmen
                    else if (userName != "" && userName != "---")
                        tempFiles = Directory.EnumerateFiles(syncPath, "*2$" + userName + "@@*@@*.*");
                    else
                        tempFiles = Directory.EnumerateFiles(syncPath, "1$" + userEMail + "@@*@@*.*");

            
                    // From here on, oldImageFile is reused to hold the .usr companion rather than
                    // the picture name.
                    oldImageFile = "";
                    tempFilesList = tempFiles.ToList();

                    if (tempFilesList.Count > 0)
                        foreach (var tempFile in tempFilesList)
                        {
                            // Every matching file except the .usr, .uml, .uer, .upt and .udd
                            // companions is deleted. A failed delete shows a message box and the
                            // loop continues. Companions are remembered one per extension, with
                            // the last one enumerated winning, so they can be moved next to the
                            // new picture.
                            if (File.Exists(tempFile) && !tempFile.ToLower().EndsWith(".usr") && !tempFile.ToLower().EndsWith(".uml") &&
                                !tempFile.ToLower().EndsWith(".uer") && !tempFile.ToLower().EndsWith(".upt") && !tempFile.ToLower().EndsWith(".udd"))
                            {
                                try
                                {
                                    FileSystemHelper.LoggedFileDelete(tempFile, $"DTSL.{nameof(OptionsHelper)}.{nameof(SetDeSyncSclipImage)}", "");
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show("SetImage Delete error: " + ex.Message + " with file " + tempFile);
                                }
                            }
                            else
                                if (tempFile.ToLower().EndsWith(".usr"))
                                    oldImageFile = tempFile;
                                else
                                    if (tempFile.ToLower().EndsWith(".uml"))
                                        textFile = tempFile;
                                    else
                                        if (tempFile.ToLower().EndsWith(".udd"))
                                            jsonFile = tempFile;
                                        else
                                            if (tempFile.ToLower().EndsWith(".uer"))
                                                htmlFile = tempFile;
                                            else
                                                if (tempFile.ToLower().EndsWith(".upt"))
                                                    pdfFile = tempFile;
                        }
                }
            }
            // Copying happens only if the target name is absent and the source path does not
            // already contain that name. Applying the same stored picture again therefore changes
            // nothing.
            if (!File.Exists(syncPath + "\\" + imageFileName))
            {
                if (picturePath.ToLower().IndexOf(imageFileName.ToLower()) == -1)
                {
                    // If _dnsclip already holds files with the source's stem, each of them is
                    // copied under the new stem and keeps its own extension: 'Old@@.jpg' and
                    // 'Old@@.uml' become 'New@@.jpg' and 'New@@.uml'. File.Copy without overwrite
                    // throws if one of these targets already exists.
                    string picNameWithoutExt = picturePath.Substring(0, picturePath.LastIndexOf("."));
                    picNameWithoutExt = picNameWithoutExt.Substring(picNameWithoutExt.LastIndexOf("\\") + 1);

                    var tempFiles = Directory.EnumerateFiles(syncPath, picNameWithoutExt + ".*");
                    var tempFilesList = tempFiles.ToList();

                    if (tempFilesList.Count > 0)
                    {
                        imageFileName = imageFileName.Substring(0, imageFileName.LastIndexOf("."));
                        foreach (var tempfile in tempFilesList)
                        {
                            var tempFileExt = tempfile.Substring(tempfile.LastIndexOf("."));

                            File.Copy(tempfile, syncPath + "\\" + imageFileName + tempFileExt);
                        }

                    }
                    else
                    {
                        //PNG oder JPG-Datei
                        File.Copy(picturePath, syncPath + "\\" + imageFileName);
                        // After the picture is copied, the new name is cut at its last dot, so
                        // each remembered companion is moved under the same stem with its own
                        // extension. Each move passes its own tag, '1' to '5', to LoggedFileMove.
                        imageFileName = imageFileName.Substring(0, imageFileName.LastIndexOf("."));
                        //ensprechend UML und USR mitkopieren
                        if (oldImageFile != "")
                        {
                            string oldImageExt = oldImageFile.Substring(oldImageFile.LastIndexOf("."));
                            FileSystemHelper.LoggedFileMove(oldImageFile, syncPath + "\\" + imageFileName + oldImageExt, $"DTSL.{nameof(OptionsHelper)}.{nameof(SetDeSyncSclipImage)}", "1");
                        }
                        if (jsonFile != "")
                        {
                            string jsonFileExt = jsonFile.Substring(jsonFile.LastIndexOf("."));
                            FileSystemHelper.LoggedFileMove(jsonFile, syncPath + "\\" + imageFileName + jsonFileExt, $"DTSL.{nameof(OptionsHelper)}.{nameof(SetDeSyncSclipImage)}", "3");
                        }
                        if (textFile != "")
                        {
                            string textFileExt = textFile.Substring(textFile.LastIndexOf("."));
                            FileSystemHelper.LoggedFileMove(textFile, syncPath + "\\" + imageFileName + textFileExt, $"DTSL.{nameof(OptionsHelper)}.{nameof(SetDeSyncSclipImage)}", "2");
                        }
                        if (htmlFile != "")
                        {
                            string textFileExt = htmlFile.Substring(htmlFile.LastIndexOf("."));
                            FileSystemHelper.LoggedFileMove(htmlFile, syncPath + "\\" + imageFileName + textFileExt, $"DTSL.{nameof(OptionsHelper)}.{nameof(SetDeSyncSclipImage)}", "4");
                        }
                        if (pdfFile != "")
                        {
                            string textFileExt = pdfFile.Substring(pdfFile.LastIndexOf("."));
                            FileSystemHelper.LoggedFileMove(pdfFile, syncPath + "\\" + imageFileName + textFileExt, $"DTSL.{nameof(OptionsHelper)}.{nameof(SetDeSyncSclipImage)}", "5");
                        }
                    }
                }
            }

            return finalImagePath;
        }

        /// <summary>
        /// Abonnierte Produkte erkennen
        /// </summary>
        /// <returns>die Produktzeile (ValreRia | ValreRiaPlayer | Dragon) </returns>
        internal static String GetAboProducts()
        {
            // Reads ValreRiaIni.IsPlayer directly, not the cached IsPlayer property.
            string sRet = "";
            string sChiffre = ValreRiaIni.ChiffreID;
            int iProducts = ValreRiaIni.SubscribedProducts;
            var bIsPlayer = ValreRiaIni.IsPlayer;

            // Tests the same bits as eStoreProducts, and the order decides the text. The player
            // bit 1 and recorder bit 2 come first, bit 4 only if the recorder text is not set yet,
            // and the web bits 8 and 16 only if nothing matched. For example, a recorder with 6
            // (2|4) shows only the recorder text, and a player with 2 shows the no-subscription
            // text.
            if (bIsPlayer && (iProducts & 1) == 1)                     //ValreRia Player
                sRet = Localization.ucOptionTabFENBETECUser.AboTypeDNPlayer;

            if (!bIsPlayer && (iProducts & 2) == 2)                    //ValreRia Recorder
                sRet = Localization.ucOptionTabFENBETECUser.AboTypeDNRecorder;

            if (!bIsPlayer && sRet == "" && (iProducts & 4) == 4)      //Recorder u. Dragon
                sRet = Localization.ucOptionTabFENBETECUser.AboTypeDNRecorder + " - " + Localization.ucOptionTabFENBETECUser.AboTypeDragonNaturallySpeaking;
            
            if (sRet == "")
            {
                if (bIsPlayer && (iProducts & 8) == 8) //ValreRia Web Player
                    sRet = Localization.ucOptionTabFENBETECUser.AboTypeDNPlayer;
                if (!bIsPlayer && (iProducts & 16) == 16)//ValreRia Web Recorder
                    sRet = Localization.ucOptionTabFENBETECUser.AboTypeDNRecorder;
            }
            
            if (sRet == "")
                sRet = Localization.ucOptionTabFENBETECUser.AboTypeNoAbonnement;

            return sRet;
        }

        /// <summary>
        /// Ersetzen der in Dateinamen störenden Zeichen der Kundennummer durch "-"
        /// </summary>
        /// <param name="customerNumber"></param>
        /// <returns>CustomerNumber</returns>
        internal static string ReplaceCustomerNumberChars(string customerNumber)
        {
            // Each '/', '.', ',', ':' and backslash becomes '-', so '12.345/6' gives '12-345-6'.
            // Other characters, including '!' and '@', pass through unchanged.
            customerNumber = customerNumber.Replace("/", "-");
            customerNumber = customerNumber.Replace(".", "-");
            customerNumber = customerNumber.Replace(",", "-");
            customerNumber = customerNumber.Replace(":", "-");
            customerNumber = customerNumber.Replace("\\", "-");
            
            return customerNumber;
        }

        /// <summary>
        /// Externen, scharfgeschalteten Benutzer anlegen und anmelden
        /// </summary>
        /// <param name="userName">der gewünschte Name des Benutzers</param>
        /// <param name="userImage">das Bild des Benutzers</param>
        /// <param name="fenbetecCustomer">Kundennummer im DRMO-Format</param>
        /// <param name="fenbetecUserNumber">Benutzernummer im DRMO-Format</param>
        /// <param name="fenbetecPassword">FENBETEC-Password</param>
        /// <param name="subScription">1 oder 0 (Umschaltung für Aboabfrage)</param>
        internal static string CreateExternOwnSclipUser(string userName, string userImage, string fenbetecCustomer, string fenbetecUserNumber, string fenbetecPassword, int subScription)
        {
            // ret stays empty unless a picture is created, and that happens only without the
            // DNOffice and DNOfficeBasis central flags.
            var ret = "";
            var customerUserID = "";
            
            var email = ValreRiaIni.DeSyncYourEMailAdress;

            // The ID is built only if a name or both numbers are given. A non-numeric user number
            // is dropped, and the ID becomes 'customer!user' only if both numbers remain: customer
            // '12/3' with user '45' gives '12-3!45', while user 'x7' gives an empty ID.
            if (userName != "" || ((fenbetecCustomer != "") && (fenbetecUserNumber != "")))
            {
                if (!Common.IsNumeric(fenbetecUserNumber))
                    fenbetecUserNumber = "";

                fenbetecCustomer = ReplaceCustomerNumberChars(fenbetecCustomer);

                if ((fenbetecCustomer != "") && (fenbetecUserNumber != ""))
                    customerUserID = fenbetecCustomer + "!" + fenbetecUserNumber;
                else
                    customerUserID = "";
            }

            var centralProducts = (CentralFENBETECStoreProducts)ValreRiaIni.SubscribedCentralProducts;
            
            // The default name is applied after the ID step, so that step still sees the caller's
            // empty name.
            if (userName == "")
                userName = "Schreibkraft";

            if (!centralProducts.HasFlag(CentralFENBETECStoreProducts.DNOffice) &&
                !centralProducts.HasFlag(CentralFENBETECStoreProducts.DNOfficeBasis))
            {
                // Uses the same segment layout as SetDeSyncSclipImage, but with '51$1' fixed, no
                // '60$' segment, the owner marker, and always a .jpg extension.
                var ownName = "1$" + email + "@@2$" + userName + "@@50$@@51$1@@52$0@@53$" + customerUserID + "@@58$1@@9$" + DateTime.Now.ToString("yymmddHHMMss") + "@@98$ownuser@@.jpg";

                var localPath = ValreRiaIni.LocalBasePath;
                localPath = Path.Combine(localPath, "_dnsclip");

                IEnumerable<string> filesEnumerable;

                // On a fresh installation the folder does not exist yet; it is created below.
                if (!Directory.Exists(localPath))
                    filesEnumerable = new string[0];
                else if (customerUserID == "")
                    filesEnumerable = Directory.EnumerateFiles(localPath, "1$*@@98$ownuser@@*.*").Where(s => s.ToLower().EndsWith(".jpg") || 
                                                                                                          s.ToLower().EndsWith(".png") || 
                                                                                                          s.ToLower().EndsWith(".bmp"));
                else
                    filesEnumerable = Directory.EnumerateFiles(localPath, "*53$" + customerUserID + "@@*@@98$ownuser@@*.*").Where(s => s.ToLower().EndsWith(".jpg") || 
                                                                                                                                   s.ToLower().EndsWith(".png") || 
                                                                                                                                   s.ToLower().EndsWith(".bmp"));
                // With no ID, any own picture starting with '1$' matches. With an ID, only an own
                // picture whose '53$' segment starts with that ID matches. Only jpg, png and bmp
                // count.
                var files = filesEnumerable.ToList();

                // When none matches, every file with the owner marker, companions included, is
                // deleted, so afterwards only the file created below carries it.
                if (files.Count == 0 && Directory.Exists(localPath))
                {
                    //keine passende eigene Bilddatei: alle bisherigen eigenen Dateien entfernen
                    files = Directory.EnumerateFiles(localPath, "*@@98$ownuser@@*.*").ToList();

                    if (files.Count > 0)
                        foreach (var file in files)
                        {
                            FileSystemHelper.LoggedFileDelete(file, $"DTSL.{nameof(OptionsHelper)}.{nameof(CreateExternOwnSclipUser)}", "1");
                        }
                }

                // Searches LocalBasePath itself, not _dnsclip, for names containing the user name
                // and '#+#'. The info file is created only if none is found and _dnsclip is still
                // absent, in which case the folder is created here as well.
                files = Directory.EnumerateFiles(ValreRiaIni.LocalBasePath, "*" + userName + "*#+#*").ToList();
                
                if (files.Count == 0 && !Directory.Exists(localPath))
                {
                    Directory.CreateDirectory(localPath);
                    CreateDeSyncInfoFile(localPath, userName, true);
                }
                
                // Without a usable image, a silhouette is copied once from the program's dpb
                // folder into _dnsclip and then copied again under ownName.
                if (userImage == "" || !File.Exists(userImage))
                {
                    var anonPic = Path.Combine(localPath, "silhouette - untagged.jpg");
                    if (!File.Exists(anonPic))
                    {
                        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb", "silhouette - untagged.jpg"), anonPic); 
                    }
                    if (File.Exists(anonPic))
                    {
                        File.Copy(anonPic, Path.Combine(localPath, ownName));
                    }
                }
                else
                {
                    // With an image, any file already under ownName is deleted first, because
                    // File.Copy without overwrite would throw on it.
                    if (File.Exists(Path.Combine(localPath, ownName)))
                    {
                        FileSystemHelper.LoggedFileDelete(Path.Combine(localPath, ownName), $"DTSL.{nameof(OptionsHelper)}.{nameof(CreateExternOwnSclipUser)}", "2");
                    }

                    File.Copy(userImage, Path.Combine(localPath, ownName));

                    var oldPNGFile = Path.Combine(localPath, ownName);

                    if (File.Exists(oldPNGFile))
                    {
                        FileSystemHelper.LoggedFileMove(oldPNGFile, Path.Combine(localPath, ownName), $"DTSL.{nameof(OptionsHelper)}.{nameof(CreateExternOwnSclipUser)}", "");
                    }
                }

                if (ownName.ToLower().EndsWith(".png"))
                    ret = Helper.ConvertBitmapToJPG(Path.Combine(localPath, ownName));
                else
                    ret = Path.Combine(localPath, ownName);
            }
            
            // Login steps run only when a customer/user ID was built. TitleCheck and TitleCheck2
            // are cleared first.
            if (customerUserID != "")
            {//wenn Kundennummer und Benutzernummer vorhanden-> Schreibkraft anmelden
                ValreRiaIni.TitleCheck = "";
                ValreRiaIni.TitleCheck2 = "";

                // Without the central flags, the subscription value is stored. If a password is
                // given, talnevansync.exe runs twice: first in 're' mode with name, picture path,
                // address and numbers, then in 'w' mode with the credentials joined by '#@#'. In
                // between, ret is replaced by the own picture found on disk at that moment.
                if (!centralProducts.HasFlag(CentralFENBETECStoreProducts.DNOffice) && 
                    !centralProducts.HasFlag(CentralFENBETECStoreProducts.DNOfficeBasis))
                {
                    ValreRiaIni.SubscribedProducts = subScription;
                    if ((fenbetecCustomer != "") && (fenbetecUserNumber != "") && (fenbetecPassword != ""))
                    {
                        CallTalneVanSync("re \"" + userName + "\" \"" + ret + "\" \"" + email + "\" \"" + ret + "\" \"1\" \"1\" \"0\" \"" + 
                                           fenbetecCustomer + "\" \"" + fenbetecUserNumber + "\" \"" + fenbetecPassword + "\" \"1\"");
                    }

                    ret = SearchForOwnUserPicture();

                    if ((fenbetecCustomer != "") && (fenbetecUserNumber != "") && (fenbetecPassword != ""))
                    {
                        CallTalneVanSync("w \"" + ret + "#@#" + fenbetecUserNumber + "#@#" + fenbetecPassword + "#@#" + fenbetecCustomer + "\" \"1\" \"0\" \"0\"");
                    }
                }
                else
                {
                    // With a central flag, the user number and password are packed into the
                    // registration code stored in CentralFENBETECRegistrationCode. No picture is
                    // made and no process is started, so ret stays empty.
                    var registrationCode = new FENBETECRegistrationDataV0(Convert.ToInt32(fenbetecUserNumber), fenbetecPassword);
                    ValreRiaIni.CentralFENBETECRegistrationCode = registrationCode.ToIniValue();
                }

                // If the path with '@@58$1@@' does not exist but the same name with an empty '58$'
                // segment does, that variant is returned.
                if (ret.IndexOf("@@58$1@@") > -1 && !File.Exists(ret) && File.Exists(ret.Replace("@@58$1@@", "@@58$@@")))
                    ret = ret.Replace("@@58$1@@", "@@58$@@");
            }
            return ret;
        }

        /// <summary>
        /// Aufruf vom TalneVanSync
        /// </summary>
        /// <param name="progParamter"></param>
        internal static void CallTalneVanSync(string progParamter)
        {
            // Runs only if dpb\talnevansync.exe exists under the application folder; otherwise the
            // call does nothing and returns at once.
            string progPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "dpb", "talnevansync.exe");
            if (System.IO.File.Exists(progPath))
            {

                var anotherTouchSyncRunning = Process.GetProcessesByName("TalneVanSync");
                // Waits with no timeout for every running TalneVanSync to end, polling every 250
                // ms; this blocks the calling thread.
                while (anotherTouchSyncRunning.Length>0) //Warten bis es frei ist und die Abfrage dann schicken
                {   
                    System.Threading.Thread.Sleep(250);
                    anotherTouchSyncRunning = Process.GetProcessesByName("TalneVanSync");
                }
                Process TalneVanSyncProc = new Process();
                TalneVanSyncProc.StartInfo.FileName = progPath;
                // The argument is prefixed with '/mode:', so 're "Anna" …' becomes '/mode:re
                // "Anna" …'. Quoting each value is left to the caller.
                TalneVanSyncProc.StartInfo.Arguments = "/mode:" + progParamter;
                TalneVanSyncProc.Start();

                // After the start, it waits again until no TalneVanSync process remains,
                // including the one just started.
                anotherTouchSyncRunning = Process.GetProcessesByName("TalneVanSync");
                while (anotherTouchSyncRunning.Length > 0) //Auf Ende nötig
                {
                    System.Threading.Thread.Sleep(250);
                    anotherTouchSyncRunning = Process.GetProcessesByName("TalneVanSync");
                }
            }
        }

        /// <summary>
        /// Erzeuge DeSync-Infofile im DeSync-Verzeichnis des aktuellen Benutzers
        /// </summary>
        /// <param name="filePath">der Verzeichnispfad</param>
        /// <param name="folderName">der Name der Infodatei (Username)</param>
        /// <param name="withTimestamp">entfernt (als .!ds) im Namen mit Zeitstempel versehen bzw. permanent erstellen</param>
        internal static void CreateDeSyncInfoFile(string filePath, string folderName, bool withTimestamp = false)
        {
            var infoFilename = "";

            if (!filePath.EndsWith("\\"))
                filePath = filePath + "\\";

            //bestehende Datei löschen
            var existInfoFiles = Directory.EnumerateFiles(filePath, folderName + "^*.!ds");
            // Collects existing info files named folderName + '^' + anything + '.!ds'. They are
            // deleted only in timestamp mode.
            var existInfoFilesList = existInfoFiles.ToList();

            if (withTimestamp == true)
            {//mit Zeitstempel anlegen
                if (existInfoFilesList.Count > 0)
                    foreach (var existInfoFile in existInfoFilesList)
                    {
                        FileSystemHelper.LoggedFileDelete(existInfoFile, $"DTSL.{nameof(OptionsHelper)}.{nameof(CreateDeSyncInfoFile)}", "");
                    }

                // The stamp is the seconds since the Unix epoch, taken from the UTC time of
                // GetSystemTimeAsDate. That time has no milliseconds, so the value is whole,
                // giving a name such as 'Anna^1700000000.!ds'.
                var date = new DateTime(1970, 1, 1);
                
                infoFilename = filePath + folderName + "^" + (GetSystemTimeAsDate() - date).TotalSeconds + ".!ds";
            }
            else
            { //ohne Zeitstempel - nur wenn Datei nicht bereits ist!
                // Without a stamp, a fixed name is used and an existing file is left as it is.
                // Stamped files from earlier calls are not removed in this mode.
                infoFilename = filePath + folderName + ".!ds";
                
                if (File.Exists(infoFilename))
                    infoFilename = "";
            }
            if (infoFilename != "")
            {
                // The file's content is a single empty line.
                string[] content = {""};
                
                File.WriteAllLines(infoFilename, content);
            }
        }

        /// <summary>
        /// Rückgabe eines Datum/Zeit abhägigen von der Systemzeit
        /// </summary>
        /// <returns></returns>
        internal static DateTime GetSystemTimeAsDate()
        {
            var dtTimeDate = DateTime.Now;
            SYSTEMTIME systemtime;
            systemtime = new SYSTEMTIME();

            // GetSystemTime reports UTC, so the result is a UTC time whose Kind is Unspecified,
            // and milliseconds are dropped. The DateTime.Now value set above is always
            // overwritten.
            GetSystemTime(ref systemtime);
            dtTimeDate = new DateTime(systemtime.wYear, systemtime.wMonth, systemtime.wDay,
                                                  systemtime.wHour, systemtime.wMinute, systemtime.wSecond);

            return dtTimeDate;
        }

        /// <summary>
        /// Erfassen der .NET-Device-Liste entsprechend des gewünschten Device (Capture | Render)
        /// </summary>
        /// <param name="comboBox">das entsprechende Combobox-Objekt</param>
        /// <param name="selectedDevice">die Anzeige der aktiven Karte</param>
        /// <param name="processingKeyEvent">die zu prüfende Eigenschaft</param>
        /// <param name="onlyGetNumber">true = Nur Rückgabe des Card-Id, False = Auswahl der Auswahl innerhalb der wavInGrd / wavOutGrid</param>
        /// <param name="instrList"></param>
        /// <returns>die Nummer der gewählten Karte (bzw. -1 bei Fehler)</returns> 
        internal static int CheckCaptureRenderDeviceList(ComboBox comboBox, string selectedDevice, ProcessingKeyDel processingKeyEvent, bool onlyGetNumber = false, bool instrList = false)
        {
            int retNumber = 0;
            var windowsDevice = "";

            // An empty combo box returns 0 and leaves Capture and Render untouched.
            if (comboBox.Items.Count > 0)
            {    
                //ermitteln ob englische oder deutsche Version verwendet wird für Standartkarte bestimmen
                var investSelectedDevice = selectedDevice.ToLower();

                // A stored name equal to the English default name, or containing the German one,
                // is replaced by the last combo entry; the default device is taken to be listed
                // last.
                if (investSelectedDevice == OptionsHelper.StandardAudioDeviceEnglish)
                    selectedDevice = comboBox.Items[comboBox.Items.Count - 1].ToString();
                else
                    if (selectedDevice.ToLower().IndexOf(OptionsHelper.StandardAudioDeviceGerman) > -1)
                        selectedDevice = comboBox.Items[comboBox.Items.Count - 1].ToString();

                //Evaluation ob vorhandenes Device
                var startDevice = -1;
                var defaultDevice = 0;
                var comboItemExistCount = 0;
                // Scans until the first exact name match (or substring match when instrList is
                // true), or until the first entry containing the localized standard-device text.
                // For items [A, B, Standard] with 'C' stored, the scan stops at index 2 with
                // comboItemExistCount 2 and startDevice -1. The method then returns -1 and selects
                // the standard entry, with no message. An earlier standard entry also stops the
                // scan: [Standard, A] with 'A' stored selects index 0.
                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    //  Device vorhanden 
                    if ((comboBox.Items[i].ToString() == selectedDevice) || ((comboBox.Items[i].ToString().ToLower().IndexOf(selectedDevice.ToLower()) > -1) && instrList))
                    {
                        //Standart Device ist der erste Treffer
                        if (selectedDevice.ToLower().IndexOf(Localization.ucOptionTabRecorder.CheckStandardCaptureRenderDevice.ToLower()) > -1)
                        {
                            startDevice = -1;
                            defaultDevice = i;
                            break;
                        }
                        startDevice = i;
                        break;
                    }
                    //Vergleich ob Standart Device vorhanden ist
                    if (comboBox.Items[i].ToString().ToLower().IndexOf(Localization.ucOptionTabRecorder.CheckStandardCaptureRenderDevice.ToLower()) > -1)
                    {
                        defaultDevice = i;
                        break;
                    }
                    comboItemExistCount = comboItemExistCount + 1;
                }

                if (selectedDevice != "")
                {                  
                    // Only when every entry was passed, meaning no match and no standard entry, is
                    // the first entry stored as Capture or Render and a message shown. The choice
                    // between Capture and Render depends on whether the combo box name contains
                    // 'capture'. The capture message is skipped for the player, and the message
                    // runs inside WithoutFolderCheck.
                    if (comboItemExistCount >= comboBox.Items.Count) //keines der Devices (mehr) vorhanden 
                    {
                        startDevice = defaultDevice;
                        if (comboBox.Name.ToLower().IndexOf("capture") > -1 )
                        {
                            ValreRiaIni.Capture = comboBox.Items[startDevice].ToString();
                            if (IsPlayer == false)
                            {
                               WithoutFolderCheck(processingKeyEvent, () => MessageWindow.ShowMessage(Helper.GetWindowHandle(comboBox),
                                                                                                      string.Format(Localization.ucOptionTabRecorder.ErrCaptureDeviceMessage_1Param, selectedDevice),
                                                                                                      Localization.ucOptionTabRecorder.ErrCaptureDeviceTitle,
                                                                                                      false, MessageWindow.MainButtons.OK, null, System.Windows.TextAlignment.Justify));
                            }
                        }
                        else
                        {
                            ValreRiaIni.Render = comboBox.Items[startDevice].ToString();
                            WithoutFolderCheck(processingKeyEvent, () => MessageWindow.ShowMessage(Helper.GetWindowHandle(comboBox),
                                                                                                   string.Format(Localization.ucOptionTabPlayer.ErrRenderDeviceMessage_1Param, selectedDevice),
                                                                                                   Localization.ucOptionTabPlayer.ErrRenderDeviceTitle,
                                                                                                   false, MessageWindow.MainButtons.OK, null, System.Windows.TextAlignment.Justify));
                        }
                    }
                    else
                        if (startDevice != -1) //gefundenes Device
                        {
                            windowsDevice = comboBox.Items[startDevice].ToString();
                            // Device names are cut to 31 characters before they are stored, so a
                            // 40-character name keeps only its first 31.
                            if (windowsDevice.Length > 31)
                                windowsDevice = windowsDevice.Substring(0, 31);
                            if (comboBox.Name.ToLower().IndexOf("capture") > -1)
                                ValreRiaIni.Capture = windowsDevice;
                            else
                                ValreRiaIni.Render = windowsDevice;
                        }
                }
                else 
                    startDevice = defaultDevice; //keine Auswahl vorhanden
                 

                // Returns the found index, or -1 when the standard entry was used. An empty stored
                // name returns defaultDevice. Only after this is -1 mapped to the standard entry
                // for selection and storage.
                retNumber = startDevice;
                if (startDevice == -1) //Setze Standard
                    startDevice = defaultDevice;

                // With onlyGetNumber the combo box selection is left alone, but Capture or Render
                // is still written below.
                if (!onlyGetNumber)
                    comboBox.SelectedIndex = startDevice;

                windowsDevice = comboBox.Items[startDevice].ToString(); 
                if (windowsDevice.Length > 31)
                    windowsDevice = windowsDevice.Substring(0, 31);

                if (comboBox.Name.ToLower().IndexOf("capture") > -1)
                    ValreRiaIni.Capture = windowsDevice;
                else
                    ValreRiaIni.Render = windowsDevice;
            }

            return retNumber;
        }

        /// <summary>
        /// Aktivieren der Stereo-(Konferenz-)einstellungen
        /// </summary>
        internal static void ActivateStereoConferenceMode()
        {
            // Saves RecFormat, ConferenceRecord as 1/0, and ConferenceSplitingTime into one
            // string, for example 'previous RecFormat=2 ConferenceRecord=0
            // ConferenceSplitingTime=30'. RevertStereoConferenceMode parses exactly this layout,
            // with ConferenceSplitingTime last. Calling this twice without reverting saves the
            // conference values themselves as "previous".
            ValreRiaIni.StereoConferenceMode = $"previous RecFormat={ValreRiaIni.RecFormat} ConferenceRecord={(ValreRiaIni.ConferenceRecord ? "1" : "0")} ConferenceSplitingTime={ValreRiaIni.ConferenceSplitingTime}";
            ValreRiaIni.RecFormat = 4;
            ValreRiaIni.ConferenceRecord = true;
            ValreRiaIni.ConferenceSplitingTime = "59";
        }

        /// <summary>
        /// Bisherige Stereo-(Konferenz-)einstellungen zurücknehmen
        /// </summary>
        internal static void RevertStereoConferenceMode()
        {
            string stereoConferenceMode = ValreRiaIni.StereoConferenceMode;
            // A stored value that does not start with 'previous ' just gets cleared below.
            if (stereoConferenceMode.StartsWith("previous ", StringComparison.OrdinalIgnoreCase))
            {
                stereoConferenceMode = stereoConferenceMode.Substring(9);
                // Each pass trims the string and tests its head. ConferenceSplitingTime takes the
                // whole rest and ends the loop, which is why it must come last. The other two keys
                // are consumed by Cut, which moves past their values.
                while ((stereoConferenceMode = stereoConferenceMode.Trim()).Length > 0)
                {
                    if (stereoConferenceMode.StartsWith("ConferenceSplitingTime=", StringComparison.OrdinalIgnoreCase))
                    {
                        ValreRiaIni.ConferenceSplitingTime = stereoConferenceMode.Substring(23);
                        break;
                    }
                    if (stereoConferenceMode.StartsWith("ConferenceRecord=", StringComparison.OrdinalIgnoreCase))
                    {
                        ValreRiaIni.ConferenceRecord = ValreRiaIni.ParseBoolValue(Cut(17));
                    }
                    else if (stereoConferenceMode.StartsWith("RecFormat=", StringComparison.OrdinalIgnoreCase) &&
                             int.TryParse(Cut(10), out var recFormat))
                    {
                        ValreRiaIni.RecFormat = recFormat;
                    }
                }
            }
            // The saved string is cleared in every case, so a second revert does nothing.
            ValreRiaIni.StereoConferenceMode = "";
            
            // local helper method... uses StereoConferenceMode as closure, which must be initialized correctly prior to each call...
            string Cut(int startIndex)
            {
                // Drops the key prefix and returns the text up to the next space. The rest,
                // starting at that space, stays in stereoConferenceMode for the next trim. For
                // 'RecFormat=2 ConferenceRecord=0', Cut(10) returns '2' and leaves '
                // ConferenceRecord=0'. The value must be followed by a space, which the layout
                // guarantees for every key except the last one.
                stereoConferenceMode = stereoConferenceMode.Substring(startIndex);
                int splitIndex = stereoConferenceMode.IndexOf(' ');
                string cut = stereoConferenceMode.Substring(0, splitIndex == -1 ? stereoConferenceMode.Length : splitIndex);

                stereoConferenceMode = stereoConferenceMode.Substring(splitIndex);
                
                return cut;
            }                    
        }

        /// <summary>
        /// Reads Datpath from the 64-bit view of HKEY_CURRENT_USER. Any failure, including a
        /// missing key or value, is caught, written to the console, and gives an empty string.
        /// </summary>
        internal static string GetSELVOLIODatPath()
        {
            string datPath = "";

            try
            {
                var registryKeyHiveLocalMachine64 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Registry64);
                var key = registryKeyHiveLocalMachine64.OpenSubKey(@"SOFTWARE\SELVOLIO\SELVOLIO\Global");
                var value = key.GetValue("Datpath");
                datPath = value.ToString();
            }

            catch
            {
                System.Console.WriteLine("Fehler beim Lesen der Registry!");
            }

            return datPath;
        }

        /// <summary>
        /// Pauses folder checking through the delegate, runs the action, and resumes in finally, so
        /// an exception in the action cannot leave checking switched off. A null action returns
        /// without touching the delegate.
        /// </summary>
        internal static void WithoutFolderCheck(ProcessingKeyDel processingKeyEvent, Action action)
        {
            if (action == null)
                return;

            var pauseWholeTime = PauseFolderCheck(processingKeyEvent);
            try
            {
                action();
            }
            finally
            {
                ResumeFolderCheck(processingKeyEvent, pauseWholeTime);
            }
        }

        /// <summary>
        /// Same pattern as the Action overload, returning the expression's result. A null
        /// expression gives default(T) without touching the delegate.
        /// </summary>
        internal static T WithoutFolderCheck<T>(ProcessingKeyDel processingKeyEvent, Func<T> expression)
        {
            if (expression == null)
                return default(T);

            var pauseWholeTime = PauseFolderCheck(processingKeyEvent);
            try
            {
                return expression();
            }
            finally
            {
                ResumeFolderCheck(processingKeyEvent, pauseWholeTime);
            }
        }

        /// <summary>
        /// Asks the delegate to set FolderCheckEnabled to false. Returns true only when the
        /// delegate returns a boxed true; a null delegate or any other result gives false.
        /// </summary>
        internal static bool PauseFolderCheck(ProcessingKeyDel processingKeyEvent)
        {
            return (processingKeyEvent?.Invoke(ProcessingDNWFKeys.FolderCheckEnabled, false) as bool? == true);
        }

        /// <summary>
        /// Turns checking back on only when butOnlyIfTrue is true. A pause the delegate did not
        /// confirm is therefore not undone, while direct callers that use the default resume
        /// unconditionally.
        /// </summary>
        internal static void ResumeFolderCheck(ProcessingKeyDel processingKeyEvent, bool butOnlyIfTrue = true)
        {
            if (butOnlyIfTrue && processingKeyEvent != null)
            {
                processingKeyEvent(ProcessingDNWFKeys.FolderCheckEnabled, true);
            }
        }
    }
}
