/*
 * Builds folder trees for import devices, keeps the device list in an XML file under roaming
 * application data, and prepares imports by decrypting .cip files, converting audio to WAV and
 * writing metadata into the result. LoadImportDeviceInfo reads or creates the list and turns each
 * entry into a root node via ScanFolder, which adds two folder levels through
 * AddFilesAndFolderRecursive; Add-, Remove- and SaveImportDeviceInfo edit and persist it.
 * AddDictationInfos pairs each output file with its source by position, collects fields from DSS
 * properties, an XML sidecar, an ini file or RIFF chunks, and hands them to WriteDInfoToFile.
 * FolderNodes and directoryExceptions are the shared static state.
 */
using ValreRia.Core;
using ValreRia.Core.SoundConvert;
using ValreRia.Core.SoundConvert.Misc;
using ValreRia.Import;
using RalviDor.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RalviDor
{
    /// <summary>
    /// Static helper that holds the tree node types as nested classes, so callers name them
    /// ImportHelper.FolderNode and ImportHelper.FileNode; apart from FolderNodes it keeps no state
    /// between calls.
    /// </summary>
    public static class ImportHelper
    {
        #region Variables
        /// <summary>
        /// Used only by SetExternMobileDevice: an empty setting is padded to this count minus one
        /// ('0' characters) before a single device flag is placed into it.
        /// </summary>
        private const int MAX_MOBILE_DEVICES = 999;
        /// <summary>
        /// Written by SetExternMobileDevice as the prefix in front of "-" of the stored flag
        /// string; GetExternMobileDevice skips everything before the dash when reading.
        /// </summary>
        private const int MAX_MB_DV_NOW = 17;
        /// <summary>
        /// Subfolder names skipped at both scan levels in AddFilesAndFolderRecursive. Names are
        /// compared after dir.Name.ToLower(), so every entry here must be written in lower case or
        /// it never matches.
        /// </summary>
        private static List<string> directoryExceptions = new List<string>() { "system volume information", "system", "dssmoverportable" };
        #endregion
        #region Properties
        /// <summary>
        /// Fixed tag passed to DebugFile.SetDebugText by AddImportDeviceInfo; the setter discards
        /// any value, so the tag cannot be changed.
        /// </summary>
        private static string debugName
        {
            get { return "ImportHelper"; }
            set { }
        }
        #endregion

        #region Methodes
        /// <summary>
        /// Managed view of one RIFF chunk header: a four-character name followed by a 32-bit body
        /// length, packed without padding. Marshal.SizeOf of this struct is the number of bytes the
        /// WAV loops in AddDictationInfos read per header, and RawDeserialize turns those bytes
        /// back into the struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TChunk
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public char[] ChunkName;  // ACHTUNG - ist hier naemlcih ein Char-Array statt eines String
            /// <summary>
            /// Length of the chunk body that follows the header; the WAV loops add it to the body
            /// start to find the next header.
            /// </summary>
            public Int32 lChunksize;
        }

        /// <summary>
        /// Appends characters from index 0 until the next one is NUL. The first character is
        /// appended before any test, so it is always taken, e.g. {'d','a','t','a','\0'} gives
        /// "data" after four appends.
        /// </summary>
        internal static string CharToString(char[] chrArray)
        {
            string s1 = "";
            int i = 0;
            do
            {
                s1 += chrArray[i].ToString();
                i++;
            } while (
                chrArray[i] != '\x0000'   // = 0
            );
            return s1;
        }

        /// <summary>
        /// Copies the first Marshal.SizeOf(anytype) bytes into an unmanaged buffer, marshals them
        /// into a boxed instance of anytype and frees the buffer. An array shorter than the struct
        /// gives null; the 1024-byte buffer used by AddDictationInfos is always long enough for a
        /// TChunk.
        /// </summary>
        internal static Object RawDeserialize(byte[] rawdatas, Type anytype)
        {
            int rawsize = Marshal.SizeOf(anytype);
            if (rawsize > rawdatas.Length)
                return null;
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.Copy(rawdatas, 0, buffer, rawsize);
            Object retobj = Marshal.PtrToStructure(buffer, anytype);
            Marshal.FreeHGlobal(buffer);
            return retobj;
        }

        /// <summary>
        /// Reads at most buffer.Length bytes of a chunk body into the start of buffer and seeks
        /// past the rest, leaving the stream at the end of the body. Example: chunkSize 1500 reads
        /// 1024 bytes and seeks 476 further; a negative size reads nothing and does not seek. Bytes
        /// past the amount read keep whatever an earlier read left there, which is why callers cut
        /// the text at the first NUL.
        /// </summary>
        private static int ReadChunkData(Stream stream, byte[] buffer, int chunkSize)
        {
            int count = Math.Min(Math.Max(chunkSize, 0), buffer.Length);
            int read = stream.Read(buffer, 0, count);
            if (chunkSize > count)
                stream.Seek(chunkSize - count, SeekOrigin.Current);
            return read;
        }

        /// <summary>
        /// Walks every subdirectory level of path, with no depth limit, into a tree of
        /// DirectoryItem objects whose Items hold the next level; files are not listed. A path that
        /// does not exist gives an empty collection, while exceptions from GetDirectories are not
        /// caught here and reach the caller.
        /// </summary>
        public static ObservableCollection<Item> GetItems(string path)
        {
            ObservableCollection<Item> collection = new ObservableCollection<Item>();
            if (Directory.Exists(path))
            {
                DirectoryInfo d = new DirectoryInfo(path);
                foreach (DirectoryInfo di in d.GetDirectories())
                {
                    DirectoryItem item =
                        new DirectoryItem
                        {
                            Name = di.Name,
                            Path = di.FullName,
                            Items = GetItems(di.FullName)
                        };
                    collection.Add(item);
                }
            }

            return collection;
        }

        /// <summary>
        /// Replaced by each LoadImportDeviceInfo call and returned from it; being static, the last
        /// loaded list is shared by all callers.
        /// </summary>
        private static ObservableCollection<FolderNode> FolderNodes { get; set; }

        /// <summary>
        /// Builds the root node of one import device and fills its subfolders. An existing
        /// devicePath gives a node with FolderInfo, dates, drive text and ID; any other path,
        /// including placeholders such as "" or "#opendevicelist#", gives a node with only names,
        /// flags and the raw path. AddFilesAndFolderRecursive then adds children to that same node
        /// object, so returning folderStructure returns the filled tree.
        /// </summary>
        public static FolderNode ScanFolder(string deviceName, string hiddenName, string toolTipText, string devicePath, List<string> extensionList, bool deviceVisible, bool isManuell)
        {
            // Passed to AddFilesAndFolderRecursive as maxDepth, which compares it against
            // rekursiveDepth starting at 0.
            int depth = 3;
            int rekursiveDepth = 0;

            FolderNode folderStructure = new FolderNode();
            FolderNode root = new FolderNode();

            // Hidden names containing this marker in any letter case get a depth of 10 instead of
            // 3.
            if (hiddenName.ToLower().IndexOf("speechair") > -1)
                depth = 10;

            try
            {
                // FolderInfo is set only in this branch, and AddFilesAndFolderRecursive enumerates
                // subfolders through FolderInfo, so only roots with an existing path can get
                // children.
                if (!string.IsNullOrEmpty(devicePath) && System.IO.Directory.Exists(devicePath))
                {
                    DirectoryInfo dInfo = new DirectoryInfo(devicePath);
                    // ShowFolderPath shows the drive root in parentheses, e.g. "(C:\)", except for
                    // the backup device, whose drive is not shown.
                    root = new FolderNode
                    {
                        Children = new ObservableCollection<SystemNodeBase>(),
                        Name = deviceName,
                        HiddenName = hiddenName,
                        TooltipText = toolTipText,
                        ParentDevice = deviceName,
                        IsVisible = deviceVisible,
                        IsManuell = isManuell,
                        FolderInfo = dInfo,
                        FolderPath = dInfo.FullName,
                        ShowFolderPath = hiddenName != "DeviceImportBackupDevice" ? "(" + dInfo.Root + ")" : "",
                        ExtensionList = extensionList,
                        DateCreated = dInfo.CreationTime,
                        DateModified = dInfo.LastWriteTime,
                        ID = dInfo.GetHashCode()
                    };
                }
                else
                {
                    // FolderPath keeps the value as given, so the "#opendevicelist#" placeholder
                    // survives and LoadImportDeviceInfo can find the manual-add entry by it.
                    root = new FolderNode
                    {
                        Children = new ObservableCollection<SystemNodeBase>(),
                        Name = deviceName,
                        FolderPath = devicePath,
                        ParentDevice = deviceName,
                        HiddenName = hiddenName,
                        TooltipText = toolTipText,
                        IsVisible = deviceVisible,
                        IsManuell = isManuell,
                        ShowFolderPath = "",
                        ExtensionList = extensionList
                    };
                }
            }
            catch
            {
                // An exception while reading the directory, e.g. from CreationTime or Root, falls
                // back to the same minimal node as the non-existing path, so the device stays in
                // the list without disk details.
                root = new FolderNode
                {
                    Children = new ObservableCollection<SystemNodeBase>(),
                    Name = deviceName,
                    FolderPath = devicePath,
                    ParentDevice = deviceName,
                    HiddenName = hiddenName,
                    TooltipText = toolTipText,
                    IsVisible = deviceVisible,
                    IsManuell = isManuell,
                    ShowFolderPath = "",
                    ExtensionList = extensionList
                };
            }
            folderStructure = root;
            // Children are added into folderStructure.Children in place; the returned reference is
            // the same object, so folderStructure already holds the result.
            FolderNode folderStructureComplete = AddFilesAndFolderRecursive(folderStructure, deviceName, extensionList, rekursiveDepth, depth);
            return folderStructure;
        }

        /// <summary>
        /// Lists the files directly inside devicePath whose lower-cased extension appears in a
        /// semicolon-separated list such as ".wav;.dss"; entries need the leading dot and lower
        /// case. A missing or empty path gives an empty collection and subfolders are not searched.
        /// </summary>
        public static ObservableCollection<FileNode> ScanFiles(string hiddenName, string devicePath, string extensionList)
        {
            ObservableCollection<FileNode> returnFiles = new ObservableCollection<FileNode>();

            if (!string.IsNullOrEmpty(devicePath) && System.IO.Directory.Exists(devicePath))
            {
                string[] extensions;
                // A list without ';' becomes a single entry. A trailing ';' adds an empty entry,
                // which then matches files that have no extension, since FileInfo.Extension is ""
                // for them.
                if (extensionList.IndexOf(';') > -1)
                    extensions = extensionList.Split(';').ToArray();
                else
                    extensions = new string[] { extensionList };
                DirectoryInfo dInfo = new DirectoryInfo(devicePath);
                // string[].Contains is an exact, case-sensitive comparison, so only the file side
                // is lower-cased and the list must already be lower case.
                IList<FileInfo> fi = dInfo.GetFiles().Where(f => extensions.Contains(f.Extension.ToLower())).ToList();
                foreach (FileInfo file in fi)
                    returnFiles.Add(new ImportHelper.FileNode { Name = file.Name, HiddenName = hiddenName, FileInfo = file, DateCreated = file.CreationTime, DateModified = file.LastWriteTime, FileSize = file.Length, ID = file.GetHashCode() });
            }

            return returnFiles;
        }

        /// <summary>
        /// Adds up to two levels below folderNode: each subdirectory becomes a child, and each
        /// child gets its own subdirectories as grandchildren with empty Children. Names in
        /// directoryExceptions are skipped at both levels. Errors are swallowed at every step: an
        /// unreadable child is still added, just without grandchildren, and a failure in the outer
        /// listing keeps the children added until then. A null FolderInfo throws inside the outer
        /// try and leaves folderNode without children.
        /// </summary>
        private static FolderNode AddFilesAndFolderRecursive(FolderNode folderNode, string deviceName, List<string> extensionList, int rekursiveDepth, int maxDepth)
        {
            if (rekursiveDepth < maxDepth)
            {
                // Only this local copy changes; the two levels are built inline and the method
                // does not call itself.
                rekursiveDepth = rekursiveDepth + 1;
                if (!string.IsNullOrEmpty(folderNode.FolderPath) && System.IO.Directory.Exists(folderNode.FolderPath))
                {
                    try
                    {
                        // EnumerateDirectories lists lazily, so access errors can surface during
                        // the foreach below and are caught by the outer catch, ending the listing
                        // at that point.
                        var Dirs = folderNode.FolderInfo.EnumerateDirectories();
                        foreach (DirectoryInfo dir in Dirs)
                        {
                            try
                            {
                                // The name is lower-cased to match the lower-case entries of
                                // directoryExceptions.
                                if (!directoryExceptions.Contains(dir.Name.ToLower()))
                                {
                                    FolderNode newSubNode = new FolderNode
                                    {
                                        Children = new ObservableCollection<SystemNodeBase>(),
                                        ParentDevice = deviceName,
                                        DateCreated = dir.CreationTime,
                                        DateModified = dir.LastWriteTime,
                                        FolderInfo = dir,
                                        Name = dir.Name,
                                        FolderPath = dir.FullName,
                                        ShowFolderPath = "(" + dir.Root + ")",
                                        ExtensionList = extensionList,
                                        IsFile = false,
                                        IsFolder = true,
                                        IsVisible = true,
                                        ID = dir.GetHashCode()
                                    };
                                    try
                                    {
                                        // The directory is listed twice, once to test for any
                                        // entries and once to build the grandchildren; a failure
                                        // in either lands in the catch that leaves the child
                                        // without grandchildren.
                                        if (newSubNode.FolderInfo.EnumerateDirectories().Count() > 0)
                                        {
                                            foreach (DirectoryInfo subDir in newSubNode.FolderInfo.EnumerateDirectories())
                                            {
                                                try
                                                {
                                                    if (!directoryExceptions.Contains(subDir.Name.ToLower()))
                                                    {
                                                        // Grandchildren get an empty Children collection and
                                                        // are not expanded further by this method.
                                                        FolderNode newSubDeep = new FolderNode
                                                        {
                                                            Children = new ObservableCollection<SystemNodeBase>(),
                                                            ParentDevice = deviceName,
                                                            DateCreated = subDir.CreationTime,
                                                            DateModified = subDir.LastWriteTime,
                                                            FolderInfo = subDir,
                                                            Name = subDir.Name,
                                                            FolderPath = subDir.FullName,
                                                            ShowFolderPath = "(" + subDir.Root + ")",
                                                            ExtensionList = extensionList,
                                                            IsFile = false,
                                                            IsFolder = true,
                                                            IsVisible = true,
                                                            ID = subDir.GetHashCode()
                                                        };
                                                        newSubNode.Children.Add(newSubDeep);
                                                    }
                                                }
                                                catch
                                                {
                                                    // doh darf nix passieren!
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Unterverzeichnisse nicht lesbar, ignorieren.
                                    }
                                    // The child is added after its grandchildren are attached, and
                                    // even when listing them failed, so an unreadable folder still
                                    // shows up, empty.
                                    folderNode.Children.Add(newSubNode);
                                }
                            }
                            catch
                            {
                                // der Zugriff auf Dirs geht gründlich schief, ignorieren funktioniert.
                            }
                        }
                    }
                    catch
                    {
                        // der Zugriff auf Dirs geht gründlich schief
                        // kann man nix machen, fehler ignorieren.
                    }
                }
            }
            return folderNode;
        }

        /// <summary>
        /// Maps each input path to one output path in the same order: names ending in .cip (any
        /// case) are decrypted into LocalBasePath\_cloud\cip and replaced by the decrypted path;
        /// other entries, including null and empty ones, pass through unchanged. The decryption key
        /// comes from Encryption.Create32ByteKey applied to a constant.
        /// </summary>
        public static List<string> DecryptCipFiles(List<string> thisFiles)
        {
            List<string> returnFiles = new List<string>();
            foreach (string s in thisFiles)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.ToLower().EndsWith(".cip"))
                    {
                        // The target folder is created on demand before each .cip file is written.
                        if (!Directory.Exists(Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", "cip")))
                            Directory.CreateDirectory(Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", "cip"));
                        // Takes the text after the last backslash; with no backslash LastIndexOf
                        // gives -1, so the whole string is used.
                        string newFile = s.Substring(s.LastIndexOf("\\") + 1);
                        // Drops the last four characters, the ".cip" that EndsWith has just
                        // confirmed, e.g. "a@@7$b.wav.cip" becomes "a@@7$b.wav".
                        newFile = newFile.Substring(0, newFile.Length - 4);
                        // Names without the "@@4$" marker get "@@4$" plus the current date as
                        // dd-MM-yy inserted before every "@@7$"; a name with neither marker stays
                        // unchanged.
                        if (newFile.IndexOf("@@4$") == -1)
                        {
                            newFile = newFile.Replace("@@7$", "@@4$" + DateTime.Now.ToString("dd-MM-yy") + "@@7$");
                        }
                        newFile = @Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", "cip", newFile);

                        // An existing output file of the same name is deleted first, so the result
                        // is always a fresh decryption of s.
                        if (File.Exists(newFile))
                            File.Delete(newFile);
                        FileEncryption.DecryptFP(s, Encryption.Create32ByteKey("<CIP_KEY_PASSPHRASE>"), newFile);
                        returnFiles.Add(newFile);
                    }
                    else
                        returnFiles.Add(s);
                }
                else
                    returnFiles.Add(s);
            }
            return returnFiles;
        }

        /// <summary>
        /// geliefert wird: true -> fehlerhaft | false -> fehlerfrei
        /// </summary>
        public static bool ConvertSoundFile(string inFilename, string outFilename)
        {
            // Rückgabewert bei Fehlerfreier Umwandlung
            bool errorResult = false;
            // ErrorMessage
            string errorMsg = "";
            // DebugMode 
            int dMode = ValreRiaIni.DebugModeLong;

            // Native converter DLLs are looked up in a "dpb" folder: the assembly's own folder
            // when it is named dpb, otherwise its dpb subfolder, e.g. C:\App\app.dll leads to
            // C:\App\dpb.
            string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!"dpb".Equals(Path.GetFileName(currentPath), StringComparison.OrdinalIgnoreCase)) currentPath = Path.Combine(currentPath, "dpb");
            // Only the presence of this DLL decides whether a conversion is tried; without it the
            // method returns true (error) and shows no dialog.
            string nativeDLLPath = Path.Combine(currentPath, "ValreRia.Native.Grundig.dll");

            // The log folder under roaming application data is created up front, even when DSS
            // logging is switched off.
            string logName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "Debug");
            if (!Directory.Exists(logName))
                Directory.CreateDirectory(logName);

            // DebugModeLong equal to exactly 16 turns on the step message boxes in this method;
            // any other value, including ones that merely contain that bit, shows none.
            if (dMode == 16)
            {
                MessageBox.Show("NativeDLL: " + nativeDLLPath + " Exists: " + File.Exists(nativeDLLPath).ToString());
            }

            if (File.Exists(nativeDLLPath))
            {
                // Starts as success so that an exception in Convert, which leaves this value
                // untouched, is reported only by the catch block and not a second time by the
                // status check below.
                mmReturns mmReturn = mmReturns.MMR_SUCCESS;
                // Default converter for .dss, .ds2 and every extension without its own case, such
                // as .wav; the switch replaces it for the other formats.
                SoundFileConvert sfc = new SoundFileConvert(ConvertType.DSSTOWAV);
                FileInfo infile = new FileInfo(inFilename);

                if (dMode == 16)
                {
                    MessageBox.Show("SourceFile: " + infile.FullName);
                }

                // A missing input file skips conversion without a dialog and leaves errorResult
                // false.
                if (infile.Exists)
                {
                    TConvertProperty properties;
                    properties = new TConvertProperty();
                    // Auf 16000 SampleRate setzen
                    properties.OutSampleRate = mmSampleRate.mmsr_16000;

                    // Picks the converter type and the message shown if conversion throws.
                    // Extensions that set no message (.dvr, .df, .vmo and all others) leave
                    // errorMsg empty, so such a dialog has only the driver link, the file name and
                    // no text.
                    switch (infile.Extension.ToLower())
                    {
                        case ".mp3":
                            sfc = new SoundFileConvert(ConvertType.MP3TODSS);
                            // wenn das Flag TRUE ist wird kein OutFormat mehr berücksichtigt - WAV->WAV | MP3->WAV | WAV->DSS | MP3->DSS
                            sfc.IgnoreOutFormat = true;
                            errorMsg = Localization.ImportHelper.ErrorMessageMP3ConvertDriver;
                            break;
                        case ".dss":
                            // ConvertType.DSSTOWAV und ConvertType.DSSTOMP3 sind identisch. Hier kann auch mit einem "normalen" SoundFileConvert gearbeitet werden.
                            errorMsg = Localization.ImportHelper.ErrorMessageDSSConvertDriver;
                            break;
                        case ".ds2":
                            // ConvertType.DSSTOWAV und ConvertType.DSSTOMP3 sind identisch. Hier kann auch mit einem "normalen" SoundFileConvert gearbeitet werden.
                            errorMsg = Localization.ImportHelper.ErrorMessageDSSConvertDriver;
                            break;
                        case ".dvr":
                            // .dvr and .df share one converter type, matching GetDeviceType, which
                            // maps both to ValreRiaCDVR2WAV.
                            sfc = new SoundFileConvert(ConvertType.DVRTOWAV);
                            break;
                        case ".df":
                            sfc = new SoundFileConvert(ConvertType.DVRTOWAV);
                            break;
                        case ".vmo":
                            sfc = new SoundFileConvert(ConvertType.VMOTODSS);
                            break;
                        case ".amr":
                            sfc = new SoundFileConvert(ConvertType.AMRCONVERT);
                            errorMsg = Localization.ImportHelper.ErrorMessageAMRConvertDriver;
                            break;
                    }

                    // Zwingend zu setzen: Pfad zu den Valreriaspezifischen Native-DLLs
                    sfc.NativeDLLPath = currentPath;
                    // optional - Pfad für das Logfile zur DSS-Umwandlung - Pfad wird erzeugt falls noch nicht vorhanden.
                    sfc.DSSLogPath = logName;
                    // optional - gezogen wird aus der Ini SetDebugModeLong - BIT Zwölf.
                    sfc.DSSLogEnabled = ((ValreRiaIni.DebugModeLong & 0x00000800) == 0x00000800);

                    // notwendig - muss gesetzt werden - Wenn von ausserhalb aufgerufen zieht er sich aus den DicatNetDLL (Grundig!) nicht das gesuchte Format
                    sfc.InFileName = inFilename;
                    sfc.OutFileName = outFilename;

                    // optional - zusätzlich setzen der Ausgabefile-Eigenschaften
                    properties.OutBitsPerSample = mmBitsPerSample.mmbps_16;
                    // Together with the sample rate set above, the output is 16 kHz, 16-bit, mono
                    // PCM; the properties object is handed to the converter only after all fields
                    // are set.
                    properties.OutFormat = mmWAVEFormats.mmwf_PCM;
                    // 1-mono, 2-stereo - Grundig nicht Stereo
                    properties.OutChannels = mmChannels.mmc_Mono;

                    // wenn False - wird die OutFilename.Wav nicht mehr überschrieben - falls der existiert.
                    sfc.OverwriteOutFile = true;

                    // opt: Ausgabedatei eigenschaften
                    sfc.OutfileProperties = properties;
                    // opt - in welcher STepRate ereignet sich ein ProgEvent (0-100)
                    sfc.ProgressEventStep = 1;

                    if (dMode == 16)
                    {
                        MessageBox.Show("Convert");
                    }

                    try
                    {
                        // Convert reports failure either by a non-success status, checked below,
                        // or by an exception, handled by the catch block.
                        mmReturn = sfc.Convert();
                    }
                    catch
                    {
                        // A null detail makes ShowConvertError add the driver download link
                        // instead of a status code.
                        ShowConvertError(errorMsg, null, inFilename);
                        sfc = null;
                        errorResult = true;
                    }

                    if (dMode == 16)
                    {
                        MessageBox.Show("Convert - Return Value: " + mmReturn.ToString());
                    }

                    // A failed .dss conversion with status MMR_CONVERT_FILE shows the DSS driver
                    // message with link; every other failed status shows the generic detail text
                    // with the status name. The status is compared by its enum member name through
                    // ToString.
                    if (mmReturn != mmReturns.MMR_SUCCESS)
                    {
                        if (mmReturn.ToString() == "MMR_CONVERT_FILE" && infile.Extension.ToLower() == ".dss")
                        {
                            ShowConvertError(errorMsg, null, inFilename);
                        }
                        else
                        {
                            ShowConvertError(Localization.ImportHelper.ErrorMessageConvertDetail, mmReturn.ToString(), inFilename);
                        }
                        sfc = null;
                        errorResult = true;
                    }
                }
                sfc = null;
            }
            else
            {
                // Reached only when the native DLL is missing.
                errorResult = true;
            }
            if (dMode == 16)
            {
                MessageBox.Show("ConvertError: " + errorResult.ToString());
            }
            // true means the conversion failed or could not run; false means success or, as noted
            // above, a missing input file.
            return errorResult;
        }

        /// <summary>
        /// The message of a failed conversion: with the driver link when detail is null, else with the
        /// detail (the return code). A method of its own, so that ConvertSoundFile needs no WPF type
        /// until a message is shown (Mono has no WPF and can't compile a method that makes one).
        /// </summary>
        private static void ShowConvertError(string message, string detail, string inFilename)
        {
            // Dialog layout: title, message, two line breaks, then either the driver link or the
            // detail text, two more breaks and the input file path; the icon, the don't-show-again
            // option, the cancel button and the first-steps button are switched off.
            MessageDialog messBox = new MessageDialog();
            messBox.Title = Localization.ImportHelper.ErrorMessageConvertError;
            messBox.Message = message;
            messBox.AppendLineBreak(2);
            if (detail == null)
                messBox.AppendWebLink(Localization.ImportHelper.ErrorMessageDSSConvertLinkText, Localization.ImportHelper.ErrorMessageDSSConvertLink);
            else
                messBox.AppendText(detail);
            messBox.AppendLineBreak(2);
            messBox.AppendText(inFilename);
            messBox.ShowIconRedHat = false;
            messBox.ShowDontShowAgain = false;
            messBox.ShowCancelButton = false;
            messBox.ShowFirstStepsButton = false;
            messBox.ShowModal(0);
        }

        /// <summary>
        /// Walks sFiles in order and pairs entry z with sDictation[z], the source of that file. For
        /// each existing file with a non-null source it picks a device type, collects author,
        /// priority, file number, notes and similar fields from the source's DSS properties and XML
        /// sidecar, from an ini file or from the file's own RIFF chunks, and writes them through
        /// WriteDInfoToFile. The incoming deviceType is overwritten per file; neither ref array is
        /// reassigned.
        /// </summary>
        public static void AddDictationInfos(ImportDeviceType deviceType, ref string[] sDictation, ref string[] sFiles, ImportValues importValues)
        {
            int dMode = ValreRiaIni.DebugModeLong;
            DictationList tmpDictationInfo = new DictationList();

            string itemFileName = "";
            string itemFileExtension = "";
            string itemFileFullName = "";

            // Shared by all files of one call: each DSS source older than 1000 days gets a
            // timestamp of now plus one more second than the previous one, so several old files
            // still get distinct times.
            double seekIndex = 0;

            // Reused for every file; each WAV loop resets its name to four spaces before reading.
            TChunk tchunk;
            tchunk = new TChunk();
            // Shared 1024-byte buffer for chunk headers and bodies; longer bodies are truncated to
            // this size by ReadChunkData.
            byte[] buffer = new byte[1024];
            DateTime dFileCd = DateTime.Now;

            // Positional index into sDictation; it advances for every entry of sF, existing or
            // not, so pairing stays aligned with the original order.
            int z = 0;

            List<string> sD = new List<string>();
            sD.AddRange(sDictation);
            List<string> sF = new List<string>();
            sF.AddRange(sFiles);

            if (dMode == 16)
                MessageBox.Show("AddDictationInfos: Step 1");

            // Wav erzeugen für nicht WAV-Dateien - Damit die Infos in die Datei geschrieben werden können
            if (sF.Count > 0)
            {
                List<string> newFiles = new List<string>();

                foreach (string sDest in sF)
                {
                    if (!string.IsNullOrEmpty(sDest) && File.Exists(sDest))
                    {
                        if (dMode == 16)
                            MessageBox.Show("AddDictationInfos: Step 2");

                        FileInfo fInfo = new FileInfo(sDest);

                        // An entry may carry a second part after a \x0001 separator; that part
                        // seeds itemFileFullName, which the source path below replaces when it
                        // contains a backslash.
                        if (sDest.IndexOf('\x0001') > -1)
                        {
                            string[] arr = sDest.Split('\x0001');
                            newFiles.Add(arr[0]);
                            itemFileFullName = arr[1];
                        }

                        // Files beyond the end of sDictation, or whose source entry is null, get
                        // no metadata.
                        if (sD.Count > z)
                        {
                            if (sDictation[z] != null)
                            {
                                if (dMode == 16)
                                    MessageBox.Show("AddDictationInfos (DictationFile): " + sDictation[z]);

                                // The name variables are declared outside the loop, so a source
                                // path without a backslash, or a name without a dot, keeps the
                                // values of the previous file.
                                if (sDictation[z].IndexOf("\\") > -1)
                                    itemFileFullName = sDictation[z].Substring(sDictation[z].LastIndexOf("\\") + 1);
                                // Splits the source name at its last dot, e.g. "Meeting.dss" gives
                                // extension "dss" and base name "Meeting".
                                if (itemFileFullName.IndexOf(".") > -1)
                                {
                                    itemFileExtension = itemFileFullName.Substring(itemFileFullName.LastIndexOf(".") + 1);
                                    // nun holen wir uns den dateiname ohne Extention und ohne Pfad
                                    itemFileFullName = itemFileFullName.Substring(0, itemFileFullName.LastIndexOf("."));
                                }
                                // zu langen Dateinamen kürzen
                                if (itemFileFullName != "")
                                {
                                    // Bases over 10 characters become the first 10 plus "~." and
                                    // the extension, e.g. "LongDictationName" with "dss" becomes
                                    // "LongDictat~.dss".
                                    if (itemFileFullName.Length > 10)
                                    {
                                        itemFileFullName = itemFileFullName.Substring(0, 10) + "~." + itemFileExtension;
                                    }
                                    else
                                    {
                                        if (itemFileExtension != "")
                                            itemFileFullName = itemFileFullName + "." + itemFileExtension;
                                    }
                                }

                                // DeviceType bestimmen
                                deviceType = GetDeviceType("." + itemFileExtension);
                                if (sDest.IndexOf("\\") > -1)
                                    itemFileName = sDest.Substring(sDest.LastIndexOf("\\") + 1);

                                // Prefix order matters: "dnsnd_" and "dn{" are tested before the
                                // plain "dn" because both also start with "dn". Each refinement
                                // applies only to .wav names still classed MultiConvertSystem,
                                // e.g. "dn{x}.wav" becomes RAEDiktat and "dn123.wav" becomes
                                // Smartphones.
                                if (itemFileName.ToLower().StartsWith("dnsnd_") && itemFileName.Substring(itemFileName.Length - 4).ToLower() == ".wav" && deviceType == ImportDeviceType.MultiConvertSystem)
                                    deviceType = ImportDeviceType.iPhone;
                                else
                                {
                                    if (itemFileName.ToLower().StartsWith("dn{") && itemFileName.Substring(itemFileName.Length - 4).ToLower() == ".wav" && deviceType == ImportDeviceType.MultiConvertSystem)
                                        deviceType = ImportDeviceType.RAEDiktat;
                                    else
                                    {
                                        if (itemFileName.ToLower().StartsWith("dn") && itemFileName.Substring(itemFileName.Length - 4).ToLower() == ".wav" && deviceType == ImportDeviceType.MultiConvertSystem)
                                            deviceType = ImportDeviceType.Smartphones;
                                    }
                                }

                                // A new DictationList per file keeps fields from leaking into the
                                // next file's token.
                                tmpDictationInfo = new DictationList();

                                if (dMode == 16)
                                    MessageBox.Show("AddDictationInfos (DeviceType): " + deviceType.ToString());

                                switch (deviceType)
                                {
                                    case ImportDeviceType.ValreRiaCDVR2WAV:

                                        // For this type the only collected field is the source
                                        // file name, stored as Notes.
                                        tmpDictationInfo.Notes = sDictation[z].Substring(sDictation[z].LastIndexOf("\\") + 1);

                                        WriteDInfoToFile(sDest, tmpDictationInfo, importValues);
                                        if (File.Exists(sDictation[z]))
                                            dFileCd = File.GetCreationTime(sDictation[z]);
                                        break;

                                    // Looks for an ini file named after the source plus "amr.ini";
                                    // only a file name is built, so it is resolved against the
                                    // current directory. The section header must equal the WAV
                                    // name in lower case and brackets, e.g. "[rec1.wav]".
                                    case ImportDeviceType.Findentity:
                                        bool fileinfoSFound = false;
                                        FileInfo findentityFInfo = new FileInfo(sDictation[z]);
                                        string findentityInFileInfo = findentityFInfo.Name + "amr.ini";
                                        FileInfo findentityFileInfo = new FileInfo(findentityInFileInfo);
                                        if (findentityFileInfo.Exists)
                                        {
                                            StreamReader sr = new StreamReader(@findentityInFileInfo);
                                            string line = "";
                                            string searchText = fInfo.Name.ToLower();
                                            searchText = "[" + searchText + "]";
                                            // The outer loop stops after the matching section has
                                            // been read, through the break or through
                                            // fileinfoSFound.
                                            while ((line = sr.ReadLine()) != null && !fileinfoSFound)
                                            {
                                                line = line.ToLower();
                                                if (line == searchText)
                                                {
                                                    while ((line = sr.ReadLine()) != null)
                                                    {
                                                        // Any line containing ".amr]" ends the section, as
                                                        // it starts the next one; other lines are split at
                                                        // the first "=" into key and value.
                                                        if (line.ToLower().IndexOf(".amr]") == -1)
                                                        {
                                                            string thisKey = line.Substring(0, line.IndexOf("="));
                                                            string thisString = line.Substring(line.IndexOf("=") + 1);

                                                            // Keys are compared case-insensitively and values
                                                            // kept as written; unknown keys are ignored, and a
                                                            // repeated key overwrites the earlier value.
                                                            switch (thisKey.ToLower())
                                                            {
                                                                case "mail":
                                                                    tmpDictationInfo.SenderAdress = thisString;
                                                                    break;
                                                                case "author":
                                                                    tmpDictationInfo.AuthorName = thisString;
                                                                    break;
                                                                case "worker":
                                                                    tmpDictationInfo.Typist = thisString;
                                                                    break;
                                                                case "prior":
                                                                    tmpDictationInfo.Priority = GetPriorityCode(thisString);
                                                                    break;
                                                                case "profile":
                                                                    tmpDictationInfo.Column1 = thisString;
                                                                    break;
                                                                case "info":
                                                                    tmpDictationInfo.Notes = thisString;
                                                                    break;
                                                                case "field":
                                                                    tmpDictationInfo.File = thisString;
                                                                    break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            fileinfoSFound = true;
                                                            break;
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        WriteDInfoToFile(sDest, tmpDictationInfo, importValues);
                                        break;

                                    case ImportDeviceType.DSS:
                                        // Same dpb folder rule as in ConvertSoundFile; if the
                                        // SoundConvert DLL is missing there, nothing is written
                                        // for this file.
                                        string currentDLLPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                        if (!"dpb".Equals(Path.GetFileName(currentDLLPath), StringComparison.OrdinalIgnoreCase)) currentDLLPath = Path.Combine(currentDLLPath, "dpb");
                                        if (File.Exists(Path.Combine(currentDLLPath, "ValreRia.Native.SoundConvert.dll")))
                                        {
                                            if (dMode == 16)
                                            {
                                                MessageBox.Show("AddDictationInfos (DSS):  Step 1");
                                            }

                                            SoundFileConvert sfc = new SoundFileConvert(ConvertType.DSSTOWAV);
                                            sfc.NativeDLLPath = currentDLLPath;
                                            sfc.InFileName = sDictation[z];
                                            // Reads the properties of the source DSS file, not of
                                            // the converted WAV.
                                            sfc.advanced.GetSoundFileProperties();

                                            if (sfc.advanced.FileProperties != null)
                                            {
                                                // Authors longer than three characters that start
                                                // with "dpm" or "ds", or are "dict", are treated as
                                                // generic device names: when the remainder parses as
                                                // an integer the author is not set, otherwise the
                                                // full text is kept, and "dict" clears it. Example:
                                                // "DS12" leaves AuthorName untouched, "DSAB" sets
                                                // "DSAB". Empty authors and authors of up to three
                                                // characters are copied as they are.
                                                if (sfc.advanced.FileProperties.Author != "" && sfc.advanced.FileProperties.Author.Length > 3)
                                                {
                                                    if (sfc.advanced.FileProperties.Author.Substring(0, 3).ToLower() != "dpm" && sfc.advanced.FileProperties.Author.Substring(0, 2).ToLower() != "ds" && sfc.advanced.FileProperties.Author.Trim().ToLower() != "dict")
                                                        tmpDictationInfo.AuthorName = sfc.advanced.FileProperties.Author;
                                                    else
                                                    {
                                                        int positionAuthorName = 0;
                                                        if (sfc.advanced.FileProperties.Author.Substring(0, 3).ToLower() == "dpm")
                                                            positionAuthorName = 3;
                                                        else if (sfc.advanced.FileProperties.Author.Substring(0, 2).ToLower() == "ds")
                                                            positionAuthorName = 2;
                                                        else if (sfc.advanced.FileProperties.Author.Trim().ToLower() == "dict")
                                                            positionAuthorName = -1;

                                                        if (positionAuthorName != -1)
                                                        {
                                                            int tst;
                                                            if (!Int32.TryParse(sfc.advanced.FileProperties.Author.Substring(positionAuthorName), out tst))
                                                                tmpDictationInfo.AuthorName = sfc.advanced.FileProperties.Author;
                                                        }
                                                        else
                                                        {
                                                            tmpDictationInfo.AuthorName = "";
                                                        }
                                                    }
                                                }
                                                else
                                                    tmpDictationInfo.AuthorName = sfc.advanced.FileProperties.Author;

                                                // Only priority 1 becomes "hoch" through
                                                // GetPriorityCodeFromInt; other positive values give
                                                // "".
                                                if (sfc.advanced.FileProperties.Priority > 0)
                                                    tmpDictationInfo.Priority = GetPriorityCodeFromInt(sfc.advanced.FileProperties.Priority);

                                                // A barcode is turned into a file number by
                                                // GetBarcodeAktennummer and placed in File.
                                                if (sfc.advanced.FileProperties.Barcode != "")
                                                    tmpDictationInfo.File = GetBarcodeAktennummer(sfc.advanced.FileProperties.Barcode);

                                                // Usage and content strings are read at the same
                                                // index: the usage names the field in German or
                                                // English, any case, and the content is its value.
                                                // Later keywords overwrite earlier ones and the
                                                // Author property, except priority, which fills
                                                // Priority only while it is still empty.
                                                int keys = sfc.advanced.FileProperties.KeywordContentStrings.count;
                                                for (int keyCounter = 0; keyCounter < keys; keyCounter++)
                                                {
                                                    if (sfc.advanced.FileProperties.KeywordUsageStrings[keyCounter] != null && sfc.advanced.FileProperties.KeywordContentStrings[keyCounter] != null)
                                                    {
                                                        if (sfc.advanced.FileProperties.KeywordUsageStrings[keyCounter] != "")
                                                        {
                                                            switch (sfc.advanced.FileProperties.KeywordUsageStrings[keyCounter].ToLower())
                                                            {
                                                                case "author":
                                                                case "autor":
                                                                    // Same author filter as for the Author property
                                                                    // above, applied to the keyword value.
                                                                    if (sfc.advanced.FileProperties.KeywordContentStrings[keyCounter] != "" && sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].Length > 3)
                                                                    {
                                                                        if (sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].Substring(0, 3).ToLower() != "dpm" && sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].Substring(0, 2).ToLower() != "ds" && sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].ToLower() != "dict")
                                                                            tmpDictationInfo.AuthorName = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                        else
                                                                        {
                                                                            int positionAuthorName = 0;
                                                                            if (sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].Substring(0, 3).ToLower() == "dpm")
                                                                                positionAuthorName = 3;
                                                                            else if (sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].Substring(0, 2).ToLower() == "ds")
                                                                                positionAuthorName = 2;
                                                                            else if (sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].ToLower() == "dict")
                                                                                positionAuthorName = -1;

                                                                            if (positionAuthorName != -1)
                                                                            {
                                                                                int tst;
                                                                                if (!Int32.TryParse(sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].Substring(positionAuthorName), out tst))
                                                                                    tmpDictationInfo.AuthorName = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                            }
                                                                            else
                                                                            {
                                                                                tmpDictationInfo.AuthorName = "";
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                        tmpDictationInfo.AuthorName = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];

                                                                    break;
                                                                case "kommentar":
                                                                case "betreff":
                                                                case "bemerkung":
                                                                case "subject":
                                                                    tmpDictationInfo.Notes = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                    break;
                                                                case "schreibkraft":
                                                                case "bearbeiter":
                                                                case "typist":
                                                                    tmpDictationInfo.Typist = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                    break;
                                                                case "akte":
                                                                case "file":
                                                                    tmpDictationInfo.File = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                    break;
                                                                case "bgsr id":
                                                                    tmpDictationInfo.BGSRID = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                    break;
                                                                case "prioritaet":
                                                                case "priorität":
                                                                case "priority":
                                                                    // Keyword priorities map high/hoch to "hoch",
                                                                    // deadline/frist to "frist", blocked/edit to "edit",
                                                                    // sofort to "msg", and any other text to "normal",
                                                                    // unlike GetPriorityCode, which returns "" for
                                                                    // unknown text.
                                                                    if (tmpDictationInfo.Priority == "")
                                                                    {
                                                                        string prios = "";
                                                                        switch (sfc.advanced.FileProperties.KeywordContentStrings[keyCounter].ToLower())
                                                                        {
                                                                            case "high":
                                                                                prios = "hoch";
                                                                                break;
                                                                            case "hoch":
                                                                                prios = "hoch";
                                                                                break;
                                                                            case "deadline":
                                                                                prios = "frist";
                                                                                break;
                                                                            case "frist":
                                                                                prios = "frist";
                                                                                break;
                                                                            case "blocked":
                                                                                prios = "edit";
                                                                                break;
                                                                            case "edit":
                                                                                prios = "edit";
                                                                                break;
                                                                            case "sofort":
                                                                                prios = "msg";
                                                                                break;
                                                                            default:
                                                                                prios = "normal";
                                                                                break;
                                                                        }
                                                                        tmpDictationInfo.Priority = prios;
                                                                    }
                                                                    break;
                                                                case "titel":
                                                                case "title":
                                                                    tmpDictationInfo.Title = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                    break;
                                                                case "spalte 1":
                                                                case "col 1":
                                                                    tmpDictationInfo.Column1 = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                    break;
                                                                case "spalte 2":
                                                                case "col 2":
                                                                    tmpDictationInfo.Column2 = sfc.advanced.FileProperties.KeywordContentStrings[keyCounter];
                                                                    break;
                                                                default:
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                }

                                                if (dMode == 16)
                                                {
                                                    MessageBox.Show("AddDictationInfos (DSS):  Step 2");
                                                }

                                                // Dann muss es noch sicher gestellt werden das Informationen die aud einer Datei stammen (Zusätzliche Weitergabe als xml) im dInfo erscheinen - wiederum analog zu Variante für WAV-Datein
                                                string sDxmlFile = sDictation[z] + ".xml";
                                                if (File.Exists(sDxmlFile))
                                                    ReadInfoXML(sDxmlFile, ref tmpDictationInfo);

                                                // - wenn "notes" leer ist Getten der Filename ohne Pfadinfos
                                                if (tmpDictationInfo.Notes == "")
                                                {
                                                    string tmpNotes = sDictation[z];
                                                    tmpNotes = tmpNotes.Substring(tmpNotes.LastIndexOf("\\") + 1);
                                                    if (tmpNotes.ToLower().IndexOf("sclip") == -1)
                                                    {
                                                        tmpDictationInfo.Notes = "Import - " + tmpNotes;
                                                    }
                                                }

                                                // The token is written before the timestamps are
                                                // set, so the times set below are not replaced by
                                                // the write.
                                                WriteDInfoToFile(sDest, tmpDictationInfo, importValues);

                                                // The WAV's write, creation and access times are
                                                // copied from the source's last write time; a source
                                                // older than 1000 days gets now plus seekIndex
                                                // seconds, e.g. two old files in one call get now+1
                                                // s and now+2 s. Failures while setting the times
                                                // are ignored.
                                                if (File.Exists(sDictation[z]))
                                                {
                                                    DateTime fmd;
                                                    //nicht abgefragte Felder: senderAdress | CreationTime
                                                    fmd = File.GetLastWriteTime(sDictation[z]);
                                                    double days = (DateTime.Now - fmd).TotalDays;
                                                    if (days > 1000)
                                                    {
                                                        seekIndex++;
                                                        fmd = DateTime.Now.AddSeconds(seekIndex);
                                                    }

                                                    if (File.Exists(sDest))
                                                    {
                                                        try
                                                        {
                                                            File.SetLastWriteTime(sDest, fmd);
                                                            File.SetCreationTime(sDest, fmd);
                                                            File.SetLastAccessTime(sDest, fmd);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                    }
                                                }
                                            }
                                            if (dMode == 16)
                                            {
                                                MessageBox.Show("AddDictationInfos (DSS):  Step 3");
                                            }
                                        }
                                        break;

                                    case ImportDeviceType.iPhone:
                                        using (FileStream fs = new FileStream(sDest, FileMode.Open, FileAccess.Read))
                                        {
                                            // Skips the 12-byte RIFF file header ("RIFF", size,
                                            // "WAVE") to the first chunk header.
                                            fs.Seek(12, SeekOrigin.Begin);

                                            // A blank name matches no chunk ID, so the first pass
                                            // reads nothing and only loads the header at offset 12
                                            // (position 12 + size 0).
                                            tchunk.ChunkName = "    ".ToCharArray();
                                            tchunk.lChunksize = 0;
                                            long n = 1;
                                            long chunkData = 12;
                                            // The loop stops at the "data" chunk, so the audio
                                            // body is never read, or when a header read returns 0
                                            // bytes at end of file.
                                            while (string.Compare((new string(tchunk.ChunkName)), "data") != 0 && n != 0)
                                            {
                                                // The label text up to the first NUL goes to File
                                                // when it looks like number/number: the part before
                                                // the last "-" is split at "/", and a first part of
                                                // 1 to 9999 without a leading zero with a second
                                                // part of 0 to 99 qualifies. Example: "123/45-A"
                                                // goes to File as "123/45-A", while "0123/45" and
                                                // "ABC" go to Notes.
                                                if (string.Compare((new string(tchunk.ChunkName)), "labl") == 0)
                                                {
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    string lStr = encoding.GetString(buffer);
                                                    lStr = lStr.Substring(0, lStr.ToLower().IndexOf("\0"));
                                                    if (lStr.IndexOf("/") != -1 || lStr.IndexOf("/") != -1 && lStr.IndexOf("-") > -1)
                                                    {
                                                        string lStr2 = "";
                                                        if (lStr.IndexOf("-") != -1)
                                                        {
                                                            lStr2 = lStr.Substring(0, (lStr.LastIndexOf("-")));
                                                        }
                                                        else
                                                            lStr2 = lStr;

                                                        if (lStr2.IndexOf("/") != -1)
                                                        {
                                                            List<string> fileDate = (from t in lStr2.Split('/') select t).ToList<string>();
                                                            int files = 0;
                                                            int filem = 0;
                                                            if (Int32.TryParse(fileDate[0], out files) && Int32.TryParse(fileDate[1], out filem))
                                                            {
                                                                if (files > 0 && files < 10000 && fileDate[0].Substring(0, 1) != "0" && filem >= 0 && filem <= 99)
                                                                    tmpDictationInfo.File = lStr;
                                                                else
                                                                    tmpDictationInfo.Notes = lStr;
                                                            }
                                                            else
                                                                tmpDictationInfo.Notes = lStr;
                                                        }
                                                        else
                                                            tmpDictationInfo.Notes = lStr;
                                                    }
                                                    else
                                                        tmpDictationInfo.Notes = lStr;

                                                    // Notes from the label are cut to 15 characters.
                                                    if (tmpDictationInfo.Notes.Length > 15)
                                                        tmpDictationInfo.Notes = tmpDictationInfo.Notes.Substring(0, 15);
                                                }
                                                // Author text is taken up to the first NUL in the
                                                // buffer.
                                                if (string.Compare((new string(tchunk.ChunkName)), "auto") == 0)
                                                {
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    tmpDictationInfo.AuthorName = encoding.GetString(buffer);
                                                    tmpDictationInfo.AuthorName = tmpDictationInfo.AuthorName.Substring(0, tmpDictationInfo.AuthorName.ToLower().IndexOf("\0"));
                                                }
                                                // Text up to the first NUL goes to BGSRID.
                                                if (string.Compare((new string(tchunk.ChunkName)), "spkr") == 0)
                                                {
                                                    // ZS-BGSR-ID
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    tmpDictationInfo.BGSRID = encoding.GetString(buffer);
                                                    tmpDictationInfo.BGSRID = tmpDictationInfo.BGSRID.Substring(0, tmpDictationInfo.BGSRID.ToLower().IndexOf("\0"));
                                                }
                                                // The first four bytes are read as Int32 by
                                                // BitConverter; any positive value gives "hoch",
                                                // zero or less clears Priority.
                                                if (string.Compare((new string(tchunk.ChunkName)), "prio") == 0)
                                                {
                                                    // 1 ist hoch
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    int iPrio = BitConverter.ToInt32(buffer, 0);
                                                    if (iPrio > 0)
                                                        tmpDictationInfo.Priority = "hoch";
                                                    else
                                                        tmpDictationInfo.Priority = "";
                                                }
                                                // The body holds two doubles, longitude at offset 0
                                                // and latitude at offset 8. Both zero leave Title
                                                // empty; otherwise the text is "N"/"S" plus
                                                // latitude, "+", then "E"/"W" plus longitude, each
                                                // value printed with its own sign and commas turned
                                                // into dots, e.g. latitude 10.5, longitude -20.25
                                                // gives "N10.5+W-20.25". Title is overwritten in
                                                // both cases.
                                                if (string.Compare((new string(tchunk.ChunkName)), "coor") == 0)
                                                {
                                                    string tString = "";
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    double longitude = BitConverter.ToDouble(buffer, 0);
                                                    double latitude = BitConverter.ToDouble(buffer, 8);
                                                    if (longitude != 0 || latitude != 0)
                                                    {
                                                        if (latitude > 0)
                                                            tString = "N" + latitude.ToString() + "+";
                                                        else
                                                            tString = "S" + latitude.ToString() + "+";

                                                        if (longitude > 0)
                                                            tString = tString + "E" + longitude.ToString();
                                                        else
                                                            tString = tString + "W" + longitude.ToString();

                                                        tString = tString.Replace(',', '.');
                                                    }
                                                    tmpDictationInfo.Title = tString;
                                                }

                                                // The stream moves to the end of this chunk's data,
                                                // read by ReadChunkData or not, so the next read
                                                // starts at the following chunk header.
                                                fs.Position = chunkData + tchunk.lChunksize;
                                                // Resetting the name before each header read keeps a
                                                // stale ID from matching if the read comes back
                                                // short.
                                                tchunk.ChunkName = "    ".ToCharArray();
                                                tchunk.lChunksize = 0;
                                                n = 1;
                                                n = fs.Read(buffer, 0, Marshal.SizeOf(tchunk));
                                                // Remembers where the body starts: a header read at
                                                // 12 ends at 20, and a body of 26 bytes puts the
                                                // next header at 46.
                                                chunkData = fs.Position;
                                                tchunk = (TChunk)RawDeserialize(buffer, tchunk.GetType());
                                            }
                                            // The stream is closed before WriteDInfoToFile, so the
                                            // WAV is no longer open for reading when the token is
                                            // written.
                                            fs.Close();
                                            WriteDInfoToFile(sDest, tmpDictationInfo, importValues);
                                            dFileCd = fInfo.CreationTime;
                                        }
                                        break;

                                    case ImportDeviceType.RAEDiktat:
                                        // Same chunk walk as above with this type's own chunk IDs:
                                        // dn01 author, dn03 priority text, dn06 file number, dn07
                                        // and dn08 the two columns, dn09 notes.
                                        using (FileStream fs = new FileStream(sDest, FileMode.Open, FileAccess.Read))
                                        {
                                            fs.Seek(12, SeekOrigin.Begin);

                                            tchunk.ChunkName = "    ".ToCharArray();
                                            tchunk.lChunksize = 0;
                                            long n = 1;
                                            long chunkData = 12;
                                            while (string.Compare((new string(tchunk.ChunkName)), "data") != 0 && n != 0)
                                            {
                                                if (string.Compare((new string(tchunk.ChunkName)), "dn01") == 0)
                                                {
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    tmpDictationInfo.AuthorName = encoding.GetString(buffer);
                                                    tmpDictationInfo.AuthorName = tmpDictationInfo.AuthorName.Substring(0, tmpDictationInfo.AuthorName.ToLower().IndexOf("\0"));
                                                }
                                                if (string.Compare((new string(tchunk.ChunkName)), "dn03") == 0)
                                                {
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    tmpDictationInfo.Priority = encoding.GetString(buffer);
                                                    // The priority is taken as stored text up to the
                                                    // first NUL, with no mapping as in GetPriorityCode.
                                                    tmpDictationInfo.Priority = tmpDictationInfo.Priority.Substring(0, tmpDictationInfo.Priority.ToLower().IndexOf("\0"));
                                                }
                                                if (string.Compare((new string(tchunk.ChunkName)), "dn06") == 0)
                                                {
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    tmpDictationInfo.File = encoding.GetString(buffer);
                                                    tmpDictationInfo.File = tmpDictationInfo.File.Substring(0, tmpDictationInfo.File.ToLower().IndexOf("\0"));
                                                }
                                                if (string.Compare((new string(tchunk.ChunkName)), "dn07") == 0)
                                                {
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    tmpDictationInfo.Column1 = encoding.GetString(buffer);
                                                    tmpDictationInfo.Column1 = tmpDictationInfo.Column1.Substring(0, tmpDictationInfo.Column1.ToLower().IndexOf("\0"));
                                                }
                                                if (string.Compare((new string(tchunk.ChunkName)), "dn08") == 0)
                                                {
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    tmpDictationInfo.Column2 = encoding.GetString(buffer);
                                                    tmpDictationInfo.Column2 = tmpDictationInfo.Column2.Substring(0, tmpDictationInfo.Column2.ToLower().IndexOf("\0"));
                                                }
                                                if (string.Compare((new string(tchunk.ChunkName)), "dn09") == 0)
                                                {
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    string tmpStr = encoding.GetString(buffer);
                                                    // dn09 is used only when it contains both "&n&" and
                                                    // "&g&"; it is not cut at NUL, only limited to 40
                                                    // characters.
                                                    if (tmpStr != "" && tmpStr.IndexOf("&n&") > -1 && tmpStr.IndexOf("&g&") > -1)
                                                    {
                                                        if (tmpStr.Length > 40)
                                                            tmpDictationInfo.Notes = tmpStr.Substring(0, 40);
                                                        else
                                                            tmpDictationInfo.Notes = tmpStr;
                                                    }
                                                }

                                                fs.Position = chunkData + tchunk.lChunksize;
                                                tchunk.ChunkName = "    ".ToCharArray();
                                                tchunk.lChunksize = 0;
                                                n = 1;
                                                n = fs.Read(buffer, 0, Marshal.SizeOf(tchunk));
                                                chunkData = fs.Position;
                                                tchunk = (TChunk)RawDeserialize(buffer, tchunk.GetType());
                                            }
                                            fs.Close();
                                            dFileCd = fInfo.CreationTime;
                                        }
                                        // Written after the using block has closed the stream.
                                        WriteDInfoToFile(sDest, tmpDictationInfo, importValues);

                                        break;

                                    case ImportDeviceType.Smartphones:

                                        // The author comes from importValues, not from the file; a
                                        // null author becomes "".
                                        tmpDictationInfo.AuthorName = importValues.Author ?? "";

                                        // Names starting with "tmpdc", or with an underscore after
                                        // the first character, keep the text from the first
                                        // underscore on, underscore included.
                                        if (tmpDictationInfo.AuthorName.ToLower().StartsWith("tmpdc") || tmpDictationInfo.AuthorName.IndexOf("_") > 0)
                                        {
                                            tmpDictationInfo.AuthorName = tmpDictationInfo.AuthorName.Substring(tmpDictationInfo.AuthorName.IndexOf("_"));
                                        }
                                        // A 12-character author is cut before the character in
                                        // front of the first dot, then the first two characters
                                        // are dropped and the first three kept, e.g.
                                        // "12ABCDE9.wav" gives "12ABCDE", then "ABCDE", then
                                        // "ABC".
                                        if (tmpDictationInfo.AuthorName.Length == 12)
                                        {
                                            tmpDictationInfo.AuthorName = tmpDictationInfo.AuthorName.Substring(0, tmpDictationInfo.AuthorName.IndexOf(".") - 1);
                                            tmpDictationInfo.AuthorName = tmpDictationInfo.AuthorName.Substring(2);
                                            tmpDictationInfo.AuthorName = tmpDictationInfo.AuthorName.Substring(0, 3).Trim();
                                        }

                                        using (FileStream fs = new FileStream(sDest, FileMode.Open, FileAccess.Read))
                                        {
                                            fs.Seek(12, SeekOrigin.Begin);

                                            tchunk.ChunkName = "    ".ToCharArray();
                                            tchunk.lChunksize = 0;
                                            long n = 1;
                                            long chunkData = 12;
                                            while (string.Compare((new string(tchunk.ChunkName)), "data") != 0 && n != 0)
                                            {
                                                // Only "labl" is read for this type, and its text
                                                // goes to Notes whole.
                                                if (string.Compare((new string(tchunk.ChunkName)), "labl") == 0)
                                                {
                                                    // Pfad in Notes - kommt ja nicht mehr vor!
                                                    ReadChunkData(fs, buffer, tchunk.lChunksize);
                                                    var encoding = Encoding.Default;
                                                    tmpDictationInfo.Notes = encoding.GetString(buffer);
                                                    tmpDictationInfo.Notes = tmpDictationInfo.Notes.Substring(0, tmpDictationInfo.Notes.ToLower().IndexOf("\0"));
                                                }

                                                fs.Position = chunkData + tchunk.lChunksize;
                                                tchunk.ChunkName = "    ".ToCharArray();
                                                tchunk.lChunksize = 0;
                                                n = 1;
                                                n = fs.Read(buffer, 0, Marshal.SizeOf(tchunk));
                                                chunkData = fs.Position;
                                                tchunk = (TChunk)RawDeserialize(buffer, tchunk.GetType());
                                            }
                                            fs.Close();
                                            dFileCd = fInfo.CreationTime;
                                            // Empty notes become "Import - " plus the WAV name
                                            // unless that name contains "sclip".
                                            if (tmpDictationInfo.Notes == "" && fInfo.Name.ToLower().IndexOf("sclip") == -1)
                                                tmpDictationInfo.Notes = "Import - " + fInfo.Name;
                                        }
                                        WriteDInfoToFile(sDest, tmpDictationInfo, importValues);
                                        break;

                                    default:
                                        // Runs only when Helper.CheckIfInfoExist reports no info
                                        // in the WAV yet.
                                        if (!Helper.CheckIfInfoExist(sDest))
                                        {
                                            bool skip = false;
                                            if (tmpDictationInfo.Notes != null)
                                            {
                                                // A source name without "@@7$" and "sclip" gives
                                                // "Import - name" as notes. Otherwise the name up to
                                                // and including its last "@@" plus ".wav" is written
                                                // as the token directly and WriteDInfoToFile is
                                                // skipped, e.g. "a@@7$b@@c.dss" gives
                                                // "1000$importinfos@@a@@7$b@@.wav".
                                                if (sDictation[z] != null && tmpDictationInfo.Notes == "" && sDictation[z].IndexOf("\\") > -1)
                                                {
                                                    string dictationFileName = sDictation[z].Substring(sDictation[z].LastIndexOf("\\") + 1);
                                                    if (dictationFileName.IndexOf("@@7$") == -1 && dictationFileName.ToLower().IndexOf("sclip") == -1)
                                                        tmpDictationInfo.Notes = "Import - " + dictationFileName;
                                                    else
                                                    {
                                                        string dToken = "1000$importinfos@@" + dictationFileName.Substring(0, dictationFileName.LastIndexOf("@@") + 2) + ".wav";
                                                        Helper.WriteDictationInfoToFile((string)sDest, dToken);
                                                        skip = true;
                                                    }
                                                }
                                            }

                                            if (!skip)
                                            {
                                                // For wav sources the info check is repeated right
                                                // before writing; other extensions write directly.
                                                if (itemFileExtension.ToLower() == "wav")
                                                {
                                                    if (!Helper.CheckIfInfoExist(sDest))
                                                        WriteDInfoToFile(sDest, tmpDictationInfo, importValues);
                                                }
                                                else
                                                    WriteDInfoToFile(sDest, tmpDictationInfo, importValues);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    // Advances for every entry of sF, including ones skipped above.
                    z++;
                }
            }
            if (dMode == 16)
            {
                MessageBox.Show("AddDictationInfos: Step 3");
            }
        }

        /// <summary>
        /// Looks through the grandchildren of each top-level element for a PropertyIdentifier
        /// element whose value is "Priority" and reads the element right after it. Any positive
        /// number there sets Priority to "hoch"; zero or non-numeric text leaves it unchanged but
        /// still ends the search. Every exception, e.g. from loading the file or casting a
        /// non-element node, is swallowed, keeping whatever was set before it.
        /// </summary>
        private static void ReadInfoXML(string xmlFilename, ref DictationList thisDictationInfo)
        {
            try
            {
                XDocument doc = XDocument.Load(xmlFilename);
                bool prioFound = false;
                foreach (XNode xNode in doc.Nodes())
                {
                    if (xNode.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        foreach (XAttribute xAttr in ((XElement)xNode).Attributes())
                            Console.WriteLine(xAttr.NodeType);
                        foreach (XNode node in ((XElement)xNode).Nodes())
                        {
                            Console.WriteLine(node.NodeType);
                            if (node.NodeType == System.Xml.XmlNodeType.Element)
                            {
                                foreach (XNode valueNode in ((XElement)node).Nodes())
                                {
                                    if (((XElement)valueNode).Value == "Priority" && ((XElement)valueNode).Name == "PropertyIdentifier")
                                    {
                                        string prioCode = ((XElement)((XElement)valueNode).NextNode).Value;
                                        if (prioCode != "")
                                        {
                                            int prioInt = 0;

                                            // IsNumeric returns true for an empty string, so the
                                            // non-empty check above is needed before
                                            // Convert.ToInt32; a value too large for Int32 throws
                                            // and is swallowed by the outer catch.
                                            if (IsNumeric(prioCode))
                                                prioInt = Convert.ToInt32(prioCode);
                                            if (prioInt > 0 && prioInt < 5)
                                            {
                                                thisDictationInfo.Priority = "hoch";
                                            }
                                            if (prioInt > 4)
                                            {
                                                thisDictationInfo.Priority = "hoch";
                                            }
                                            prioFound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (prioFound)
                                break;
                        }
                    }
                    if (prioFound)
                        break;
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// All on an empty string returns true, and char.IsNumber accepts every Unicode number
        /// character, so callers must rule out empty input themselves, as ReadInfoXML does.
        /// </summary>
        private static bool IsNumeric(string value)
        {
            return value.All(char.IsNumber);
        }

        /// <summary>
        /// Numeric barcodes of 12, 13 or 20 digits are reformatted as the first 4, 5 or 6 digits as
        /// an integer, leading zeros dropped, then "/" and the next two digits; every other input
        /// is returned unchanged. Example: "001234560000" gives "12/34".
        /// </summary>
        private static string GetBarcodeAktennummer(string aktenNummer)
        {
            string fileNumber = aktenNummer;
            string tmp = "";
            if ((Common.IsNumeric(fileNumber) == true) && fileNumber != "" && fileNumber.Length >= 6)
            {
                switch (fileNumber.Length)
                {
                    case 12:
                        tmp = fileNumber.Substring(0, 6);
                        fileNumber = Convert.ToInt32(tmp.Substring(0, 4)).ToString();
                        fileNumber = fileNumber + "/" + tmp.Substring(4, 2);
                        break;
                    case 13:
                        tmp = fileNumber.Substring(0, 7);
                        fileNumber = Convert.ToInt32(tmp.Substring(0, 5)).ToString();
                        fileNumber = fileNumber + "/" + tmp.Substring(5, 2);
                        break;
                    case 20:
                        tmp = fileNumber.Substring(0, 8);
                        fileNumber = Convert.ToInt32(tmp.Substring(0, 6)).ToString();
                        fileNumber = fileNumber + "/" + tmp.Substring(6, 2);
                        break;
                    default:
                        break;
                }
            }
            return fileNumber;
        }

        private static ImportDeviceType GetDeviceType(string thisExtension)
        {
            // Any extension not listed below, including one without the leading dot, gives
            // MultiConvertSystem; comparison ignores case.
            ImportDeviceType iDT = ImportDeviceType.MultiConvertSystem;

            switch (thisExtension.ToLower())
            {
                case ".dss":
                    iDT = ImportDeviceType.DSS;
                    break;
                case ".ds2":
                    iDT = ImportDeviceType.DSS;
                    break;
                case ".dvr":
                    iDT = ImportDeviceType.ValreRiaCDVR2WAV;
                    break;
                case ".df":
                    iDT = ImportDeviceType.ValreRiaCDVR2WAV;
                    break;
                default:
                    break;
            }
            return iDT;
        }

        /// <summary>
        /// Used for the ini "prior" key: sofort and urgent give "msg", high gives "hoch", deadline
        /// "frist", blocked "edit", and everything else, including "normal", gives "".
        /// </summary>
        private static string GetPriorityCode(string priority)
        {
            string prios = "";

            switch (priority.ToLower())
            {
                case "sofort":
                    prios = "msg";
                    break;
                case "urgent":
                    prios = "msg";
                    break;
                case "high":
                    prios = "hoch";
                    break;
                case "deadline":
                    prios = "frist";
                    break;
                case "blocked":
                    prios = "edit";
                    break;
                case "normal":
                    prios = "";
                    break;
                default:
                    prios = "";
                    break;
            }
            return prios;
        }

        /// <summary>
        /// Only 1 gives "hoch"; 0 and every other value give "".
        /// </summary>
        private static string GetPriorityCodeFromInt(int priority)
        {
            string prios = "";

            switch (priority)
            {
                case 0:
                    prios = "";
                    break;
                case 1:
                    prios = "hoch";
                    break;
                default:
                    prios = "";
                    break;
            }
            return prios;
        }

        private static void WriteDInfoToFile(string fileName, DictationList dictationInfo, ImportValues importValues)
        {
            if (fileName != null)
            {
                string dInfoToken;
                dInfoToken = "";
                if (importValues.Author == null)
                    importValues.Author = "";
                if (importValues.Author != "")
                    dInfoToken = "3$" + importValues.Author + "@@";
                else
                {
                    if (dictationInfo.AuthorName != "")
                        dInfoToken = "3$" + dictationInfo.AuthorName + "@@";
                }
                if (dictationInfo.Priority != "")
                    dInfoToken = dInfoToken + "5$" + dictationInfo.Priority + "@@";
                if (dictationInfo.File != "")
                    dInfoToken = dInfoToken + "8$" + dictationInfo.File + "@@";
                if (dictationInfo.Column1 != "")
                    dInfoToken = dInfoToken + "9$" + dictationInfo.Column1 + "@@";
                if (dictationInfo.Column2 != "")
                    dInfoToken = dInfoToken + "10$" + dictationInfo.Column2 + "@@";
                if (dictationInfo.Notes != "")
                    dInfoToken = dInfoToken + "11$" + dictationInfo.Notes + "@@";
                if (dictationInfo.Title != "")
                    dInfoToken = dInfoToken + "14$" + dictationInfo.Title + "@@";
                if (dictationInfo.Typist != "")
                    dInfoToken = dInfoToken + "16$" + dictationInfo.Typist + "@@";
                if (dictationInfo.BGSRID != "")
                    dInfoToken = dInfoToken + "92$" + dictationInfo.BGSRID + "@@";
                if (dInfoToken != "")
                {
                    dInfoToken = dInfoToken + "47$1@@";
                    dInfoToken = "1000$importinfos@@2$wav@@" + GridViewHelper.ReplacePlaceHolders(GridViewHelper.PlaceHolder.FromInfoToFile, dInfoToken) + ".wav";
                    Helper.WriteDictationInfoToFile(fileName, dInfoToken);
                }
            }
        }

        /// <summary>
        /// Writes the device list to ImportDeviceInfo.xml under roaming application data. The four
        /// fixed devices identified by hidden name are saved with DeviceManuell true; any other
        /// node is saved only when IsManuell is set. With nothing to save the file is left as it
        /// was.
        /// </summary>
        internal static void SaveImportDeviceInfo(ObservableCollection<FolderNode> thisTreeImportViewList)
        {
            string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFImport");
            if (!Directory.Exists(localPath))
                Directory.CreateDirectory(localPath);
            localPath = Path.Combine(localPath, "ImportDeviceInfo.xml");

            List<ImportDeviceList> TreeViewList = new List<ImportDeviceList>();

            foreach (FolderNode fn in thisTreeImportViewList)
            {
                string thisDeviceID = fn.HiddenName;
                if (thisDeviceID == "DeviceImportExternalDevices" || thisDeviceID == "DeviceImportLocalNetDevice" || thisDeviceID == "DeviceImportBackupDevice" || thisDeviceID == "DeviceImportiPhone")
                    TreeViewList.Add((new ImportDeviceList { DeviceName = fn.Name, DeviceHiddenName = fn.HiddenName, DevicePath = fn.FolderPath, DeviceVisible = fn.IsVisible, ExtensionList = fn.ExtensionList, DeviceManuell = true, ShownPath = fn.ShowFolderPath }));
                else
                {
                    if (fn.IsManuell)
                        TreeViewList.Add((new ImportDeviceList { DeviceName = fn.Name, DeviceHiddenName = fn.HiddenName, DevicePath = fn.FolderPath, DeviceVisible = fn.IsVisible, ExtensionList = fn.ExtensionList, DeviceManuell = fn.IsManuell, ShownPath = fn.ShowFolderPath }));
                }
            }
            if (TreeViewList.Count > 0)
            {
                XmlSerializer des = new XmlSerializer(typeof(List<ImportDeviceList>));
                TextWriter txw = new StreamWriter(@localPath);
                des.Serialize(txw, TreeViewList.ToList<ImportDeviceList>());
                txw.Close();
            }
        }

        internal static ObservableCollection<FolderNode> LoadImportDeviceInfo()
        {
            // Language 0 selects German UI texts, any other value English; this is set before the
            // Localization properties are read below so device names come out in that language,
            // and it stays in effect for the thread.
            if (ValreRiaIni.Language == 0)
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
            else
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-GB");

            List<ImportDeviceList> TreeViewList = new List<ImportDeviceList>();

            string localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFImport");
            if (!Directory.Exists(localPath))
                Directory.CreateDirectory(localPath);
            localPath = Path.Combine(localPath, "ImportDeviceInfo.xml");

            if (File.Exists(localPath))
            {
                try
                {
                    XmlSerializer des = new XmlSerializer(typeof(List<ImportDeviceList>));
                    using (StreamReader Reader = new StreamReader(localPath))
                    {
                        // An empty file is skipped and, like a file that fails to deserialize,
                        // leads to the default device list below.
                        if (Reader.BaseStream.Length > 0)
                        {
                            TreeViewList = (List<ImportDeviceList>)des.Deserialize(Reader);
                            Reader.Close();
                        }
                    }
                }
                catch
                {
                    TreeViewList = new List<ImportDeviceList>();
                }
            }

            // A fresh collection is built, so earlier references to FolderNodes keep the previous
            // list.
            FolderNodes = new ObservableCollection<FolderNode>();
            if (TreeViewList.Count == 0)
            {
                #region backup-Files hinzufügen
                string devicePath = Path.Combine(ValreRiaIni.LocalBasePath, "backup");
                TreeViewList.Clear();
                // Default list: the manual-add entry with the "#opendevicelist#" placeholder,
                // external and network entries with empty paths, and the backup folder under
                // LocalBasePath; it is saved at once. The hidden names come from Helper.GetNameOf,
                // and SaveImportDeviceInfo and the branches below compare against literal names,
                // so both must match.
                FolderNodes.Add(ScanFolder(Localization.ImportHelper.DeviceImportSelectDeviceManuell, Helper.GetNameOf<string>(() => Localization.ImportHelper.DeviceImportSelectDeviceManuell), Localization.ImportHelper.TooltipAddManuellDevice, "#opendevicelist#", new List<string>(){".wav", ".dss", ".ds2", ".amr", ".vmo", ".dvr", ".df", ".msv", ".mp3"}, false, true));
                FolderNodes.Add(ScanFolder(Localization.ImportHelper.DeviceImportExternalDevices, Helper.GetNameOf<string>(() => Localization.ImportHelper.DeviceImportExternalDevices), Localization.ucWFImport.ToolTipExternDevice, "", new List<string>(){".wav", ".dss", ".ds2", ".amr", ".vmo", ".dvr", ".df", ".msv", ".mp3"}, false, true));
                FolderNodes.Add(ScanFolder(Localization.ImportHelper.DeviceImportLocalNetDevice, Helper.GetNameOf<string>(() => Localization.ImportHelper.DeviceImportLocalNetDevice), Localization.ucWFImport.ToolTipLocalPath, "", new List<string>(){".wav", ".dss", ".ds2", ".amr", ".vmo", ".dvr", ".df", ".msv", ".mp3"}, false, true));
                FolderNodes.Add(ScanFolder(Localization.ImportHelper.DeviceImportBackupDevice, Helper.GetNameOf<string>(() => Localization.ImportHelper.DeviceImportBackupDevice), Localization.ucWFImport.ToolTipBackup, devicePath, new List<string>(){".wav", ".dss", ".ds2", ".amr", ".vmo", ".dvr", ".df", ".msv", ".mp3"}, false, true));
                SaveImportDeviceInfo(FolderNodes);
                #endregion
            }
            else
            {
                foreach (var TreeView in TreeViewList)
                {
                    string hiddenDeviceName = "";
                    // Backup entries always get the current localized name and a path rebuilt from
                    // LocalBasePath, so a saved backup path is not reused.
                    if (TreeView.DeviceHiddenName == "DeviceImportBackupDevice")
                    {
                        string devicePath = Path.Combine(ValreRiaIni.LocalBasePath, "backup");
                        TreeView.DeviceName = TreeView.DeviceName = Localization.ImportHelper.DeviceImportBackupDevice;
                        TreeView.DevicePath = devicePath;
                        hiddenDeviceName = Localization.ucWFImport.ToolTipBackup;
                    }
                    else
                    {
                        // Fixed entries get their names and tooltips from the current language;
                        // hiddenDeviceName is passed to ScanFolder as the tooltip.
                        if (TreeView.DeviceHiddenName == "DeviceImportExternalDevices")
                        {
                            // externe Devices neu mit Namen und Tooltip überschreiben um Fremd-Sprachige Benennung zu beseitigen
                            TreeView.DeviceName = Localization.ImportHelper.DeviceImportExternalDevices;
                            hiddenDeviceName = Localization.ucWFImport.ToolTipExternDevice;
                        }
                        else
                        {
                            if (TreeView.DeviceHiddenName == "DeviceImportLocalNetDevice")
                            {
                                TreeView.DeviceName = Localization.ImportHelper.DeviceImportLocalNetDevice;
                                hiddenDeviceName = Localization.ucWFImport.ToolTipLocalPath;
                            }
                            else
                            {
                                if (TreeView.DeviceHiddenName == "DeviceImportiPhone")
                                {
                                    hiddenDeviceName = Localization.ucWFImport.ToolTipiPhone;
                                }
                                else
                                {
                                    if (TreeView.DeviceHiddenName == "DeviceImportSelectDeviceManuell")
                                    {
                                        TreeView.DeviceName = Localization.ucWFImport.LabelHeaderAddDevices;
                                        hiddenDeviceName = Localization.ImportHelper.TooltipAddManuellDevice;
                                    }
                                    else
                                        hiddenDeviceName = TreeView.DeviceName + ": ";
                                }
                            }
                        }
                    }
                    FolderNodes.Add(ScanFolder(TreeView.DeviceName, TreeView.DeviceHiddenName, hiddenDeviceName, TreeView.DevicePath, TreeView.ExtensionList, TreeView.DeviceVisible, TreeView.DeviceManuell));
                }
                // If no saved entry carries the placeholder path, the manual-add entry is inserted
                // at the top.
                var Dirs = FolderNodes.Where(s => s.FolderPath == "#opendevicelist#");
                if (Dirs.ToList().Count == 0)
                {
                    #region backup-Files hinzufügen
                    FolderNodes.Insert(0, ScanFolder(Localization.ImportHelper.DeviceImportSelectDeviceManuell, Helper.GetNameOf<string>(() => Localization.ImportHelper.DeviceImportSelectDeviceManuell), Localization.ImportHelper.TooltipAddManuellDevice, "#opendevicelist#", new List<string>() { ".wav", ".dss", ".ds2", ".amr", ".vmo", ".dvr", ".df", ".msv", ".mp3" }, false, true));
                    #endregion
                }
            }
            return FolderNodes;
        }

        /// <summary>
        /// Expects the last four nodes to be fixed entries: they are set aside, the rest gets the
        /// new device, is sorted by Name, and the four are appended again, so the input needs at
        /// least four nodes or GetRange throws. A new collection is returned; the passed instance
        /// is not changed.
        /// </summary>
        internal static ObservableCollection<FolderNode> AddImportDeviceInfo(ObservableCollection<FolderNode> thisfolderNodes, string deviceListName, string deviceID, string devicePath, bool isManuell, List<string> extensionList)
        {
            DebugFile.SetDebugText(debugName, 1024, "AddImportDeviceInfo", "Starte Gerät der Liste hinzufügen");
            if (thisfolderNodes == null)
                thisfolderNodes = new ObservableCollection<FolderNode>();
            List<FolderNode> tmpDevices = thisfolderNodes.ToList<FolderNode>().GetRange((thisfolderNodes.ToList<FolderNode>().Count - 4), 4);
            List<FolderNode> addDevices = thisfolderNodes.ToList<FolderNode>();
            addDevices.RemoveRange(addDevices.Count - 4, 4);
            DebugFile.SetDebugText(debugName, 1024, "AddImportDeviceInfo", "Alle externen Geräte wurden aus der Baum-Ansicht entfernt");

            // A path without ":" (other than "nopath") is read as a string of drive letters: each
            // character becomes "X:\", the first labelled with DeviceExternSave and the rest with
            // DeviceInternSave. Example: "EF" adds "E:\" and "F:\" unless an automatic node
            // already has that path.
            if (devicePath.IndexOf(":") == -1 && devicePath != "nopath")
            {
                DebugFile.SetDebugText(debugName, 1024, "AddImportDeviceInfo", "Alle Laufwerke ermitteln: " + devicePath.Length);
                for (int i = 0; i <= devicePath.Length - 1; i++)
                {
                    string addLaberInfo = "";
                    if (i == 0)
                        addLaberInfo = Localization.ImportHelper.DeviceExternSave;
                    else
                        addLaberInfo = Localization.ImportHelper.DeviceInternSave;
                    DebugFile.SetDebugText(debugName, 1024, "AddImportDeviceInfo", "Fuege Geraet hinzu ungleich NoPath 2: " + deviceListName + " ----- Pfad: " + devicePath);
                    if (addDevices.Where(s => s.FolderPath == devicePath.Substring(i, 1) + ":\\" && s.IsManuell == false).Count() == 0)
                        addDevices.Add(ScanFolder(deviceListName + addLaberInfo, deviceID, deviceListName + ": ", devicePath.Substring(i, 1) + ":\\", extensionList, true, false));
                }
            }
            else
            {
                DebugFile.SetDebugText(debugName, 1024, "AddImportDeviceInfo", "Fuege Geraet hinzu (NoPath): " + deviceListName);
                // && binds tighter than ||, so with isManuell true every existing node matches and
                // the device is added only when no other non-fixed node exists; otherwise it is
                // added unless an automatic node already has the same path.
                if (addDevices.Where(s => s.FolderPath == devicePath && s.IsManuell == false || isManuell == true).Count() == 0)
                    addDevices.Add(ScanFolder(deviceListName, deviceID, deviceListName + ": ", devicePath, extensionList, true, false));
            }

            // New nodes are visible and not manual; sorting puts them among the other devices by
            // display name.
            List<FolderNode> lvl = addDevices.OrderBy(s => s.Name).ToList();
            lvl.AddRange(tmpDevices);
            thisfolderNodes = new ObservableCollection<FolderNode>(lvl);
            DebugFile.SetDebugText(debugName, 1024, "AddImportDeviceInfo", "Fuege Geraet hinzu (Abschluss)");
            return thisfolderNodes;
        }

        /// <summary>
        /// Removes every non-manual node whose hidden name equals deviceID and refills the same
        /// collection in place, so bound views receive a reset followed by one add per remaining
        /// node. Manual nodes stay; a null input is returned as null.
        /// </summary>
        internal static ObservableCollection<FolderNode> RemoveImportDeviceInfo(ObservableCollection<FolderNode> thisFolderNodes, string deviceID)
        {
            if (thisFolderNodes != null)
            {
                List<FolderNode> workNodes = thisFolderNodes.ToList();
                if (workNodes.Count > 0)
                {
                    workNodes.RemoveAll(s => s.HiddenName == deviceID && s.IsManuell == false);
                    thisFolderNodes.Clear();
                    foreach (var fNode in workNodes)
                    {
                        thisFolderNodes.Add(fNode);
                    }
                }
            }
            return thisFolderNodes;
        }

        internal static ObservableCollection<ImportFileList> ReadAllImportFiles(ImportHelper.FolderNode thisNode)
        {
            var fileList = new ObservableCollection<ImportFileList>();
            string tDevicePath = thisNode.FolderPath;
            List<string> tExtensions = thisNode.ExtensionList;

            if (Directory.Exists(tDevicePath))
            {
                DirectoryInfo d = new DirectoryInfo(tDevicePath);

                // Only files directly in the folder are listed; the lower-cased extension must
                // appear in ExtensionList, whose entries therefore need the leading dot and lower
                // case.
                IEnumerable<FileInfo> fi = d.GetFiles("*.*", SearchOption.TopDirectoryOnly).Where(s => tExtensions.Contains(Path.GetExtension(s.FullName.ToLower())));

                foreach (FileInfo tFileInfo in fi)
                {
                    // FileLengthSeconds is left at 0; the length is only available as the text
                    // from GetPlayLength.
                    fileList.Add(new ImportFileList { DictationFileInfo = tFileInfo, FileName = tFileInfo.Name, FileFullPath = tFileInfo.FullName, FileCreatedDate = tFileInfo.CreationTime, FileLength = GetPlayLength(tFileInfo), FileLengthSeconds = 0});
                }
            }
            return fileList;
        }

        /// <summary>
        /// Truncates to whole seconds; zero or negative input gives "00:00", under an hour "mm:ss",
        /// otherwise "hh:mm:ss". Example: 3725.9 gives 3725 s, 62 minutes, then 1 h 2 min 5 s,
        /// "01:02:05".
        /// </summary>
        public static string SecondsToTimeString(double thisSeconds)
        {
            string timeString = "00:00";
            long h = 0, m = 0, s;
            s = (long)thisSeconds;
            if (s > 0)
            {
                // Sekunden in Minuten
                m = s / 60;
                if (m > 59)
                {
                    h = m / 60;
                    m %= 60;
                }
                // restliche Sekunden
                s %= 60;

                if (h > 0)
                {
                    timeString = h.ToString().PadLeft(2, '0') + ":" + m.ToString().PadLeft(2, '0') + ":" + s.ToString().PadLeft(2, '0');
                }
                else
                {
                    timeString = m.ToString().PadLeft(2, '0') + ":" + s.ToString().PadLeft(2, '0');
                }
            }
            return timeString;
        }

        /// <summary>
        /// Estimates play time for .dss and .ds2 files only, by dividing the byte length by a fixed
        /// constant per format; other formats and missing files give "00:00". Example: a
        /// 190000-byte .dss gives 100 s, "01:40"; a 13309200-byte .ds2 gives 3600 s, "01:00:00".
        /// </summary>
        public static string GetPlayLength(FileInfo fileInfo)
        {
            string timeString = "00:00";
            long h = 0, m = 0, s = 0;
            if (fileInfo.Exists)
            {
                if (fileInfo.Extension.ToLower() == ".dss" || fileInfo.Extension.ToLower() == ".ds2")
                {
                    s = fileInfo.Length;
                    if (s > 0)
                    {
                        if (fileInfo.Extension.ToLower() == ".ds2")
                            s = s / 3697;
                        else
                            s = s / 1900;

                        // Sekunden in Minuten
                        m = s / 60;
                        if (m > 59)
                        {
                            h = m / 60;
                            m %= 60;
                        }
                        // restliche Sekunden
                        s %= 60;

                        if (h > 0)
                        {
                            timeString = h.ToString().PadLeft(2, '0') + ":" + m.ToString().PadLeft(2, '0') + ":" + s.ToString().PadLeft(2, '0');
                        }
                        else
                        {
                            timeString = m.ToString().PadLeft(2, '0') + ":" + s.ToString().PadLeft(2, '0');
                        }
                    }
                }
            }
            return timeString;
        }

        /// <summary>
        /// The setting has the form "count-flags" with one '0' or '1' per device. Keeping the dash
        /// and then skipping (int)importDevice characters reads the flag at 1-based position
        /// importDevice, e.g. "17-0100" with value 2 gives true; without a dash the first two
        /// characters are dropped instead. An empty setting gives false.
        /// </summary>
        public static bool GetExternMobileDevice(ImportDevices importDevice)
        {
            string tmpStr = ValreRiaIni.GetExternMobileDevice;
            bool result = false;
            if (tmpStr.Length > 0)
            {
                if (tmpStr.IndexOf("-") > -1)
                    tmpStr = tmpStr.Substring(tmpStr.IndexOf("-"));
                else
                    tmpStr = tmpStr.Substring(2);
                tmpStr = tmpStr.Substring((int)importDevice);
                result = (tmpStr.Substring(0, 1) == "1" ? true : false);
            }
            return result;
        }

        /// <summary>
        /// Replaces the flag at 1-based position (int)importDevice in the text after the dash and
        /// prefixes "17-" again, e.g. value 2 on "17-0000" gives "17-0100"; the value must be at
        /// least 1 for Substring to work. An empty setting stays empty when clearing, and when
        /// setting is first padded with zeros.
        /// </summary>
        public static void SetExternMobileDevice(ImportDevices importDevice, bool activeDevice)
        {
            string tmpStr = ValreRiaIni.GetExternMobileDevice;
            string tmpChar = (activeDevice) ? "1" : "0";
            if (tmpStr.Length > 0)
            {
                if (tmpStr.IndexOf("-") > -1)
                    tmpStr = tmpStr.Substring(tmpStr.IndexOf("-") + 1);
                else
                    tmpStr = tmpStr.Substring(2);
                tmpStr = tmpStr.Substring(0, (int)importDevice - 1) + tmpChar + tmpStr.Substring((int)importDevice);
                tmpStr = MAX_MB_DV_NOW.ToString() + "-" + tmpStr;
            }
            else
            {
                if (activeDevice)
                {
                    tmpStr = tmpStr.PadLeft(MAX_MOBILE_DEVICES - 1, '0');
                    tmpStr = tmpStr.Substring(0, (int)importDevice - 1) + tmpChar + tmpStr.Substring((int)importDevice);
                    tmpStr = MAX_MB_DV_NOW.ToString() + "-" + tmpStr;
                }
            }
            // Written back in every case, including the unchanged empty string.
            ValreRiaIni.GetExternMobileDevice = tmpStr;
        }
        #endregion

        #region needed Classes
        /// <summary>
        /// Common properties of tree nodes. Children is settable only inside the assembly: file
        /// nodes set it to null, folder nodes to a collection.
        /// </summary>
        public class SystemNodeBase
        {
            /// <summary>
            /// internal ID: Item-Hash
            /// </summary>
            public int ID { get; set; }

            public string Name { get; set; }

            public string HiddenName { get; set; }

            public string TooltipText { get; set; }

            public DateTime DateCreated { get; set; }

            public DateTime DateModified { get; set; }

            public bool IsFile { get; set; }

            // eindeutige Unterscheidung zu IsFile 
            public bool IsFolder { get; set; }

            /// <summary>
            /// Roots take the device's visibility setting; subfolders created by
            /// AddFilesAndFolderRecursive are always visible.
            /// </summary>
            public bool IsVisible { get; set; }

            /// <summary>
            /// Root flag from ScanFolder; AddImportDeviceInfo and RemoveImportDeviceInfo match only
            /// nodes where it is false.
            /// </summary>
            public bool IsManuell { get; set; }

            /// <summary>
            /// The device name is copied into every node of that device's tree.
            /// </summary>
            public string ParentDevice { get; set; }

            /// <summary>
            /// May hold a placeholder such as "#opendevicelist#" or "" instead of a real directory.
            /// </summary>
            public string FolderPath { get; set; }

            public string ShowFolderPath { get; set; }

            /// <summary>
            /// Subfolders receive the root's list instance, so changing it for one node changes it
            /// for the whole tree.
            /// </summary>
            public List<string> ExtensionList { get; set; }

            public ObservableCollection<SystemNodeBase> Children { get; internal set; }

        }

        /// <summary>
        /// Produced by ScanFiles; it never has children.
        /// </summary>
        public class FileNode : SystemNodeBase
        {
            public System.IO.FileInfo FileInfo { get; set; }

            /// <summary>
            /// bytes
            /// </summary>
            public long FileSize { get; set; }

            public FileNode()
            {
                Children = null;
                IsFile = true;
                IsFolder = false;
                IsManuell = false;
            }
        }

        /// <summary>
        /// The constructor gives a visible, non-manual node with an empty Children collection;
        /// ScanFolder and AddFilesAndFolderRecursive assign their own collections anyway.
        /// </summary>
        public class FolderNode : SystemNodeBase
        {
            public System.IO.DirectoryInfo FolderInfo { get; set; }

            public FolderNode()
            {
                Children = new ObservableCollection<SystemNodeBase>();
                IsFile = false;
                IsFolder = true;
                IsVisible = true;
                IsManuell = false;
            }
        }

        /// <summary>
        /// Column keys numbered 0 to 3 in declaration order.
        /// </summary>
        public enum StandardFieldNameKeys
        {
            ColumnWaveSymbol,
            ColumnFileName,
            ColumnFileCreatedDate,
            ColumnFileLength
        }
        #endregion
    }
}
