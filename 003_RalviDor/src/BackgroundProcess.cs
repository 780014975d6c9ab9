/*
 * Turns the dictation folders on disk into the data the workflow views show. GetTreeListOfFolders
 * builds one tree node per visible subfolder, with its user image and counts. GetWorkFlowData,
 * RefreshChoosenFolder and GetAllFolderFilesWithFilter all feed GetAllFolderFiles, which makes one
 * DictationList row per dictation .wav or .wav.enc file. Facts are read from file names carrying
 * "@@n$" markers, and CreateDictationStatistic collects the files of a folder and of its erl, docs
 * and send subfolders. OrganizeUserImages keeps user images in step between LocalBasePath\_dnsclip
 * and the dictation folders. Static caches persist across calls, and several ValreRiaIni settings
 * are written here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Cache;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace RalviDor
{
    public static class BackgroundProcess
    {
        /// <summary>
        /// Windows message number for setting a window's text; it goes with the SendMessage import
        /// below, whose string lParam carries the text to set.
        /// </summary>
        private const uint WM_SETTEXT = 0xC;
        /// <summary>
        /// Imports user32 SendMessage with a string as lParam; with CharSet.Auto the runtime
        /// marshals that string as Unicode on current Windows versions.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, string lParam);

        // local debug name.
        public static string debugName
        {
            // Every read returns the same constant text, and the empty setter discards any
            // assignment. All DebugFile.SetDebugText calls in this class pass it as their source
            // tag, so the log can be filtered by it.
            get { return "BackgroundProcess"; }
            set { }
        }

        #region Structs 

        /// <summary>
        /// Chooses which side a refresh reads. NetBasePath stands for ValreRiaIni.NetBasePath and
        /// ownuser.xml. LocalBasePath stands for ValreRiaIni.LocalBasePath, LocalTypistPath and
        /// ownuser-local.xml. GetWorkFlowData, RefreshChoosenFolder and ReadFolderXML test the
        /// value in exactly this way.
        /// </summary>
        public enum DictationFolder
        {
            NetBasePath = 0,
            LocalBasePath = 1
        }

        /// <summary>
        /// Filled by ReadFolderXML from the children of a DirectoryInfo element. Both fields stay
        /// null when the XML file or that element is missing, and GetWorkFlowData tests Path for
        /// null before it compares paths.
        /// </summary>
        public struct WFDirectoryInfo
        {
            public string Path;
            public string LastChoosenFolder;
        }

        /// <summary>
        /// Filled by ReadFolderXML from the OwnUser element. The two FENBETEC fields come from the
        /// elements FENBETECCustomer and FENBETECUser, the names GetWorkFlowData writes.
        /// </summary>
        public struct OwnUser
        {
            public string Name;
            public string EMail;
            public string FENBETECCustomerNumber;
            public string FENBETECUserNumber;
            public string ImagePath;
        }

        /// <summary>
        /// One fileinfo entry under an attachmentlist element. ReadFolderXML parses both dates with
        /// the exact pattern dd-MM-yyyy HH:mm:ss, so any other form throws while the file is read.
        /// </summary>
        public struct AttachmentFiles
        {
            public string Filename;
            public long Length;
            public System.DateTime CreateDate;
            public System.DateTime LastAccessDate;
        }

        /// <summary>
        /// One dictation entry read back from a FolderListFiles element. ReadFolderXML always gives
        /// AttachmentFiles a new list, even when no attachmentlist child follows, so the list is
        /// never null after a read.
        /// </summary>
        public struct FolderFiles
        {
            public string Filename;
            public long Length;
            public System.DateTime CreateDate;
            public System.DateTime LastAccessDate;
            public List<AttachmentFiles> AttachmentFiles;
        }

        /// <summary>
        /// One of the four file groups of a folder as saved in XML. Type is preset to unfinished,
        /// finished, document or send from the element name and can be overridden by a Type child.
        /// The sums stay strings; GetAllFolderFiles converts SumOfAllFiles with Convert.ToInt32,
        /// where a missing value counts as 0.
        /// </summary>
        public struct FolderStatistic
        {
            public string Type;
            public string Path;
            public string SumOfAllFiles;
            public string SumOfAllFileTimes;
            public List<FolderFiles> thisFolderFiles;
        }

        /// <summary>
        /// Saved state of one dictation folder. GetWorkFlowData compares ImageLength and IsNewImage
        /// against the current image to decide on RefreshImages. GetAllFolderFiles reads
        /// FolderStatistic[0] to tell whether the folder holds new dictations.
        /// </summary>
        public struct FolderInfos
        {
            public string Path;
            public string Name;
            public string EMail;
            public string ImagePath;
            public long ImageLength;
            public string Channel;
            public bool IsNewImage;
            public List<FolderStatistic> FolderStatistic;
        }

        /// <summary>
        /// Everything ReadFolderXML takes from ownuser.xml or ownuser-local.xml. thisFolderInfos
        /// stays null when the file or its FolderList element is missing, and both callers test for
        /// that before they use it.
        /// </summary>
        public struct FolderListing
        {
            public WFDirectoryInfo thisDirectoryInfo;
            public OwnUser thisOwnUser;
            public List<FolderInfos> thisFolderInfos;
        }

        /// <summary>
        /// Result of CreateDictationStatistic for one folder. The folder itself holds the
        /// unfinished dictations; its erl, docs and send subfolders hold the finished, document and
        /// sent groups. Time sums are whole minutes from GetSumTimeinMinutes. A group whose
        /// subfolder is missing or unreadable keeps a null list and zero sums.
        /// </summary>
        public struct FolderStatisticDetail
        {
            public string PathOfUnfinishedFiles;
            public int SumOfUnfinishedFiles;
            public int SumOfUnfinishedFilesTime;
            public IEnumerable<FileInfo> ListOfUnfisishedFiles;

            public string PathOfFinishedFiles;
            public int SumOfFinishedFiles;
            public int SumOfFinishedFilesTime;
            public IEnumerable<FileInfo> ListOfFinishedFiles;

            public string PathOfDocumentFiles;
            public int SumOfDocumentFiles;
            public int SumOfDocumentFilesTime;
            public IEnumerable<FileInfo> ListOfDocumentFiles;

            public string PathOfSendFiles;
            public int SumOfSendFiles;
            public int SumOfSendFilesTime;
            public IEnumerable<FileInfo> ListOfSendedFiles;
        }

        public struct TreeFolderList
        {
            public string Path;
            public string Name;
            public string UserImagePath;
            public long UserImageLength;
            public string EMailOfUser;
            public FolderStatisticDetail thisFolderStatistic;
        }

        /// <summary>
        /// Entry of the static openedPictures cache, which keeps loaded tree images across calls of
        /// GetTreeListOfFolders. The key is fullName together with length, so a replaced image file
        /// of another size misses the cache and is loaded again. An entry is only removed when its
        /// file turns up with a new length, so the cache grows with the number of distinct images
        /// shown.
        /// </summary>
        private struct BitmapClipboard
        {
            public BitmapImage bitmap;
            public string fullName;
            public long length;
        }

        #endregion

        #region Eventdelegations

        // Declare the event.
        public static event ProcessingGridKeyDel ProcessingKey;

        /// <summary>
        /// Raises ProcessingKey and passes its result back to the caller. With several subscribers,
        /// the multicast call returns the value of the last handler; with none, the method returns
        /// null without invoking anything.
        /// </summary>
        public static object OnProcessingKey(GridViewHelper.ProcessingWFGridKeys processKey, object keyValue)
        {
            if (ProcessingKey != null)
                return ProcessingKey(processKey, keyValue); // If invoking by using += or -=.
            return null;
        }
        #endregion Eventdelegations

        /// <summary>
        /// Extensions of companion files that are not listed as plain attachments.
        /// GetAllFolderFiles checks this array in two ways: by exact extension for .llk link lines
        /// and attachment files, and by substring of the whole name when it picks attachment
        /// candidates. The image extensions belong to it as well, so link lines with those
        /// extensions reach the photo branch instead.
        /// </summary>
        internal static string[] strArrExtensions = { ".llk", ".fin", ".uer", ".who", ".flg", ".cpy", ".trg",
                                                        ".bak", ".dra", ".dud", ".jpg", ".gif", ".png", ".bmp", ".eb", ".dr_", ".drd", ".syn", ".awr", ".awa", ".awl" };

        /// <summary>
        /// Image extensions, each plain and with .enc appended. Companion files whose names contain
        /// any of them become Photos entries rather than Attachment entries.
        /// </summary>
        internal static string[] strArrImageExtensions = { ".jpg", ".gif", ".png", ".bmp", ".jpg.enc", ".gif.enc", ".png.enc", ".bmp.enc" };

        /// <summary>
        /// Work subfolders of a dictation folder. When a typist path ends with one of them,
        /// GetWorkFlowData splits that suffix off and appends it to every folder it scans. Example:
        /// X:\d\ab\erl gives the folder X:\d\ab and the suffix \erl. EndsWith is case-sensitive, so
        /// \ERL is not split.
        /// </summary>
        internal static string[] strSubFolders = { "\\send", "\\docs", "\\erl" };

        /// <summary>
        /// A companion file whose lowercase name contains a digit followed by .txt sets the STM
        /// flag of its dictation to 1. Such files are also kept out of the attachment list.
        /// </summary>
        internal static string[] strArrSMSExtensions = { "1.txt", "2.txt", "3.txt", "4.txt", "5.txt", "6.txt", "7.txt", "8.txt", "9.txt", "0.txt" };

        // save threadState.
        internal static bool isGetTreefolderActive = false;

        // save opened image from silhouette.
        private static List<BitmapClipboard> openedPictures = new List<BitmapClipboard>();
        /// <summary>
        /// Results of the silhouette analysis, keyed by file name and size. Each version of an
        /// image is analysed once, failures included, and the cache persists for the life of the
        /// process.
        /// </summary>
        internal static List<IsSilhoutteImage> listSilhouette = new List<IsSilhoutteImage>();

        /// <summary>
        /// Bit flags combined with |, so a caller gets their sum. Example: RefreshImages with
        /// RefreshStatistic gives 3, all four data flags give 15, and adding RefreshEnd gives 31.
        /// </summary>
        internal enum RefreshEventType { RefreshImages = 1, RefreshStatistic = 2, RefreshThisFolder = 4, RefreshTree = 8, RefreshEnd = 16 };

        #region Tree Methods

        /// <summary>
        /// Builds the tree nodes for every visible subfolder of dictationFolders, or only for
        /// onlyFavoriteFolder when that folder exists. Each node gets its name, user image, counts,
        /// statistic entries and flags. The list is then ordered with the own user's folder first
        /// and the others by name. Any exception is swallowed, and the nodes built so far are
        /// returned unsorted; a missing dictationFolders gives an empty collection.
        /// </summary>
        internal static ObservableCollection<TreeViewList> GetTreeListOfFolders(string dictationFolders, string onlyFavoriteFolder = "")
        {
            // create treeviewlist
            ObservableCollection<TreeViewList> thisTreeViewList = new ObservableCollection<TreeViewList>();

            // ausgeblendete Verzeichnisse
            string strHideDirectories = ValreRiaIni.DontShowFolders;

            // Created once per call. It is only used for the silhouette check of images that have
            // no entry in listSilhouette yet.
            DotNet openCVHelper = new DotNet();

            try
            {
                if (Directory.Exists(dictationFolders))
                {
                    string DontShowFolders = ValreRiaIni.DontShowFolders;
                    string TitleCheck = ValreRiaIni.TitleCheck;
                    bool IsPlayer = ValreRiaIni.IsPlayer;
                    // These settings are read once before the loop. ShortCut keeps the value from
                    // before OrganizeUserImages runs, and that call may store a new
                    // ValreRiaIni.TypistShortcut.
                    string ShortCut = ValreRiaIni.TypistShortcut;
                    string strAutoWrite = ValreRiaIni.AutoWriteOneUser;
                    // Leaf names skipped without regard to case. Every name that starts with an
                    // underscore, such as _dnsclip, is skipped as well by the filter below.
                    var notDictationFolders = new[] { "media", "phrase", "cpw", "de", "de-de", "dpb", "drl", "en", "hilfe", "sound", "backup" };


                    // start list of the folders
                    DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "DictationFolder: " + dictationFolders); 
                    // GetDirectories runs at once, but the Where filter is deferred and runs again
                    // on each enumeration: once inside OrganizeUserImages and once at ToList
                    // below. DontShowFolders is searched for an asterisk, the full lowercase path
                    // and another asterisk. Example: under a base with the subfolders _dnsclip,
                    // Media and ab, only ab is kept.
                    IEnumerable<string> ienumerableAllDirectories = Directory.GetDirectories(dictationFolders).Where(s => {
                        var leafname = Path.GetFileName(s);
                        return !leafname.StartsWith("_") && DontShowFolders.IndexOf("*" + s.ToLower() + "*") == -1
                                    && !notDictationFolders.Contains(leafname, StringComparer.OrdinalIgnoreCase);
                    }); //this alone parses all directory but _


                    #region Refresh User Image methode direkt bei baumerstellung machen

                    // With the new image method the user images are synchronised before any node
                    // is built, so the nodes below already see the copied images. When
                    // dictationFolders does not contain LocalBasePath (both compared in
                    // lowercase), the local base is synchronised too, using the same filter.
                    if (ValreRiaIni.NewUserImageMethode == true)
                    {
                        BackgroundProcess.OrganizeUserImages(ienumerableAllDirectories, dictationFolders);

                        if (dictationFolders.ToLower().IndexOf(ValreRiaIni.LocalBasePath.ToLower()) == -1)
                        {
                            string strDictationFolders = ValreRiaIni.LocalBasePath;

                            if (Directory.Exists(strDictationFolders))
                            {
                                IEnumerable<string> ienumerableLocalAllDirectories = Directory.GetDirectories(strDictationFolders).Where(
                                                                                        s =>
                                                                                        {
                                                                                            var leafname = Path.GetFileName(s);
                                                                                            return !leafname.StartsWith("_") && DontShowFolders.IndexOf("*" + s.ToLower() + "*") == -1
                                                                                                        && !notDictationFolders.Contains(leafname, StringComparer.OrdinalIgnoreCase);
                                                                                        }); //this alone parses all directory but _

                                BackgroundProcess.OrganizeUserImages(ienumerableLocalAllDirectories, strDictationFolders);
                            }
                        }
                    }
                    #endregion

                    #region displayfolderlist

                    // file list erstellen
                    List<string> displayFolderList = new List<string>();

                    if (IsPlayer == true)
                    {
                        displayFolderList = OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.DragonPlayerIsBGSRFolder).ToList();
                    }
                    else
                    {
                        displayFolderList = OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.DragonRecIsBGSRFolder).ToList();
                    }
                    #endregion

                    DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "1");

                    if (ienumerableAllDirectories != null)
                    {
                        List<string> listOfDirectories = ienumerableAllDirectories.ToList();
                        DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "Count: " + listOfDirectories.Count);
                        // check list of folder for containing elements
                        if (listOfDirectories.Count > 0)
                        {
                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "2");
                            // fill with all directory list

                            #region folder check list

                            List<string> containList = new List<string>();
                            // Each line of the folder check list is a base path followed by folder
                            // names, separated by the character with code 1. The last line whose
                            // start equals dictationFolders plus that separator, ignoring case,
                            // decides containList. If no line matches, the list stays empty and no
                            // node gets IsFolderCheck.
                            string[] strArrFolderCheckList = OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.FolderCheckList);

                            foreach (string strFolderCheckList in strArrFolderCheckList)
                            {
                                string ThisDictationFolderString = dictationFolders;
                                // A backslash directly before the first separator means the line
                                // stores the base with a trailing backslash, so one is added here
                                // to let both forms compare equal.
                                if (strFolderCheckList.IndexOf("\\" + (char)1) > -1)
                                {
                                    if (!ThisDictationFolderString.EndsWith("\\"))
                                    {
                                        ThisDictationFolderString += "\\";
                                    }
                                }

                                if (strFolderCheckList.ToLower().StartsWith(ThisDictationFolderString.ToLower() + (char)1))
                                {
                                    // Example: the line X:\d\ + separator + ab + separator + " cd"
                                    // + separator splits into X:\d\, ab, " cd" and an empty part.
                                    // Dropping the first part and the empty last part leaves ab
                                    // and " cd".
                                    containList = strFolderCheckList.Split((char)1).ToList();
                                    containList.Remove(containList.First());

                                    if (containList.Last() == "")
                                    {
                                        containList.Remove(containList.Last());
                                    }
                                }
                            }

                            string DefaultFolder = ValreRiaIni.StandardFolder;
                            #endregion

                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3");

                            // erzeuge einen neuen Baum nach favoriten-Ordner
                            if (onlyFavoriteFolder != "" && Directory.Exists(onlyFavoriteFolder))
                            {
                                // A favourite folder that exists replaces the whole list, so only
                                // its node is built. A favourite that does not exist is ignored,
                                // and all folders are listed.
                                listOfDirectories.Clear();
                                listOfDirectories.Add(onlyFavoriteFolder);
                            }

                            // loop through all directories
                            foreach (string oneDirectory in listOfDirectories)
                            {
                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.1");

                                // Folders that vanished since the listing, or for which the
                                // current user lacks Modify rights, are left out of the tree.
                                if (!Directory.Exists(oneDirectory) || (Directory.Exists(oneDirectory) && !FileSystemHelper.HasAccess(new System.IO.DirectoryInfo(oneDirectory), FileSystemRights.Modify)))
                                {
                                    continue;
                                }

                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.2");

                                // hide Directories
                                if (strHideDirectories.ToLower().Contains("*" + oneDirectory.ToLower() + "*"))
                                {
                                    // Repeats the hide check with the asterisk-wrapped full path,
                                    // this time lowercasing both the setting and the path.
                                    continue;
                                }

                                // zusammensammeln der einzelnen Informationen
                                TreeViewList thisTreeViewObject = new TreeViewList();

                                thisTreeViewObject.Path = oneDirectory;
                                DirectoryInfo oneDirectoryInfo = new DirectoryInfo(oneDirectory);
                                // Image files directly in the folder whose names contain ^. The
                                // part before ^ is the user name and the part after it, up to the
                                // extension, is the e-mail. Only the first match is used, and
                                // GetFiles gives no fixed order.
                                IEnumerable<FileInfo> userImageFiles = oneDirectoryInfo.GetFiles("*^*.*").Where(s => s.Extension.ToLower() == ".png" || s.Extension.ToLower() == ".jpg" || s.Extension.ToLower() == ".bmp" || s.Extension.ToLower() == ".gif");

                                // sammle Statistic Daten
                                FolderStatisticDetail thisStatisticFolder = CreateDictationStatistic(oneDirectory);

                                // The statistics read the folder and its erl, docs and send
                                // subfolders. An exception here, for instance from an unreadable
                                // folder, leaves the loop through the outer catch and ends the
                                // whole tree build.
                                thisTreeViewObject.UnFinishedFilesCount = thisStatisticFolder.SumOfUnfinishedFiles.ToString();
                                thisTreeViewObject.FinishedFilesCount = thisStatisticFolder.SumOfFinishedFiles.ToString();
                                thisTreeViewObject.IsGo = false;
                                bool isImagePresent = false;

                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.3");

                                if (userImageFiles != null)
                                {
                                    if (userImageFiles.ToList().Count > 0)
                                    {
                                        string thisUserName;

                                        #region Tree-ImageBitmap-Maximun

                                        // The image is only looked at when the setting allows
                                        // images in the tree. Otherwise the node keeps no bitmap
                                        // and length 0.
                                        if (ValreRiaIni.TreeShowFolderImages == true)
                                        {
                                            // A cache hit needs the same path, ignoring case, and
                                            // the same length. The stored bitmap is then reused
                                            // without opening the file again.
                                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.3.1");

                                            // suche nach Bild im Speicher
                                            IEnumerable<BitmapClipboard> queryBitmap = openedPictures.Where(s => s.fullName.ToLower() == userImageFiles.First().FullName.ToLower()
                                                                                                                                  && s.length == userImageFiles.First().Length);

                                            // wenn noch nicht im speicher, dann löschen und neu laden
                                            if (queryBitmap.ToList().Count == 0)
                                            {
                                                // A cached entry with the same name but another
                                                // length is stale. Only the first such entry is
                                                // removed before the image is analysed and loaded
                                                // again.
                                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.3.2");

                                                // suche auf Namen-Übereinstimmung nach bild im speicher
                                                queryBitmap = openedPictures.Where(s => s.fullName.ToLower() == userImageFiles.First().FullName.ToLower());

                                                // lösche im speicher
                                                if (queryBitmap.ToList().Count > 0)
                                                {
                                                    openedPictures.Remove(queryBitmap.First());
                                                }

                                                // Silhouette-suche im speicher
                                                if (listSilhouette.Any() != true)
                                                {
                                                    listSilhouette = new List<IsSilhoutteImage>();
                                                }

                                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.3.3");

                                                // Gives the current size, which is part of the
                                                // silhouette cache key.
                                                FileInfo thisUserImage = new FileInfo(userImageFiles.First().FullName);

                                                // suche nach Silhouette
                                                var querySilhouetteImage = listSilhouette.Where(s => s.Filename.ToLower() == userImageFiles.First().FullName.ToLower() &&
                                                                                                     (thisUserImage.Length == s.FileSize));
                                                // Looks up an earlier silhouette result for this
                                                // exact file name and size; without one the analysis
                                                // runs and its result is stored.
                                                int resultSilhouette = -1;
                                                // wenn in der Liste vorhanden, dann in der liste nachschauen
                                                if (querySilhouetteImage.Count() > 0)
                                                {
                                                    resultSilhouette = querySilhouetteImage.First().IsSilhouette;
                                                }
                                                else // sonst Analyse durchführen
                                                {

                                                    // The result is stored even when it is -1, so an
                                                    // image that fails analysis is not analysed again
                                                    // until its size changes.
                                                    resultSilhouette = openCVHelper.IsImageSilhouette(userImageFiles.First().FullName);

                                                    // und Wert in Liste speichern
                                                    listSilhouette.Add(new IsSilhoutteImage
                                                    {
                                                        Filename = userImageFiles.First().FullName,
                                                        FileSize = thisUserImage.Length,
                                                        IsSilhouette = resultSilhouette
                                                    });
                                                }

                                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.3.4");

                                                if (resultSilhouette != -1)  // -1 = Fehler, 0 = kein Silhoutte, 1 = Silhoutte
                                                {
                                                    DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.3.4.1");

                                                    // Only images that are no silhouette and have any
                                                    // other size are loaded. All other cases leave the
                                                    // node without a bitmap.
                                                    if (resultSilhouette == 0 && userImageFiles.First().Length != 3207) // 3207 = leeres Image
                                                    {
                                                        try
                                                        {
                                                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.4");

                                                            string thisFilename = userImageFiles.First().FullName;

                                                            // Bild Konvertierung von Bitmap in JPG
                                                            thisFilename = TreeViewHelper.ConvertBitmapToJPG(userImageFiles.First().FullName);

                                                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.4.1");

                                                            // Drehung wiederherstellen
                                                            thisFilename = TreeViewHelper.RotateImge(thisFilename);

                                                            Uri imageUri = new Uri(thisFilename);

                                                            BitmapImage bitmap = new BitmapImage();

                                                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.4.2");
                                                            bitmap.BeginInit();
                                                            // The second CacheOption assignment wins. OnLoad
                                                            // decodes the whole image during EndInit, so the
                                                            // file is not held open afterwards. IgnoreImageCache
                                                            // and BypassCache make a changed file under the same
                                                            // path be read again rather than taken from an
                                                            // earlier load.
                                                            bitmap.CacheOption = BitmapCacheOption.None;
                                                            bitmap.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                                                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                                                            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                                                            bitmap.UriSource = imageUri;

                                                            bitmap.EndInit();

                                                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.4.3");

                                                            thisTreeViewObject.UserImagePath = bitmap;
                                                            thisTreeViewObject.UserImageLength = userImageFiles.First().Length;
                                                            thisTreeViewObject.UserImagePathFile = userImageFiles.First().FullName;

                                                            // Remembered so the next tree build reuses this
                                                            // bitmap for as long as the file keeps its length.
                                                            openedPictures.Add(new BitmapClipboard() { bitmap = bitmap, fullName = userImageFiles.First().FullName, length = userImageFiles.First().Length });

                                                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.5");
                                                        }
                                                        catch
                                                        {
                                                            thisTreeViewObject.UserImagePath = null;
                                                            thisTreeViewObject.UserImageLength = (long)0;
                                                            thisTreeViewObject.UserImagePathFile = "";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        thisTreeViewObject.UserImagePath = null;
                                                        thisTreeViewObject.UserImageLength = (long)1;
                                                        thisTreeViewObject.UserImagePathFile = "";
                                                    }
                                                }
                                                else
                                                {
                                                    thisTreeViewObject.UserImagePath = null;
                                                    thisTreeViewObject.UserImageLength = (long)0;
                                                    thisTreeViewObject.UserImagePathFile = "";
                                                }
                                            }
                                            else // sonst in einem Zug laden
                                            {
                                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.3.5");

                                                // Cache hit. UserImagePathFile stays empty here,
                                                // unlike after a fresh load.
                                                thisTreeViewObject.UserImagePath = queryBitmap.First().bitmap;
                                                thisTreeViewObject.UserImageLength = queryBitmap.First().length;
                                                thisTreeViewObject.UserImagePathFile = "";
                                            }
                                        }
                                        else
                                        {
                                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.3.6");

                                            // With tree images switched off, no image is loaded
                                            // and the length stays 0.
                                            thisTreeViewObject.UserImagePath = null;
                                            thisTreeViewObject.UserImageLength = (long)0;
                                            thisTreeViewObject.UserImagePathFile = "";
                                        }
                                        #endregion

                                        DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.6");

                                        // ImageUserName is the text before the first ^, and
                                        // EMailOfUser is the text after it up to the last dot.
                                        // Example: ab^xy.png gives ab and xy; ab^.png gives ab and
                                        // an empty e-mail.
                                        thisUserName = userImageFiles.First().Name;
                                        thisTreeViewObject.Name = "";
                                        // The node name is always the folder's leaf name, never
                                        // the user name taken from the image.
                                        thisTreeViewObject.Name = oneDirectory.Substring(oneDirectory.LastIndexOf("\\") + 1) + thisTreeViewObject.Name;
                                        thisTreeViewObject.ImageUserName = thisUserName.Substring(0, thisUserName.IndexOf("^")) + "";
                                        thisTreeViewObject.EMailOfUser = thisUserName.Substring(thisUserName.IndexOf("^") + 1);
                                        thisTreeViewObject.EMailOfUser = thisTreeViewObject.EMailOfUser.Substring(0, thisTreeViewObject.EMailOfUser.LastIndexOf("."));

                                        // Looks up picture files for this folder name. Only the
                                        // first one is examined for the channel and own-user
                                        // markers.
                                        List<string> thisFiles = OptionsHelper.GetUserFileWithExtension(thisTreeViewObject.Name, OptionsHelper.UserFileExtensions.PictureFiles);

                                        if (thisFiles.Count > 0)
                                        {
                                            string sclipFile = thisFiles.First();

                                            // isImagePresent is true only when the file name
                                            // carries @@61$ with some text before the next @@.
                                            // Example: ...@@61$wlan@@.png gives true, while
                                            // ...@@61$@@.png and a name without @@61$ give false.
                                            if (sclipFile.IndexOf("@@61$@@") != -1 || sclipFile.IndexOf("@@61$") == -1)
                                            {
                                                isImagePresent = false;
                                            }
                                            else
                                            {
                                                isImagePresent = true;
                                            }
                                            // The own user's picture is recognised by
                                            // @@98$ownuser@@ in any letter case. IsOwnUser later
                                            // decides whether the e-mail box entry is added.
                                            thisTreeViewObject.IsOwnUser = sclipFile.ToLower().IndexOf("@@98$ownuser@@") > -1 ? true : false;
                                            thisTreeViewObject.SclipFilePath = sclipFile;
                                        }

                                        // Prüfung auf Lizenz
                                        isImagePresent = isImagePresent
                                                         && (TitleCheck != "TITLE_CHECK_PLACEHOLDER" || TitleCheck != "" || IsPlayer == false)
                                                         && (thisTreeViewObject.Name != ShortCut || IsPlayer == true);

                                        // As computed just above, isImagePresent also stays false
                                        // for the folder whose name equals ShortCut, unless the
                                        // program runs as player.
                                        DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.7");
                                    }
                                    else
                                    {
                                        // create name of patient path | skip image searching
                                        thisTreeViewObject.Name = "";
                                        thisTreeViewObject.Name = oneDirectory.Substring(oneDirectory.LastIndexOf("\\") + 1) + thisTreeViewObject.Name;
                                    }

                                    // OldName records the name exactly as built here, so a later
                                    // change of Name can still be traced back to the folder.
                                    thisTreeViewObject.OldName = thisTreeViewObject.Name;
                                    thisTreeViewObject.IsGo = isImagePresent;

                                    // prüft ob ordner verschlüsselt
                                    FolderPasswordManager thisFolderPasswordManager = new FolderPasswordManager();
                                    // A folder counts as encrypted if it has a folder password or,
                                    // failing that, a contact password stored under its name.
                                    thisTreeViewObject.IsFolderEncrypted = thisFolderPasswordManager.IsFolderEncrypted(thisTreeViewObject.Path);

                                    if (thisTreeViewObject.IsFolderEncrypted == false)
                                    {
                                        ContactPasswordManager thisContactPasswordManager = new ContactPasswordManager();
                                        thisTreeViewObject.IsFolderEncrypted = thisContactPasswordManager.ContactPasswordExists(thisTreeViewObject.Name);
                                    }

                                    // Set only for folders that reach this branch, that is,
                                    // folders holding at least one ^ image file.
                                    thisTreeViewObject.LockedDirectory = true;

                                    DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.8");
                                }
                                else
                                {
                                    // create name of patient path | skip image searching
                                    thisTreeViewObject.Name = "";
                                    thisTreeViewObject.Name = oneDirectory.Substring(oneDirectory.LastIndexOf("\\") + 1) + thisTreeViewObject.Name;
                                }

                                // autowrite
                                thisTreeViewObject.IsAutoWrite = thisTreeViewObject.Path.ToLower() == strAutoWrite.ToLower() ? "1" : "0";

                                // IsAutoWrite above is the string "1" only for the folder whose
                                // path equals AutoWriteOneUser, ignoring case. The check-list
                                // names here match either as stored or with a leading space, since
                                // a list line can keep a space after the separator.
                                if (containList.Contains(thisTreeViewObject.Name) || containList.Contains(" " + thisTreeViewObject.Name))
                                {
                                    thisTreeViewObject.IsFolderCheck = true;
                                }

                                // The standard folder is compared with the full path, ignoring
                                // case, so that setting has to hold a full path for a node to
                                // become the favourite.
                                if (DefaultFolder.ToLower() == thisTreeViewObject.Path.ToLower())
                                {
                                    thisTreeViewObject.IsFolderFavorite = true;
                                }

                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.9");

                                #region Statistikanzeige einbinden
                                // Unfinished and finished entries are added for every folder.
                                // Documents and sent entries follow only when isImagePresent is
                                // true or when an image length above 0 meets
                                // ChannelEMailActivated. The e-mail box entry is added only for
                                // the own user with NewEMailClient switched on.
                                StatisticFolderDetail thisStatisticDetail = new StatisticFolderDetail();

                                thisStatisticDetail.KeyOfFilesType = Localization.ucWFTree.TreeUnerledigt;
                                // Plural words are chosen for 0 and for more than 1, the singular
                                // only for exactly 1. Example: one file of 3 minutes gives
                                // TreeUnerledigt (1 TreeDictation-3 TreeMinuten), with the
                                // localized texts filled in.
                                thisStatisticDetail.TextOfFilesType = Localization.ucWFTree.TreeUnerledigt + " ("
                                                                      + thisStatisticFolder.SumOfUnfinishedFiles.ToString() + " "
                                                                      + (thisStatisticFolder.SumOfUnfinishedFiles > 1 || thisStatisticFolder.SumOfUnfinishedFiles == 0 ?
                                                                                Localization.ucWFTree.TreeDictations : Localization.ucWFTree.TreeDictation) + "-"
                                                                      + thisStatisticFolder.SumOfUnfinishedFilesTime.ToString() + " "
                                                                      + (thisStatisticFolder.SumOfUnfinishedFilesTime > 1 || thisStatisticFolder.SumOfUnfinishedFilesTime == 0 ?
                                                                                Localization.ucWFTree.TreeMinuten : Localization.ucWFTree.TreeMinute) + ")";


                                // The same count text without the leading label. The time text
                                // below follows the same plural rule.
                                thisStatisticDetail.SumOfFilesText = thisStatisticFolder.SumOfUnfinishedFiles.ToString() + " "
                                                                     + (thisStatisticFolder.SumOfUnfinishedFiles > 1 || thisStatisticFolder.SumOfUnfinishedFiles == 0
                                                                        ? Localization.ucWFTree.TreeDictations : Localization.ucWFTree.TreeDictation);

                                thisStatisticDetail.SumOfFilesTimeText = thisStatisticFolder.SumOfUnfinishedFilesTime.ToString() + " "
                                                                         + (thisStatisticFolder.SumOfUnfinishedFilesTime > 1 || thisStatisticFolder.SumOfUnfinishedFilesTime == 0
                                                                            ? Localization.ucWFTree.TreeMinuten : Localization.ucWFTree.TreeMinute);

                                // PathOfParent ties the entry to its folder node, and
                                // PathOfFilesType names the folder where these files lie.
                                thisStatisticDetail.PathOfParent = oneDirectory;
                                thisStatisticDetail.PathOfFilesType = thisStatisticFolder.PathOfUnfinishedFiles;
                                thisStatisticDetail.SumOfFiles = thisStatisticFolder.SumOfUnfinishedFiles;
                                thisStatisticDetail.SumOfFilesTime = thisStatisticFolder.SumOfUnfinishedFilesTime;

                                // A null list becomes an empty one, so the view can always
                                // enumerate ListOfFiles.
                                if (thisStatisticFolder.ListOfUnfisishedFiles != null)
                                {
                                    thisStatisticDetail.ListOfFiles = thisStatisticFolder.ListOfUnfisishedFiles.ToList();
                                }
                                else
                                {
                                    thisStatisticDetail.ListOfFiles = new List<FileInfo>();
                                }


                                // Each node gets a new collection, filled in the fixed order
                                // unfinished, finished, documents, sent and e-mail box.
                                thisTreeViewObject.FolderStatistics = new ObservableCollection<StatisticFolderDetail>();
                                thisTreeViewObject.FolderStatistics.Add(thisStatisticDetail);

                                thisStatisticDetail = new StatisticFolderDetail();

                                thisStatisticDetail.KeyOfFilesType = Localization.ucWFTree.TreeErledigt;
                                // Same construction for the finished dictations found in the erl
                                // subfolder.
                                thisStatisticDetail.TextOfFilesType = Localization.ucWFTree.TreeErledigt + " ("
                                                                      + thisStatisticFolder.SumOfFinishedFiles.ToString() + " "
                                                                      + (thisStatisticFolder.SumOfFinishedFiles > 1 || thisStatisticFolder.SumOfFinishedFiles == 0 ?
                                                                            Localization.ucWFTree.TreeDictations : Localization.ucWFTree.TreeDictation) + "-"
                                                                      + thisStatisticFolder.SumOfFinishedFilesTime.ToString() + " "
                                                                      + (thisStatisticFolder.SumOfFinishedFilesTime > 1 || thisStatisticFolder.SumOfFinishedFilesTime == 0 ?
                                                                            Localization.ucWFTree.TreeMinuten : Localization.ucWFTree.TreeMinute) + ")";


                                thisStatisticDetail.SumOfFilesText = thisStatisticFolder.SumOfFinishedFiles.ToString() + " "
                                                                     + (thisStatisticFolder.SumOfFinishedFiles > 1 || thisStatisticFolder.SumOfFinishedFiles == 0
                                                                        ? Localization.ucWFTree.TreeDictations : Localization.ucWFTree.TreeDictation);

                                thisStatisticDetail.SumOfFilesTimeText = thisStatisticFolder.SumOfFinishedFilesTime.ToString() + " "
                                                                         + (thisStatisticFolder.SumOfFinishedFilesTime > 1 || thisStatisticFolder.SumOfFinishedFilesTime == 0
                                                                            ? Localization.ucWFTree.TreeMinuten : Localization.ucWFTree.TreeMinute);

                                thisStatisticDetail.PathOfParent = oneDirectory;
                                thisStatisticDetail.PathOfFilesType = thisStatisticFolder.PathOfFinishedFiles;
                                thisStatisticDetail.SumOfFiles = thisStatisticFolder.SumOfFinishedFiles;
                                thisStatisticDetail.SumOfFilesTime = thisStatisticFolder.SumOfFinishedFilesTime;

                                // The list is null when the erl folder is missing or could not be
                                // read.
                                if (thisStatisticFolder.ListOfFinishedFiles != null)
                                {
                                    thisStatisticDetail.ListOfFiles = thisStatisticFolder.ListOfFinishedFiles.ToList();
                                }
                                else
                                {
                                    thisStatisticDetail.ListOfFiles = new List<FileInfo>();
                                }


                                thisTreeViewObject.FolderStatistics.Add(thisStatisticDetail);
                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.10");

                                // A silhouette sets UserImageLength to 1, so such a folder passes
                                // together with the channel flag, while a folder with a failed
                                // image, length 0, does not.
                                if (isImagePresent == true || (thisTreeViewObject.UserImageLength > 0 && ValreRiaIni.ChannelEMailActivated == true))
                                {

                                    thisStatisticDetail = new StatisticFolderDetail();

                                    thisStatisticDetail.KeyOfFilesType = Localization.ucWFTree.TreeDokumente;
                                    // Documents use document words and show no time text. The time
                                    // sum is still stored in SumOfFilesTime.
                                    thisStatisticDetail.TextOfFilesType = Localization.ucWFTree.TreeDokumente + " ("
                                                                          + thisStatisticFolder.SumOfDocumentFiles.ToString() + " "
                                        + (thisStatisticFolder.SumOfDocumentFiles > 1 || thisStatisticFolder.SumOfDocumentFiles == 0 ? Localization.ucWFTree.TreeSDokumente : Localization.ucWFTree.TreeSDokument) + ")";
                                    thisStatisticDetail.SumOfFilesText = thisStatisticFolder.SumOfDocumentFiles.ToString() + " "
                                        + (thisStatisticFolder.SumOfDocumentFiles > 1 || thisStatisticFolder.SumOfDocumentFiles == 0 ? Localization.ucWFTree.TreeSDokumente : Localization.ucWFTree.TreeSDokument);
                                    thisStatisticDetail.SumOfFilesTimeText = "";
                                    thisStatisticDetail.PathOfParent = oneDirectory;
                                    thisStatisticDetail.PathOfFilesType = thisStatisticFolder.PathOfDocumentFiles;
                                    thisStatisticDetail.SumOfFiles = thisStatisticFolder.SumOfDocumentFiles;
                                    thisStatisticDetail.SumOfFilesTime = thisStatisticFolder.SumOfDocumentFilesTime;

                                    if (thisStatisticFolder.ListOfDocumentFiles != null)
                                    {
                                        thisStatisticDetail.ListOfFiles = thisStatisticFolder.ListOfDocumentFiles.ToList();
                                    }
                                    else
                                    {
                                        thisStatisticDetail.ListOfFiles = new List<FileInfo>();
                                    }

                                    thisTreeViewObject.FolderStatistics.Add(thisStatisticDetail);

                                    thisStatisticDetail = new StatisticFolderDetail();

                                    thisStatisticDetail.KeyOfFilesType = Localization.ucWFTree.TreeGesendete;
                                    // Sent files use file words, and their time text also stays
                                    // empty.
                                    thisStatisticDetail.TextOfFilesType = Localization.ucWFTree.TreeGesendete + " ("
                                                                          + thisStatisticFolder.SumOfSendFiles.ToString() + " "
                                        + (thisStatisticFolder.SumOfSendFiles > 1 || thisStatisticFolder.SumOfSendFiles == 0 ? Localization.ucWFTree.TreeDateien : Localization.ucWFTree.TreeDatei) + ")";
                                    thisStatisticDetail.SumOfFilesText = thisStatisticFolder.SumOfSendFiles.ToString() + " "
                                        + (thisStatisticFolder.SumOfSendFiles > 1 || thisStatisticFolder.SumOfSendFiles == 0 ? Localization.ucWFTree.TreeDateien : Localization.ucWFTree.TreeDatei);
                                    thisStatisticDetail.SumOfFilesTimeText = "";
                                    thisStatisticDetail.PathOfParent = oneDirectory;
                                    thisStatisticDetail.PathOfFilesType = thisStatisticFolder.PathOfSendFiles;
                                    thisStatisticDetail.SumOfFiles = thisStatisticFolder.SumOfSendFiles;
                                    thisStatisticDetail.SumOfFilesTime = thisStatisticFolder.SumOfSendFilesTime;

                                    if (thisStatisticFolder.ListOfSendedFiles != null)
                                    {
                                        thisStatisticDetail.ListOfFiles = thisStatisticFolder.ListOfSendedFiles.ToList();
                                    }
                                    else
                                    {
                                        thisStatisticDetail.ListOfFiles = new List<FileInfo>();
                                    }

                                    thisTreeViewObject.FolderStatistics.Add(thisStatisticDetail);

                                    thisStatisticDetail = new StatisticFolderDetail();
                                }
                                #endregion

                                #region EMail box
                                // The e-mail box entry always shows zero read and zero unread. Its
                                // PathOfFilesType, emailbox- followed by the folder name,
                                // identifies it, and PathOfParent stays empty.
                                if (ValreRiaIni.NewEMailClient == true && thisTreeViewObject.IsOwnUser == true)
                                {
                                    thisStatisticDetail = new StatisticFolderDetail();

                                    thisStatisticDetail.KeyOfFilesType = Localization.ucWFTree.TreeEMailBox;
                                    // The counts are written as literal zeros into the label and
                                    // the two texts.
                                    thisStatisticDetail.TextOfFilesType = Localization.ucWFTree.TreeEMailBox + " (0 " + Localization.ucWFTree.TreeUngelesen + "   0" + Localization.ucWFTree.TreeGelesen + ")";
                                    thisStatisticDetail.SumOfFilesText = "0 " + Localization.ucWFTree.TreeUngelesen;
                                    thisStatisticDetail.SumOfFilesTimeText = "0 " + Localization.ucWFTree.TreeGelesen;
                                    thisStatisticDetail.PathOfParent = "";
                                    thisStatisticDetail.PathOfFilesType = "emailbox-" + thisTreeViewObject.Name;
                                    thisStatisticDetail.SumOfFiles = 0;
                                    thisStatisticDetail.SumOfFilesTime = 0;
                                    thisStatisticDetail.ListOfFiles = new List<FileInfo>();

                                    thisTreeViewObject.FolderStatistics.Add(thisStatisticDetail);
                                }
                                #endregion

                                // Nodes are added in directory order here and sorted after the
                                // loop.
                                thisTreeViewList.Add(thisTreeViewObject);

                                DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "3.11");
                            }

                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "4");

                            // sortierung nach benutzer description
                            if (thisTreeViewList.Count > 0)
                            {
                                // Only reached when the loop finished; after an exception the
                                // unsorted list is returned instead.
                                ObservableCollection<TreeViewList> thisTreeViewListResult = new ObservableCollection<TreeViewList>();

                                // eigener Benutzer zuerst
                                IEnumerable<TreeViewList> querySortList;

                                // Reads TypistShortcut again, which OrganizeUserImages may have
                                // set during this call, and compares it case-sensitively with each
                                // node name.
                                querySortList = thisTreeViewList.Where(s => s.Name == ValreRiaIni.TypistShortcut);

                                if (querySortList != null && querySortList.ToList().Count > 0)
                                {
                                    // Only the first matching node is moved to the front.
                                    thisTreeViewListResult.Add(querySortList.ToList().First());
                                    thisTreeViewList.Remove(querySortList.ToList().First());
                                }

                                // OrderBy keeps the order of equal names and compares with the
                                // current culture's default string comparer.
                                querySortList = thisTreeViewList.OrderBy(s => s.Name);

                                foreach (TreeViewList oneTreeViewObject in querySortList)
                                {
                                    thisTreeViewListResult.Add(oneTreeViewObject);
                                }

                                thisTreeViewList.Clear();
                                // The old collection is cleared and the local variable switched to
                                // the sorted one, which is what the method returns.
                                thisTreeViewList = thisTreeViewListResult;
                            }

                            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "5");
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }

            // Reached after success and after a swallowed exception alike. The debug step markers
            // written above are the only trace of where the build stopped.
            DebugFile.SetDebugText(debugName, 16, "GetTreeListOfFolders", "6");
            return thisTreeViewList;
        }

        #endregion Tree Methods

        #region User Images

        /// <summary>
        /// Copy the user images between the picture folder and the dictation folders
        /// </summary>
        /// <param name="_ienumerableAlldirectories">List of the dictation folders</param>
        /// <param name="DictationPath">Base path of the dictation folders</param>
        public static void OrganizeUserImages(IEnumerable<string> _ienumerableAlldirectories, string DictationPath)
        {
            // Works in three stages. First it finds the own user's image in
            // LocalBasePath\_dnsclip. Then it places copies into the user's dictation and local
            // folders. Finally it aligns each listed folder's image with its _dnsclip counterpart.
            // It returns early when _dnsclip is missing or holds no own-user image, and then no
            // folder is touched.
            IEnumerable<string> ownUserImages = null;

            // The picture store always lies under the local base, whatever DictationPath is.
            string localPicturePath = ValreRiaIni.LocalBasePath;
            if (!localPicturePath.EndsWith("\\"))
            {
                localPicturePath += "\\";
            }

            string localBasePath = ValreRiaIni.LocalBasePath;

            if (!DictationPath.EndsWith("\\"))
            {
                DictationPath += "\\";
            }

            localPicturePath += "_dnsclip\\";

            List<string> listOfDirectories = new List<string>();
            // A null directory list is treated as empty, so only the own-user part runs.
            if (_ienumerableAlldirectories != null)
            {
                listOfDirectories = _ienumerableAlldirectories.ToList();
            }

            if (!Directory.Exists(localPicturePath))
            {
                return;
            }

            // Pictures here are named 1$ + e-mail + @@2$ + folder name + @@ + further fields, the
            // form CreateSclipUser writes. Files carrying @@61$1@@ are excluded from every lookup
            // below.
            IEnumerable<string> sclipImages = Directory.GetFiles(localPicturePath, "1$*@@2$*@@*.*", SearchOption.TopDirectoryOnly)
                                                        .Where(s => (s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".bmp") || s.ToLower().EndsWith(".gif"))
                                                                    && s.IndexOf("@@61$1@@") == -1);

            if (sclipImages == null)
            {
                return;
            }

            // The own user's picture is the one whose lowercase name contains @@98$ownuser@@; with
            // several, the first one listed is used.
            ownUserImages = sclipImages.Where(s => s.ToLower().IndexOf("@@98$ownuser@@") > -1);

            if (ownUserImages == null || ownUserImages.ToList().Count == 0)
            {
                return;
            }

            string ownUserImage = ownUserImages.First();
            UserStringProperties ownUserProperties = new UserStringProperties();
            UserString ownUser = ownUserProperties.FilterFileProperties(ownUserImage);

            // Every call overwrites these three settings from the own user's file name.
            ValreRiaIni.FENBETECUser = ownUser.FENBETECUserNumber;
            ValreRiaIni.FENBETECCustomer = ownUser.FENBETECCustomerNumber;
            ValreRiaIni.TypistShortcut = ownUser.ShortName;

            string localUserFolder = Path.Combine(localBasePath, ownUser.ShortName);
            string dictationUserFolder = Path.Combine(DictationPath, ownUser.ShortName);

            // Each folder created appends @$@ plus the short name to MailNewUsers, so creating
            // both folders appends it twice. DeleteOwnerFolder is set only when the dictation-side
            // folder is new.
            if (ValreRiaIni.CreateUserFolder)
            {
                if (!Directory.Exists(localUserFolder))
                {
                    Directory.CreateDirectory(localUserFolder);
                    ValreRiaIni.MailNewUsers = ValreRiaIni.MailNewUsers + "@$@" + ownUser.ShortName;
                }

                if (!Directory.Exists(dictationUserFolder))
                {
                    ValreRiaIni.DeleteOwnerFolder = true;
                    Directory.CreateDirectory(dictationUserFolder);
                    ValreRiaIni.MailNewUsers = ValreRiaIni.MailNewUsers + "@$@" + ownUser.ShortName;
                }
            }

            // Falls back to NormalNetBasePath when the mobile path is unset or missing.
            if (ValreRiaIni.StandardDNMobilePath == "" || !Directory.Exists(ValreRiaIni.StandardDNMobilePath))
            {
                ValreRiaIni.StandardDNMobilePath = ValreRiaIni.NormalNetBasePath;
            }

            FileInfo ownUserImageFile = new FileInfo(ownUserImage);
            // With the e-mail channel off, the target names carry no e-mail, for example ab^.png.
            string ownEMail = ValreRiaIni.ChannelEMailActivated ? ownUser.OwnEMailAdress : "";

            if (Directory.Exists(dictationUserFolder))
            {
                // Bild im Netz-Ordner des eigenen Benutzers
                IEnumerable<string> userImages = Directory.GetFiles(dictationUserFolder, "*" + ownUser.ShortName + "*^*", SearchOption.TopDirectoryOnly)
                                                            .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".gif"));

                // The target name is the short name, ^, the e-mail and the picture's extension.
                // The search above finds existing images whose names contain the short name and ^
                // and that end in .png, .jpg or .gif.
                string targetImage = "";
                targetImage = Path.Combine(dictationUserFolder, ownUser.ShortName + "^" + ownEMail + ownUserImageFile.Extension);

                // No image yet: the own user's picture is copied in, and a .!ds marker file is
                // left in DictationPath. CopyTo does not overwrite, and an exception here is not
                // caught in this method.
                if (!userImages.Any() || userImages.Count() == 0)
                {
                    if (Directory.Exists(dictationUserFolder) && ownUserImageFile.Exists
                        && (targetImage.ToLower().IndexOf(ValreRiaIni.NormalNetBasePath) > -1 || ownUserImage.ToLower().IndexOf("$ownuser@@") > -1))
                    {
                        ownUserImageFile.CopyTo(targetImage);
                        CreateDeSyncInfoFile(DictationPath, ownUser.ShortName);
                    }
                }
                else
                {
                    string existingImage = userImages.First();

                    // An existing image is replaced only when its name lacks ^ + current e-mail +
                    // a dot. Example: with no e-mail, ab^xy.png lacks ^. and is deleted, then
                    // recopied as ab^.png, while ab^.png is left alone.
                    if (existingImage.ToLower().IndexOf("^" + ownEMail + ".") == -1)
                    {
                        if (File.Exists(existingImage))
                        {
                            FileSystemHelper.LoggedFileDelete(existingImage, "DTSL.BackgroundProcess.OrganizeUserImage net", "");
                        }

                        if (Directory.Exists(dictationUserFolder) && ownUserImageFile.Exists)
                        {
                            if (targetImage.ToLower().IndexOf(ValreRiaIni.NormalNetBasePath) > -1 || ownUserImage.ToLower().IndexOf("$ownuser@@") > -1)
                            {
                                ownUserImageFile.CopyTo(targetImage);
                                CreateDeSyncInfoFile(DictationPath, ownUser.ShortName);
                            }
                        }
                    }
                }

                // Bild im lokalen Ordner des eigenen Benutzers
                if (Directory.Exists(localUserFolder))
                {
                    // The local copy is handled the same way. It is only reached when the
                    // dictation user folder exists, since this block sits inside that check.
                    IEnumerable<string> localUserImages = Directory.GetFiles(localUserFolder, "*" + ownUser.ShortName + "*^*", SearchOption.TopDirectoryOnly)
                                                                .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".gif"));

                    string localTargetImage = Path.Combine(localUserFolder, ownUser.ShortName + "^" + ownEMail + ownUserImageFile.Extension);

                    if (!localUserImages.Any() || localUserImages.Count() == 0)
                    {
                        if (Directory.Exists(localUserFolder) && ownUserImageFile.Exists
                            && (localTargetImage.ToLower().IndexOf(ValreRiaIni.NormalNetBasePath) > -1 || ownUserImage.ToLower().IndexOf("$ownuser@@") > -1))
                        {
                            ownUserImageFile.CopyTo(localTargetImage);
                            CreateDeSyncInfoFile(localBasePath, ownUser.ShortName);
                        }
                    }
                    else
                    {
                        string existingImage = localUserImages.First();

                        if (existingImage.ToLower().IndexOf("^" + ownEMail + ".") == -1)
                        {
                            if (File.Exists(existingImage))
                            {
                                FileSystemHelper.LoggedFileDelete(existingImage, "DTSL.BackgroundProcess.OrganizeUserImage local", "");
                            }

                            if (Directory.Exists(localUserFolder) && ownUserImageFile.Exists)
                            {
                                if (localTargetImage.ToLower().IndexOf(ValreRiaIni.NormalNetBasePath) > -1 || ownUserImage.ToLower().IndexOf("$ownuser@@") > -1)
                                {
                                    ownUserImageFile.CopyTo(localTargetImage);
                                    CreateDeSyncInfoFile(localBasePath, ownUser.ShortName);
                                }
                            }
                        }
                    }
                }
            }

            // Without directories only the own-user part above has run.
            if (listOfDirectories.Count == 0)
            {
                return;
            }

            // Each folder is mapped by its leaf name under DictationPath, so entries from another
            // base refer to the folder of the same name here. Missing folders and pool are
            // skipped.
            foreach (string oneDirectory in listOfDirectories)
            {
                DirectoryInfo thisDirectoryInfo = new DirectoryInfo(oneDirectory);
                string thisfoldername = thisDirectoryInfo.Name;
                string thisFolderPath = Path.Combine(DictationPath, thisfoldername);

                if (!Directory.Exists(thisFolderPath) || thisfoldername.ToLower() == "pool")
                {
                    continue;
                }

                // Images with ^ in the name are searched first; a second search by the folder name
                // follows only when none is found.
                IEnumerable<string> folderImages = Directory.GetFiles(thisFolderPath, "*^*", SearchOption.TopDirectoryOnly)
                                                            .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".gif"));

                if (!folderImages.Any() || folderImages.ToList().Count == 0)
                {
                    folderImages = Directory.GetFiles(thisFolderPath, thisfoldername, SearchOption.TopDirectoryOnly)
                                            .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".bmp") || s.ToLower().EndsWith(".gif"));
                }

                if (!folderImages.Any() || folderImages.ToList().Count == 0)
                {
                    // kein Bild im Ordner, dann aus dem Bilder-Ordner kopieren
                    IEnumerable<string> folderSclipImages = sclipImages.Where(s => s.ToLower().IndexOf("2$" + thisfoldername.ToLower() + "@@") > -1);

                    // No folder image: the first _dnsclip picture whose name holds 2$ + folder
                    // name + @@ is copied in as user^e-mail with its extension, without
                    // overwriting. Example: a picture named 1$@@2$ab@@... matches the folder ab.
                    if (folderSclipImages.Any() && folderSclipImages.ToList().Count > 0)
                    {
                        string sclipImage = folderSclipImages.First();
                        FileInfo sclipImageFile = new FileInfo(sclipImage);
                        UserStringProperties sclipProperties = new UserStringProperties();
                        UserString sclipUser = sclipProperties.FilterFileProperties(sclipImage);

                        string targetFile = thisDirectoryInfo?.ToString() + "\\" + sclipUser.ShortName + "^"
                                            + (ValreRiaIni.ChannelEMailActivated ? sclipUser.OwnEMailAdress : "") + sclipImageFile.Extension;

                        if (sclipImageFile.Exists && !File.Exists(targetFile))
                        {
                            File.Copy(sclipImage, targetFile);
                        }
                    }
                }
                else
                {
                    // With an image present, its user name is the text between the last backslash
                    // and the first ^. An empty name skips the folder.
                    string folderImage = folderImages.First();

                    if (folderImage.IndexOf("^") > -1)
                    {
                        bool isSclipUserFound = false;
                        string _nameofuser = folderImage.Substring(folderImage.LastIndexOf("\\") + 1);
                        _nameofuser = _nameofuser.Substring(0, _nameofuser.IndexOf("^"));

                        if (_nameofuser != "")
                        {
                            FileInfo folderImageFile = new FileInfo(folderImage);
                            // The matching _dnsclip picture must contain @@2$ + that user name +
                            // @@, ignoring case.
                            IEnumerable<string> userSclipImages = sclipImages.Where(s => s.ToLower().IndexOf("@@2$" + _nameofuser.ToLower() + "@@") > -1);

                            if (userSclipImages.Any() && userSclipImages.ToList().Count > 0)
                            {
                                FileInfo sclipImageFile = new FileInfo(userSclipImages.First());
                                UserStringProperties sclipProperties = new UserStringProperties();
                                UserString sclipUser = sclipProperties.FilterFileProperties(sclipImageFile.FullName);

                                // Dictations carrying @@11$#Benutzerfoto@@ signal a new photo in
                                // the folder. When any exist, the unlocked ones are deleted, and
                                // the folder image replaces the _dnsclip picture under that
                                // picture's name with the folder image's extension. Example: a
                                // picture ...@@.png and a .jpg folder image leave ...@@.jpg in
                                // _dnsclip.
                                IEnumerable<string> userPhotoDictations = Directory.GetFiles(thisFolderPath, "*@@11$#Benutzerfoto@@*", SearchOption.TopDirectoryOnly)
                                                                                  .Where(s => s.ToLower().EndsWith(".wav") || s.ToLower().EndsWith(".wav.enc"));

                                if (userPhotoDictations.Any() && userPhotoDictations.Count() > 0)
                                {
                                    // neues Benutzerfoto übernehmen
                                    foreach (string onePhotoDictation in userPhotoDictations)
                                    {
                                        // Locked dictations stay, and the picture is still
                                        // replaced below.
                                        if (!GridViewHelper.IsFileLocked(onePhotoDictation))
                                        {
                                            File.Delete(onePhotoDictation);
                                        }
                                    }

                                    string newSclipImage = sclipImageFile.FullName.Replace(sclipImageFile.Extension, "");
                                    newSclipImage += folderImageFile.Extension;
                                    sclipImageFile.Delete();
                                    folderImageFile.CopyTo(newSclipImage);
                                }
                                else
                                {
                                    long sclipImageLength = sclipImageFile.Length;
                                    long folderImageLength = folderImageFile.Length;

                                    // Without such dictations the images are aligned only when
                                    // their lengths differ and the folder image is not locked.
                                    if (sclipImageLength != folderImageLength && !GridViewHelper.IsFileLocked(folderImageFile.FullName))
                                    {
                                        // A folder image not named after the picture's short name
                                        // is replaced by the picture, and only when it lies under
                                        // localBasePath. A ^. in its name gets the picture's
                                        // e-mail inserted when that e-mail contains @.
                                        if (folderImage.ToLower().IndexOf("\\" + sclipUser.ShortName.ToLower() + "^") == -1)
                                        {
                                            if (folderImage.ToLower().IndexOf(localBasePath) > -1)
                                            {
                                                FileSystemHelper.LoggedDelete(folderImageFile, "DTSL.BackgroundProcess.GetWorkFlowData", "");

                                                if (folderImage.IndexOf("^.") > -1 && sclipUser.OwnEMailAdress.IndexOf("@") > -1)
                                                {
                                                    folderImage = folderImage.Replace("^.", "^" + sclipUser.OwnEMailAdress + ".");
                                                }

                                                try
                                                {
                                                    sclipImageFile.CopyTo(folderImage, true);
                                                }
                                                catch { }
                                            }
                                        }
                                        else if (File.Exists(folderImage))
                                        {
                                            try
                                            {
                                                // das neuere Bild gewinnt
                                                FileInfo currentImageFile = new FileInfo(folderImage);

                                                // Otherwise the image created later wins and is
                                                // copied over the other. Example: a folder image
                                                // created at 10:05 and a picture created at 10:00
                                                // differ by +300 seconds, so the folder image
                                                // overwrites the picture; equal times copy the
                                                // picture.
                                                if ((currentImageFile.CreationTime - sclipImageFile.CreationTime).TotalSeconds > 0)
                                                {
                                                    currentImageFile.CopyTo(sclipImageFile.FullName, true);
                                                }
                                                else
                                                {
                                                    sclipImageFile.CopyTo(currentImageFile.FullName, true);
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }

                                // Set whenever a matching picture exists, whatever the branches
                                // above did.
                                isSclipUserFound = true;
                            }

                            // Without a picture, one is created in _dnsclip from the folder image:
                            // channel wlan when the image carries no e-mail or the e-mail channel
                            // is on, otherwise email. A locked image is left for a later run.
                            if (!isSclipUserFound)
                            {
                                UserStringProperties folderProperties = new UserStringProperties();
                                UserString folderUser = folderProperties.FilterFileProperties(folderImageFile.FullName);

                                if (!IsFileLocked(folderImageFile))
                                {
                                    if (folderUser.OwnEMailAdress == "" || ValreRiaIni.ChannelEMailActivated)
                                    {
                                        CreateSclipUser(folderUser.OwnEMailAdress, _nameofuser, folderImage, "wlan");
                                    }
                                    else
                                    {
                                        CreateSclipUser(folderUser.OwnEMailAdress, _nameofuser, folderImage, "email");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion User Images

        #region Workflow Data

        /// <summary>
        /// Read the workflow data of the dictation folders
        /// </summary>
        /// <param name="thisFolderRefresh">Net or local dictation folder</param>
        /// <param name="specificSubFolder">Only this folder, if not empty</param>
        /// <param name="centralParameter">Central parameters</param>
        /// <returns>Folder information with the list of dictations</returns>
        public static FolderInfo GetWorkFlowData(DictationFolder thisFolderRefresh, string specificSubFolder, CentralParamter centralParameter)
        {
            // Scans the dictation folders of the chosen base path and returns their rows in one
            // collection. dictationList is shared by all folders, so the rows of every scanned
            // folder accumulate. FolderPath and FolderImage are overwritten for each folder and
            // end up describing the last one.
            ObservableCollection<DictationList> dictationList = new ObservableCollection<DictationList>();
            FolderInfo returnValue = new FolderInfo();
            FolderListing thisFolderListing = new FolderListing();

            // errorStep holds the last step reached. The message box in the catch shows it
            // together with the exception.
            string errorStep;
            DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "1", true);

            try
            {
                returnValue.FolderDictationList = new ObservableCollection<DictationList>();

                // dictationTree collects DirectoryInfo, OwnUser and FolderList elements in the
                // layout that ReadFolderXML reads.
                XElement dictationTree = new XElement("DictationTree");
                XElement folderList = new XElement("FolderList");

                string NetTypistPath = ValreRiaIni.NetTypistPath;

                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "2");

                string subFolder = string.Empty;
                if (strSubFolders.Any(x => NetTypistPath.EndsWith(x)))
                {
                    subFolder = NetTypistPath.Substring(NetTypistPath.LastIndexOf("\\"));
                    NetTypistPath = NetTypistPath.Substring(0, NetTypistPath.LastIndexOf("\\"));
                }

                string DontShowFolders = ValreRiaIni.DontShowFolders;

                string localPicturePath = ValreRiaIni.LocalBasePath;
                if (!localPicturePath.EndsWith("\\"))
                {
                    localPicturePath += "\\";
                }

                string basePath = ValreRiaIni.NetBasePath;
                string typistPath = NetTypistPath;

                // For the local side both paths are replaced; the local typist path is not split
                // into a subfolder.
                if (thisFolderRefresh == DictationFolder.LocalBasePath)
                {
                    basePath = ValreRiaIni.LocalBasePath;
                    typistPath = ValreRiaIni.LocalTypistPath;
                }

                if (!basePath.EndsWith("\\"))
                {
                    basePath += "\\";
                }

                localPicturePath += "_dnsclip\\";

                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", (errorStep = "3 - ") + basePath + "  - TypisPath: " + typistPath);

                if (Directory.Exists(basePath))
                {
                    int ipcHandle = ValreRiaIni.IPCHwnd;
                    int refreshType = 0;
                    // RefreshEnd (16) is set from the start. The branches below may replace it
                    // with the four data flags, which add up to 15.
                    refreshType |= (int)RefreshEventType.RefreshEnd;

                    IEnumerable<string> ienumerableAllDirectories;
                    List<string> listOfDirectories;

                    // A full refresh of images, statistics, this folder and tree is requested when
                    // there is no saved path at all, or when the saved path differs from the
                    // current base after both are lowercased and given a trailing backslash.
                    if (thisFolderListing.thisDirectoryInfo.Path != null)
                    {
                        string currentPath = basePath.ToLower();
                        if (!currentPath.EndsWith("\\"))
                        {
                            currentPath += "\\";
                        }

                        string savedPath = thisFolderListing.thisDirectoryInfo.Path.ToLower();
                        if (!savedPath.EndsWith("\\"))
                        {
                            savedPath += "\\";
                        }

                        if (currentPath != savedPath)
                        {
                            refreshType = (int)RefreshEventType.RefreshImages | (int)RefreshEventType.RefreshStatistic | (int)RefreshEventType.RefreshThisFolder | (int)RefreshEventType.RefreshTree;
                        }
                    }
                    else
                    {
                        refreshType = (int)RefreshEventType.RefreshImages | (int)RefreshEventType.RefreshStatistic | (int)RefreshEventType.RefreshThisFolder | (int)RefreshEventType.RefreshTree;
                    }

                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "4");

                    // Only three leaf names are excluded here, fewer than in the tree scan, so
                    // folders such as sound or hilfe are scanned by this method.
                    var notDictationFolders = new[] { "media", "phrase", "backup" };

                    ienumerableAllDirectories = Directory.GetDirectories(basePath).Where(s => {
                        var leafname = Path.GetFileName(s);
                        return !leafname.StartsWith("_") && DontShowFolders.IndexOf("*" + s.ToLower() + "*") == -1
                                    && !notDictationFolders.Contains(leafname, StringComparer.OrdinalIgnoreCase);
                    });

                    listOfDirectories = new List<string>();

                    if (ienumerableAllDirectories != null)
                    {
                        listOfDirectories = ienumerableAllDirectories.ToList();

                        // A given specificSubFolder that exists replaces the list, provided at
                        // least one folder passed the filter. A trailing \send, \docs or \erl
                        // moves into subFolder, overriding the suffix taken from the typist path.
                        if (specificSubFolder != "" && Directory.Exists(specificSubFolder) && listOfDirectories.Count > 0)
                        {
                            listOfDirectories.Clear();

                            if (strSubFolders.Any(x => specificSubFolder.EndsWith(x)))
                            {
                                subFolder = specificSubFolder.Substring(specificSubFolder.LastIndexOf("\\"));
                                specificSubFolder = specificSubFolder.Substring(0, specificSubFolder.LastIndexOf("\\"));
                            }

                            listOfDirectories.Add(specificSubFolder);
                        }
                    }

                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "5");

                    // All folder scanning sits inside this check. Without LocalBasePath\_dnsclip
                    // no folder is read, and the returned list stays empty.
                    if (Directory.Exists(localPicturePath))
                    {
                        IEnumerable<string> sclipImages = Directory.GetFiles(localPicturePath, "1$*@@2$*@@*.*", SearchOption.TopDirectoryOnly)
                                                                    .Where(s => (s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".bmp") || s.ToLower().EndsWith(".gif"))
                                                                                && s.IndexOf("@@61$1@@") == -1);

                        if (sclipImages != null)
                        {
                            IEnumerable<string> ownUserImages = sclipImages.Where(s => s.ToLower().IndexOf("@@98$ownuser@@") > -1);

                            DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "6");

                            if (ownUserImages != null)
                            {
                                // Own-user details are taken only on the net side; a local refresh
                                // always writes an empty OwnUser.
                                if (ownUserImages.ToList().Count > 0 && thisFolderRefresh == DictationFolder.NetBasePath)
                                {
                                    string ownUserImage = ownUserImages.First();
                                    UserStringProperties ownUserProperties = new UserStringProperties();
                                    UserString ownUser = ownUserProperties.FilterFileProperties(ownUserImage);

                                    ValreRiaIni.FENBETECUser = ownUser.FENBETECUserNumber;
                                    ValreRiaIni.FENBETECCustomer = ownUser.FENBETECCustomerNumber;
                                    ValreRiaIni.TypistShortcut = ownUser.ShortName;

                                    // With WLAN sync or the e-mail channel on, the own user's
                                    // folder is created under the base if missing, and its name is
                                    // appended to MailNewUsers.
                                    if (ValreRiaIni.DesyWLAN || ValreRiaIni.ChannelEMailActivated)
                                    {
                                        if (!Directory.Exists(basePath + ownUser.ShortName))
                                        {
                                            Directory.CreateDirectory(basePath + ownUser.ShortName);
                                            ValreRiaIni.MailNewUsers = ValreRiaIni.MailNewUsers + "@$@" + ownUser.ShortName;
                                        }
                                    }

                                    // When the user's folder exists, a .!ds marker is ensured in
                                    // the base path. The image path prefers the copy inside that
                                    // folder and falls back to the _dnsclip picture.
                                    if (Directory.Exists(basePath + ownUser.ShortName))
                                    {
                                        CreateDeSyncInfoFile(basePath, ownUser.ShortName);

                                        // The e-mail is cleared when the e-mail channel is off,
                                        // matching the file names OrganizeUserImages writes.
                                        if (!ValreRiaIni.ChannelEMailActivated)
                                        {
                                            ownUser.OwnEMailAdress = "";
                                        }

                                        FileInfo ownUserImageFile = new FileInfo(ownUserImage);
                                        string ownUserImagePath = basePath + ownUser.ShortName + "\\" + ownUser.ShortName + "^" + ownUser.OwnEMailAdress + ownUserImageFile.Extension;

                                        if (!File.Exists(ownUserImagePath))
                                        {
                                            ownUserImagePath = ownUserImage;
                                        }

                                        dictationTree.Add(new XElement("DirectoryInfo",
                                                                new XElement("Path", basePath),
                                                                new XElement("LastChoosenFolder", typistPath)));
                                        dictationTree.Add(new XElement("OwnUser",
                                                                new XElement("Name", ownUser.ShortName),
                                                                new XElement("EMail", ownUser.OwnEMailAdress),
                                                                new XElement("FENBETECCustomer", ownUser.FENBETECCustomerNumber),
                                                                new XElement("FENBETECUser", ownUser.FENBETECUserNumber),
                                                                new XElement("ImagePath", ownUserImagePath)));
                                    }
                                    else
                                    {
                                        dictationTree.Add(new XElement("DirectoryInfo",
                                                                new XElement("Path", basePath),
                                                                new XElement("LastChoosenFolder", typistPath)));
                                        dictationTree.Add(new XElement("OwnUser",
                                                                new XElement("Name", ownUser.ShortName),
                                                                new XElement("EMail", ownUser.OwnEMailAdress),
                                                                new XElement("FENBETECCustomer", ownUser.FENBETECCustomerNumber),
                                                                new XElement("FENBETECUser", ownUser.FENBETECUserNumber),
                                                                new XElement("ImagePath", "")));
                                    }
                                }
                                else
                                {
                                    // Three fallback paths (no own-user picture, a local refresh,
                                    // or a null result) write the same empty elements, so the tree
                                    // always holds DirectoryInfo and OwnUser.
                                    AddEmptyOwnUser(dictationTree, basePath, typistPath);
                                }
                            }
                            else
                            {
                                AddEmptyOwnUser(dictationTree, basePath, typistPath);
                            }
                        }
                        else
                        {
                            AddEmptyOwnUser(dictationTree, basePath, typistPath);
                        }

                        dictationTree.Add(folderList);

                        DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "7");

                        if (listOfDirectories.Count > 0)
                        {
                            foreach (string oneDirectory in listOfDirectories)
                            {
                                DirectoryInfo _thisdirectory = new DirectoryInfo(oneDirectory);
                                string thisfoldername = _thisdirectory.Name;

                                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", (errorStep = "8: ") + thisfoldername);

                                // Each folder is checked again under basePath by its leaf name,
                                // and folders gone since the listing are skipped.
                                if (!Directory.Exists(basePath + thisfoldername))
                                {
                                    continue;
                                }

                                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", "8.1");

                                // Defaults kept for pool and for folders where no image is found.
                                string userName = "";
                                string userEMail = "";
                                string userImagePath = "";
                                long userImageLength = 0;
                                string channelKey = "";

                                // The pool folder gets no image handling, but its dictations are
                                // still listed.
                                if (thisfoldername.ToLower() != "pool")
                                {
                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", (errorStep = "8.2 - ") + basePath + thisfoldername);

                                    IEnumerable<string> folderImages = Directory.GetFiles(basePath + thisfoldername, "*^*", SearchOption.TopDirectoryOnly)
                                                                                .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".gif"));

                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", (errorStep = "9 - ") + basePath + thisfoldername);

                                    // The second search by folder name runs only when no ^ image
                                    // was found.
                                    if (folderImages == null || folderImages.ToList().Count == 0)
                                    {
                                        folderImages = Directory.GetFiles(basePath + thisfoldername, thisfoldername, SearchOption.TopDirectoryOnly)
                                                                .Where(s => s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".bmp") || s.ToLower().EndsWith(".gif"));
                                    }

                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10");

                                    if (folderImages != null)
                                    {
                                        if (folderImages.ToList().Count == 0)
                                        {
                                            DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10.1");

                                            // No folder image: the matching _dnsclip picture is
                                            // copied in. Unlike in OrganizeUserImages, the target
                                            // name here always includes the picture's e-mail.
                                            IEnumerable<string> folderSclipImages = sclipImages.Where(s => s.ToLower().IndexOf("2$" + thisfoldername.ToLower() + "@@") > -1);

                                            DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10.1.1");

                                            if (folderSclipImages != null && folderSclipImages.ToList().Count > 0)
                                            {
                                                string sclipImage = folderSclipImages.First();
                                                FileInfo sclipImageFile = new FileInfo(sclipImage);
                                                UserStringProperties sclipProperties = new UserStringProperties();
                                                UserString sclipUser = sclipProperties.FilterFileProperties(sclipImage);

                                                string targetFile = _thisdirectory?.ToString() + "\\" + sclipUser.ShortName + "^" + sclipUser.OwnEMailAdress + sclipImageFile.Extension;

                                                if (sclipImageFile.Exists && !File.Exists(targetFile))
                                                {
                                                    File.Copy(sclipImage, targetFile);
                                                }

                                                FileInfo targetFileInfo = new FileInfo(targetFile);

                                                userName = sclipUser.ShortName;
                                                userEMail = sclipUser.OwnEMailAdress;
                                                userImagePath = targetFileInfo.FullName;
                                                userImageLength = targetFileInfo.Length;
                                            }
                                            else
                                            {
                                                // With no picture either, the user name is the
                                                // folder's leaf name.
                                                userName = oneDirectory.Substring(oneDirectory.LastIndexOf("\\") + 1);
                                            }
                                        }
                                        else
                                        {
                                            string folderImage = folderImages.First();

                                            // Only an image with ^ in its name is matched to a
                                            // picture; otherwise the defaults stay.
                                            if (folderImage.IndexOf("^") > -1)
                                            {
                                                bool isSclipUserFound = false;
                                                string _nameofuser = folderImage.Substring(folderImage.LastIndexOf("\\") + 1);
                                                _nameofuser = _nameofuser.Substring(0, _nameofuser.IndexOf("^"));

                                                if (_nameofuser != "")
                                                {
                                                    FileInfo folderImageFile = new FileInfo(folderImage);

                                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10.3");

                                                    IEnumerable<string> userSclipImages = sclipImages.Where(s => s.ToLower().IndexOf("@@2$" + _nameofuser.ToLower() + "@@") > -1);

                                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10.4");

                                                    if (userSclipImages != null && userSclipImages.ToList().Count > 0)
                                                    {
                                                        FileInfo sclipImageFile = new FileInfo(userSclipImages.First());
                                                        UserStringProperties sclipProperties = new UserStringProperties();
                                                        UserString sclipUser = sclipProperties.FilterFileProperties(sclipImageFile.FullName);
                                                        long sclipImageLength = sclipImageFile.Length;

                                                        DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10.4.0.10");

                                                        long folderImageLength = folderImageFile.Length;

                                                        // Differing lengths and an unlocked folder image:
                                                        // the folder image is replaced by the picture, with
                                                        // the e-mail inserted into names with ^. when that
                                                        // e-mail contains @.
                                                        if (sclipImageLength != folderImageLength && !GridViewHelper.IsFileLocked(folderImageFile.FullName))
                                                        {
                                                            FileSystemHelper.LoggedDelete(folderImageFile, "DTSL.BackgroundProcess.GetWorkFlowData", "");

                                                            if (folderImage.IndexOf("^.") > -1 && sclipUser.OwnEMailAdress.IndexOf("@") > -1)
                                                            {
                                                                folderImage = folderImage.Replace("^.", "^" + sclipUser.OwnEMailAdress + ".");
                                                            }

                                                            try
                                                            {
                                                                sclipImageFile.CopyTo(folderImage, true);
                                                            }
                                                            catch { }
                                                        }

                                                        // User name and e-mail come from the picture's name;
                                                        // the image path and length come from the folder
                                                        // image as it now exists.
                                                        userName = sclipUser.ShortName;
                                                        userEMail = sclipUser.OwnEMailAdress;

                                                        DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10.4.0.20");

                                                        // Read again because the e-mail insertion above may
                                                        // have changed the path.
                                                        FileInfo currentImageFile = new FileInfo(folderImage);

                                                        if (currentImageFile.Exists)
                                                        {
                                                            DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10.4.0.30");

                                                            userImagePath = currentImageFile.FullName;
                                                            userImageLength = currentImageFile.Length;

                                                            // channelKey is the text after @@61$ up to the next
                                                            // @@. Example: ...@@61$wlan@@.png gives wlan.
                                                            if (sclipImageFile.Name.IndexOf("@@61$") > -1)
                                                            {
                                                                channelKey = sclipImageFile.Name.Substring(sclipImageFile.Name.IndexOf("@@61$") + 5);
                                                                channelKey = channelKey.Substring(0, channelKey.IndexOf("@@"));
                                                            }

                                                            isSclipUserFound = true;
                                                        }
                                                    }

                                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "10.4.1");

                                                    // No matching picture, or the folder image vanished:
                                                    // a picture is created in _dnsclip and channelKey
                                                    // records the channel used, unless the image is
                                                    // locked.
                                                    if (!isSclipUserFound)
                                                    {
                                                        UserStringProperties folderProperties = new UserStringProperties();
                                                        UserString folderUser = folderProperties.FilterFileProperties(folderImageFile.FullName);

                                                        if (!IsFileLocked(folderImageFile))
                                                        {
                                                            if (folderUser.OwnEMailAdress == "" || ValreRiaIni.ChannelEMailActivated)
                                                            {
                                                                CreateSclipUser(folderUser.OwnEMailAdress, _nameofuser, folderImage, "wlan");
                                                                channelKey = "wlan";
                                                            }
                                                            else
                                                            {
                                                                CreateSclipUser(folderUser.OwnEMailAdress, _nameofuser, folderImage, "email");
                                                                channelKey = "email";
                                                            }
                                                        }

                                                        userName = folderUser.ShortName;
                                                        userEMail = folderUser.OwnEMailAdress;

                                                        FileInfo currentImageFile = new FileInfo(folderImage);
                                                        userImagePath = currentImageFile.FullName;
                                                        userImageLength = currentImageFile.Length;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "11");
                                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "12");

                                // A saved folder whose image length differs, or that was flagged
                                // new and not yet refreshed, asks for RefreshImages. A folder
                                // missing from the saved listing asks for RefreshImages and
                                // RefreshTree.
                                string isNewImage = "0";
                                FolderInfos thisFileList = new FolderInfos();

                                if (thisFolderListing.thisFolderInfos != null)
                                {
                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "13.1");

                                    IEnumerable<FolderInfos> savedFolders = thisFolderListing.thisFolderInfos.Where(s => s.Path.ToLower() == _thisdirectory.FullName.ToLower());

                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "13.2");

                                    if (savedFolders != null && savedFolders.ToList().Count > 0)
                                    {
                                        FolderInfos savedFolder = savedFolders.First();

                                        if (savedFolder.ImageLength != userImageLength || (savedFolder.IsNewImage && !ValreRiaIni.WFRefreshed))
                                        {
                                            isNewImage = "1";
                                        }

                                        // A new-image flag already answered by a refresh clears
                                        // WFRefreshed once, so the next call can mark new images
                                        // again.
                                        if (savedFolder.IsNewImage && ValreRiaIni.WFRefreshed)
                                        {
                                            ValreRiaIni.WFRefreshed = false;
                                        }
                                    }
                                    else
                                    {
                                        isNewImage = "1";
                                        refreshType |= (int)RefreshEventType.RefreshTree;
                                    }

                                    if (isNewImage == "1")
                                    {
                                        refreshType |= (int)RefreshEventType.RefreshImages;
                                    }

                                    // The saved entry is handed to GetAllFolderFiles so it can
                                    // compare counts and file names. Without one, a fresh
                                    // FolderInfos makes it request a refresh.
                                    if (thisFolderListing.thisFolderInfos.Count > 0)
                                    {
                                        IEnumerable<FolderInfos> savedFileList = thisFolderListing.thisFolderInfos.Where(s => s.Path.ToLower() == _thisdirectory.FullName.ToLower());

                                        if (savedFileList != null && savedFileList.ToList().Count > 0)
                                        {
                                            thisFileList = savedFileList.First();
                                        }
                                    }

                                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "14");
                                }

                                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "15");

                                // This folder's rows are appended to the shared dictationList, and
                                // its refresh bits are ORed into refreshType. subFolder redirects
                                // the scan to \send, \docs or \erl when the typist path pointed
                                // there.
                                GetAllFolderFiles(_thisdirectory.FullName + subFolder, thisFileList, ref refreshType, ref dictationList, centralParameter);

                                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "16");

                                // Overwritten on every pass, so after the loop these values
                                // describe the last folder scanned.
                                returnValue.FolderPath = _thisdirectory.FullName;
                                returnValue.FolderImage = userImagePath;
                                returnValue.FolderDictationList = dictationList;

                                DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "17");
                            }
                        }
                        else
                        {
                            // leere Ordnerstruktur
                            XElement folderElement = new XElement("Folder");
                            // Without any folder, a placeholder Folder with empty fields and zero
                            // sums is written for each of the four file groups.
                            folderList.Add(folderElement);
                            folderElement.Add(new XElement("Path", ""),
                                              new XElement("Name", ""),
                                              new XElement("EMail", ""),
                                              new XElement("ImagePath", ""),
                                              new XElement("ImageLength", "0"),
                                              new XElement("IsNewPicture", ""),
                                              new XElement("Channel", ""));

                            XElement folderFiles = new XElement("FolderFiles");
                            folderElement.Add(folderFiles);

                            XElement unfinishedFolderFiles = new XElement("UnfinishedFolderFiles");
                            folderFiles.Add(unfinishedFolderFiles);
                            unfinishedFolderFiles.Add(new XElement("Path", ""), new XElement("SumOfFiles", "0"), new XElement("SumOfFilesTime", "0"));
                            XElement folderListFiles = new XElement("FolderListFiles");
                            unfinishedFolderFiles.Add(folderListFiles);

                            XElement finishedFolderFiles = new XElement("FinishedFolderFiles");
                            folderFiles.Add(finishedFolderFiles);
                            finishedFolderFiles.Add(new XElement("Path", ""), new XElement("SumOfFiles", "0"), new XElement("SumOfFilesTime", "0"));
                            folderListFiles = new XElement("FolderListFiles");
                            finishedFolderFiles.Add(folderListFiles);

                            XElement documentFolderFiles = new XElement("DocumentFolderFiles");
                            folderFiles.Add(documentFolderFiles);
                            documentFolderFiles.Add(new XElement("Path", ""), new XElement("SumOfFiles", "0"), new XElement("SumOfFilesTime", "0"));
                            folderListFiles = new XElement("FolderListFiles");
                            documentFolderFiles.Add(folderListFiles);

                            XElement sendFolderFiles = new XElement("SendFolderFiles");
                            folderFiles.Add(sendFolderFiles);
                            sendFolderFiles.Add(new XElement("Path", ""), new XElement("SumOfFiles", "0"), new XElement("SumOfFilesTime", "0"));
                            folderListFiles = new XElement("FolderListFiles");
                            sendFolderFiles.Add(folderListFiles);

                            if (thisFolderListing.thisFolderInfos != null)
                            {
                                if (thisFolderListing.thisFolderInfos.ToList().Count > 0 || thisFolderListing.thisFolderInfos[0].Path.ToLower() != basePath.ToLower())
                                {
                                    if (thisFolderListing.thisFolderInfos[0].Path.ToLower() != "")
                                    {
                                        // A saved first folder with a non-empty path sets all four
                                        // data flags.
                                        refreshType |= (int)RefreshEventType.RefreshImages;
                                        refreshType |= (int)RefreshEventType.RefreshStatistic;
                                        refreshType |= (int)RefreshEventType.RefreshThisFolder;
                                        refreshType |= (int)RefreshEventType.RefreshTree;
                                    }
                                }
                            }
                        }
                    }

                    DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", errorStep = "18");
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are shown in a message box with the step reached; the method then
                // returns whatever returnValue held at that point.
                System.Windows.Forms.MessageBox.Show(string.Format("Error at \"{0}\": {1}", errorStep, ex), "ValreRia BackgroundProcess GetWorkFlowData");
            }

            return returnValue;
        }

        /// <summary>
        /// Writes DirectoryInfo with both paths, and an OwnUser element whose fields are all empty.
        /// </summary>
        private static void AddEmptyOwnUser(XElement dictationTree, string basePath, string typistPath)
        {
            dictationTree.Add(new XElement("DirectoryInfo",
                                    new XElement("Path", basePath),
                                    new XElement("LastChoosenFolder", typistPath)));
            dictationTree.Add(new XElement("OwnUser",
                                    new XElement("Name", ""),
                                    new XElement("EMail", ""),
                                    new XElement("FENBETECCustomer", ""),
                                    new XElement("FENBETECUser", ""),
                                    new XElement("ImagePath", "")));
        }

        /// <summary>
        /// Refresh the dictation list of the choosen folder
        /// </summary>
        /// <param name="ChoosenFolder">Choosen dictation folder</param>
        /// <param name="folderType">Returns net or local dictation folder</param>
        /// <param name="centralParameter">Central parameters</param>
        /// <returns>List of dictations</returns>
        internal static ObservableCollection<DictationList> RefreshChoosenFolder(string ChoosenFolder, ref DictationFolder folderType, CentralParamter centralParameter)
        {
            // Rescans one chosen folder and returns its rows. A folder whose path contains
            // LocalBasePath, ignoring case, counts as local and uses ownuser-local.xml; any other
            // uses ownuser.xml. The scan runs only when that XML file exists in _dnsclip;
            // otherwise the list comes back empty and folderType keeps the caller's value.
            ObservableCollection<DictationList> dictationList = new ObservableCollection<DictationList>();
            FolderListing thisFolderListing = new FolderListing();

            try
            {
                int ipcHandle = ValreRiaIni.IPCHwnd;
                string localBasePath = ValreRiaIni.LocalBasePath;
                string netBasePath = ValreRiaIni.NetBasePath;
                DictationFolder thisFolderType = DictationFolder.NetBasePath;
                string xmlFilename = "ownuser.xml";

                string localPicturePath = localBasePath;
                if (!localPicturePath.EndsWith("\\"))
                {
                    localPicturePath += "\\";
                }

                localPicturePath += "_dnsclip\\";

                int refreshType = 0;

                if (ChoosenFolder.ToLower().IndexOf(localBasePath.ToLower()) > -1)
                {
                    thisFolderType = DictationFolder.LocalBasePath;
                    xmlFilename = "ownuser-local.xml";
                }

                // The saved listing supplies this folder's previous statistic, so
                // GetAllFolderFiles can spot new files.
                thisFolderListing = ReadFolderXML(localPicturePath, thisFolderType);

                FolderInfos thisFileList = new FolderInfos();

                if (thisFolderListing.thisFolderInfos != null && thisFolderListing.thisFolderInfos.Count > 0)
                {
                    IEnumerable<FolderInfos> savedFolders = thisFolderListing.thisFolderInfos.Where(s => s.Path.ToLower() == ChoosenFolder.ToLower());

                    if (savedFolders != null && savedFolders.ToList().Count > 0)
                    {
                        thisFileList = savedFolders.First();
                    }
                }

                if (File.Exists(localPicturePath + xmlFilename))
                {
                    XElement folderXml = XElement.Load(localPicturePath + xmlFilename);
                    // refreshType is local here, and its bits are not passed on from this method.
                    XElement folderFiles = GetAllFolderFiles(ChoosenFolder, thisFileList, ref refreshType, ref dictationList, centralParameter);

                    // Folders are matched by their Path child, ignoring case.
                    List<XElement> choosenFolders = folderXml.Elements("FolderList").Elements("Folder")
                                                             .Where(e => e.Element("Path").Value.ToLower() == ChoosenFolder.ToLower()).ToList();

                    if (choosenFolders.Count > 0)
                    {
                        // The first match's FolderFiles child is replaced in memory by the element
                        // GetAllFolderFiles returned. The XML file is then deleted through
                        // LoggedFileDelete.
                        folderXml.Elements("FolderList").Elements("Folder")
                                 .Where(e => e.Element("Path").Value.ToLower() == ChoosenFolder.ToLower())
                                 .FirstOrDefault().Element("FolderFiles").ReplaceWith(folderFiles);

                        if (File.Exists(localPicturePath + xmlFilename))
                        {
                            FileSystemHelper.LoggedFileDelete(localPicturePath + xmlFilename, "DTSL.BackgroundProcess.RefreshChoosenFolder", "");
                        }
                    }

                    folderType = thisFolderType;
                }
            }
            catch (System.Exception ex)
            {
                // Both the exception and its inner exception are shown; the second box shows empty
                // text when there is no inner exception.
                System.Windows.Forms.MessageBox.Show("Error: " + ex?.ToString(), "ValreRia BackgroundProcess RefreshChoosenFolder");
                System.Windows.Forms.MessageBox.Show("Error (Inner): " + ex.InnerException?.ToString(), "ValreRia BackgroundProcess RefreshChoosenFolder");
            }

            return dictationList;
        }

        #endregion Workflow Data

        #region Separated Class Properties and Methods
        /// <summary>
        /// Set Important Informations in a File
        /// </summary>
        /// <param name="thisFolderStatistic">Statistic with the list of filenames for processing</param>
        internal static bool SetImportantValues(FolderStatisticDetail thisFolderStatistic)
        {
            // Writes a ScheduleTime value into every unfinished .wav or .wav.enc dictation without
            // @@4$ in its path. Returns true if at least one value was written.
            // ListOfUnfisishedFiles must not be null; GetAllFolderFiles checks that before
            // calling.
            bool ReturnValue = false;
            DateTime newValue = DateTime.Now;

            IEnumerable<FileInfo> fileList = thisFolderStatistic.ListOfUnfisishedFiles.Where(s => (s.FullName.ToLower().EndsWith("@@.wav") ||
                                                                                                   s.FullName.ToLower().EndsWith("@@.wav.enc")) &&
                                                                                                   !s.FullName.ToLower().Contains("@@4$"));

            foreach (FileInfo oneFile in fileList)
            {

                DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "1");

                // With a schedule active, the date is today plus ScheduleDayValue days.
                if (ValreRiaIni.ScheduleActive == true)
                {
                    DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "2");

                    int ScheduleDay = ValreRiaIni.ScheduleDayValue;
                    newValue = DateTime.Now.AddDays(ScheduleDay);

                    DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "2.1");
                }
                else
                {
                    DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "3");

                    string ScheduleTime = ValreRiaIni.ScheduleTime;

                    // Otherwise ScheduleTime in H:MM form gives today at that time, moved one day
                    // on once that time has passed. Example: 14:30 read at 16:00 is earlier than
                    // now, so the value becomes now plus one day, which is tomorrow. A value
                    // without a colon leaves the value computed before.
                    if (ScheduleTime.IndexOf(":") > -1)
                    {
                        DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "3.1: " + ScheduleTime);

                        // Convert.ToInt16 throws on text that is not a number, and ChangeTime
                        // throws for hours above 23 or minutes above 59. Neither exception is
                        // caught here.
                        int hours = Convert.ToInt16(ScheduleTime.Substring(0, ScheduleTime.IndexOf(":")));
                        int minutes = Convert.ToInt16(ScheduleTime.Substring(ScheduleTime.IndexOf(":") + 1));

                        newValue = DateTime.Now.ChangeTime(hours, minutes, 0, 0);

                        DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "3.2");

                        if (DateTime.Now.CompareTo(newValue) > 0)
                        {
                            newValue = DateTime.Now.AddDays(1);
                        }

                        DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "3.3");
                    }
                }

                DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "4: " + newValue.ToString());
                DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "4.1: " + oneFile.FullName);

                // Only the date part is written, as dd-MM-yyyy, so the time computed above only
                // decides the day.
                GridViewHelper.EditDictationInfo("ScheduleTime", newValue.ToString("dd-MM-yyyy"), oneFile.FullName);
                DebugFile.SetDebugText(debugName, 16, "SetImportantValues", "5");
                ReturnValue = true;
            }

            return ReturnValue;
        }

        /// <summary>
        /// Keeps year, month, day and DateTimeKind and sets the given time of day. The DateTime
        /// constructor throws ArgumentOutOfRangeException for values outside a day.
        /// </summary>
        internal static DateTime ChangeTime(this DateTime dateTime, int hours, int minutes, int seconds, int milliseconds)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hours, minutes, seconds, milliseconds, dateTime.Kind);
        }

        internal static ObservableCollection<DictationList> GetAllFolderFilesWithFilter(string dictationFolder)
        {
            // Lists the dictations of selected folders under dictationFolder in one collection:
            // the folders named in the check list, the typist's folder and pool. Every folder is
            // scanned through GetAllFolderFiles with fresh saved state, and its refresh bits are
            // discarded.
            ObservableCollection<TreeViewList> thisTreeViewList = new ObservableCollection<TreeViewList>();
            ObservableCollection<DictationList> dictationList = new ObservableCollection<DictationList>();
            List<DictationList> dictationOneFolderList = new List<DictationList>();

            #region FolderList
            // dropFolders
            string strHideDirectories = ValreRiaIni.DontShowFolders;
            string strTypistPath = ValreRiaIni.NetTypistPath;
            string[] folderList = OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.FolderCheckList);
            List<string> folderListToAddFolders = new List<string>();

            if (folderList.ToList().Count > 0)
            {
                // Each check-list line is cut to its last path segment, without that segment's
                // first and last character. Example: a line ending in \#ab# gives ab. This part
                // runs outside the try, and a segment shorter than two characters makes Substring
                // throw.
                foreach (string oneSavedFolder in folderList)
                {
                    string thisString = oneSavedFolder;

                    if (thisString.EndsWith("\\"))
                    {
                        thisString = thisString.Substring(0, thisString.Length - 1);
                    }

                    if (thisString.IndexOf("\\") > -1)
                    {
                        thisString = thisString.Substring(thisString.LastIndexOf("\\") + 1);
                    }

                    thisString = thisString.Substring(1);
                    thisString = thisString.Substring(0, thisString.Length - 1);

                    folderListToAddFolders.Add(thisString);
                }
            }

            string typistPathString = strTypistPath;

            // The leaf of the net typist path is added when it is not yet listed; for example
            // X:\d\ab\ adds ab.
            if (typistPathString.IndexOf("\\") > -1)
            {
                if (typistPathString.EndsWith("\\"))
                {
                    typistPathString = typistPathString.Substring(0, typistPathString.Length - 1);
                }

                if (typistPathString.IndexOf("\\") > -1)
                {
                    typistPathString = typistPathString.Substring(typistPathString.LastIndexOf("\\") + 1);
                }

                if (folderListToAddFolders.Exists(x => x == typistPathString) == false)
                {
                    folderListToAddFolders.Add(typistPathString);
                }
            }

            // pool is always added; the check against the list is case-sensitive.
            if (folderListToAddFolders.Exists(x => x == "pool") == false)
            {
                folderListToAddFolders.Add("pool");
            }

            folderList = folderListToAddFolders.ToArray();
            #endregion

            // get all folders
            try
            {
                if (Directory.Exists(dictationFolder))
                {
                    // hide Directories
                    string DontShowFolders = ValreRiaIni.DontShowFolders;
                    string TitleCheck = ValreRiaIni.TitleCheck;
                    bool IsPlayer = ValreRiaIni.IsPlayer;
                    string ShortCut = ValreRiaIni.TypistShortcut;

                    var notDictationFolders = new[] { "media", "phrase", "cpw", "de", "de-de", "dpb", "drl", "en", "hilfe", "sound", "backup" };

                    // Same folder filter as the tree, and in addition the leaf name must be in the
                    // list built above, ignoring case.
                    IEnumerable<string> ienumerableAllDirectories = Directory.GetDirectories(dictationFolder).Where(s => {
                        var leafname = Path.GetFileName(s);
                        return !leafname.StartsWith("_") && DontShowFolders.IndexOf("*" + s.ToLower() + "*") == -1
                                        && !notDictationFolders.Contains(leafname, StringComparer.OrdinalIgnoreCase) && folderList.Contains(leafname, StringComparer.OrdinalIgnoreCase);
                    }); //this alone parses all directory but _

                    // ok wir haben alle Ordner
                    if (ienumerableAllDirectories != null)
                    {
                        List<string> listOfDirectories = ienumerableAllDirectories.ToList();

                        // check list of folder for containing elements
                        if (listOfDirectories.Count > 0)
                        {
                            foreach (string oneDirectory in listOfDirectories)
                            {
                                BackgroundProcess.FolderInfos thisFileList = new FolderInfos();
                                // Fresh state for each folder: with no saved statistic,
                                // GetAllFolderFiles treats every file as new, and noUsed takes the
                                // refresh bits.
                                CentralParamter centralParameter = new CentralParamter();

                                int noUsed = 0;

                                ObservableCollection<DictationList> dictationListOneDirectory = new ObservableCollection<DictationList>();

                                // scan all files of one directory
                                GetAllFolderFiles(oneDirectory, thisFileList, ref noUsed, ref dictationListOneDirectory, centralParameter);

                                dictationOneFolderList.AddRange(dictationListOneDirectory.ToList());
                            }

                            // Rows are copied into dictationList only after all folders are
                            // scanned. An exception in any folder therefore leaves the result
                            // empty, since the catch swallows it.
                            dictationList.Clear();

                            foreach (DictationList oneDictation in dictationOneFolderList)
                            {
                                dictationList.Add(oneDictation);
                            }
                        }
                    }
                }
            }
            catch { }

            return dictationList;
        }

        /// <summary>
        /// Get all Files of one Dictation-Folder and save it in a list
        /// </summary>
        /// <param name="thisDirectory">Dictation-Folder</param>
        /// <param name="_thisFileList">List of last saved xml informations</param>
        /// <param name="SendRefreshType">Refresh parameter for update, copy the bool</param>
        /// <returns>List of filenames of an typist folder</returns>
        internal static XElement GetAllFolderFiles(string thisDirectory, FolderInfos _thisFileList, ref int SendRefreshType, ref ObservableCollection<DictationList> dictationList, CentralParamter centralParamter)
        {
            // The rows are appended to dictationList and the refresh bits ORed into
            // SendRefreshType; the element returned is created here as an empty FolderFiles.
            XElement returnFileList = new XElement("FolderFiles");

            // Set when the unfinished count differs from the saved one, when no saved statistic
            // exists, or when a listed dictation is missing from the saved file list. At the end
            // it adds RefreshStatistic and possibly RefreshThisFolder.
            bool processRefresh = false;

            // get the current culture info
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;

            string appCulture = "";
            appCulture = culture.IetfLanguageTag.ToLower();
            if (appCulture.IndexOf("-") > -1)
            {
                appCulture = appCulture.Substring(0, appCulture.IndexOf("-"));
            }

            // The culture read above is overwritten here. Only ValreRiaIni.Language decides the
            // value: "de" for 0, otherwise "other".
            appCulture = "de";
            // The value only affects the priority text and is copied into every row's AppCulture.
            if (ValreRiaIni.Language != 0)
            {
                appCulture = "other";
            }

            DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.1");

            // Statistikinformationen holen
            FolderStatisticDetail thisFolderInfos = CreateDictationStatistic(thisDirectory);

            // The statistics cover thisDirectory and its erl, docs and send subfolders; the
            // unfinished list includes companion files.
            DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.2");

            // nach set important values, neu durchladen
            if (thisFolderInfos.ListOfUnfisishedFiles != null && SetImportantValues(thisFolderInfos) == true)
            {
                // If schedule values were written, the folder is read again so the rows reflect
                // the files as they are after the edit.
                thisFolderInfos = CreateDictationStatistic(thisDirectory);
            }

            DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4");

            //overall key list

            if (thisFolderInfos.ListOfUnfisishedFiles != null)
            {
                //new filenames are there
                if (_thisFileList.FolderStatistic != null)
                {
                    // Compares the first saved group's count with the current unfinished count; a
                    // missing saved count converts to 0.
                    if (Convert.ToInt32(_thisFileList.FolderStatistic[0].SumOfAllFiles) != Convert.ToInt32(thisFolderInfos.SumOfUnfinishedFiles))
                    {
                        processRefresh = true;
                    }
                }
                else
                {
                    processRefresh = true;
                }

                // The typist short name, lowercased and with placeholders replaced the way file
                // names carry them, is used by the filter below.
                string thisFileTypist = ValreRiaIni.TypistShortcut.ToLower();         // replaced by the useractive module

                string strFileTypist = GridViewHelper.ReplacePlaceHolders(GridViewHelper.PlaceHolder.FromInfoToFile, thisFileTypist);
                bool strShowRestricted = ValreRiaIni.ShowRestrictedColor;
                bool isPlayer = ValreRiaIni.IsPlayer;
                bool showOnlyShortCut = ValreRiaIni.ShowOnlyShortCut;
                bool dontViewStop = ValreRiaIni.DontViewStop;
                string typistReplace = GridViewHelper.ReplacePlaceHolders(GridViewHelper.PlaceHolder.FromInfoToFile, thisFileTypist);

                // Rows are only made for files ending in @@.wav or @@.wav.enc. With
                // showOnlyShortCut outside the player, only files whose @@3$ typist is this
                // typist, empty or absent are kept. With dontViewStop, files carrying @@5$edit@@
                // are hidden unless they also carry this typist. Example for typist ab:
                // x@@3$ab@@7$1@@.wav and x@@7$1@@.wav pass, x@@3$cd@@7$1@@.wav does not.
                IEnumerable<FileInfo> fileList = thisFolderInfos.ListOfUnfisishedFiles.ToList().Where(s => (s.FullName.ToLower().EndsWith("@@.wav") ||
                                                                                                             s.FullName.ToLower().EndsWith("@@.wav.enc")) &&
                                                                                                             ((showOnlyShortCut == true && (isPlayer == true || (isPlayer == false && (s.FullName.ToLower().IndexOf("@@3$" + strFileTypist + "@@") > -1
                                                                                                              || s.FullName.ToLower().IndexOf("@@3$") == -1
                                                                                                              || s.FullName.ToLower().IndexOf("@@3$@@") > -1))))
                                                                                                              || showOnlyShortCut == false) &&
                                                                                                              ((dontViewStop == true && !s.FullName.ToLower().Contains("@@5$edit@@")) ||
                                                                                                              (dontViewStop == true && s.FullName.ToLower().Contains("@@5$edit@@") && s.FullName.ToLower().Contains("3$" + typistReplace + "@@"))
                                                                                                              || dontViewStop == false));

                // Working copy of all unfinished files. Each dictation removes the files it
                // claims, so a companion goes to the first dictation whose base name it contains.
                List<FileInfo> listOfFilteredFiles = thisFolderInfos.ListOfUnfisishedFiles.ToList();
                int thisNumber = 0;
                foreach (FileInfo oneFile in fileList)
                {
                    #region Files Refresh Neuladen, wenn in _dnsclip ein neues Bild hinzugekommen ist
                    // Any dictation whose full name is missing from the saved file list of
                    // FolderStatistic[0] marks the folder for refresh.
                    if (_thisFileList.FolderStatistic != null)
                    {
                        if (_thisFileList.FolderStatistic.Count > 0)
                        {
                            IEnumerable<FolderFiles> folderFiles = _thisFileList.FolderStatistic[0].thisFolderFiles.ToList().Where(s => s.Filename.ToLower() == oneFile.FullName.ToLower());

                            if (folderFiles != null && folderFiles.ToList().Count == 0)
                            {
                                processRefresh = true;
                            }
                        }
                        else
                        {
                            processRefresh = true;
                        }
                    }
                    else
                    {
                        processRefresh = true;
                    }
                    #endregion

                    FileInfo thisFileInfo = oneFile;
                    // The base name is the lowercase file name with every .enc and .wav removed.
                    // Example: A@@7$1@@.wav.enc becomes a@@7$1@@, which also matches the companion
                    // a@@7$1@@.wav.llk.
                    string thisSameName = thisFileInfo.Name;
                    thisSameName = thisSameName.ToLower().Replace(".enc", "");
                    thisSameName = thisSameName.ToLower().Replace(".wav", "");

                    // Anhänge in eine Unterliste schieben
                    List<FileInfo> sameFilenames = listOfFilteredFiles.Where(s => s.Name.ToLower().IndexOf(thisSameName.ToLower()) > -1).ToList();

                    // The dictation file matches its own base name, so sameFilenames always holds
                    // it, and a count above 1 means companions exist.
                    foreach (FileInfo deleteFilename in sameFilenames)
                    {
                        listOfFilteredFiles.Remove(deleteFilename);
                    }

                    // temporary dataset
                    DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.1: " + oneFile?.ToString());

                    IEnumerable<FileInfo> attachmentLlk = sameFilenames.Where(s => s.Name.ToLower().EndsWith(".llk")).ToList();

                    IEnumerable<FileInfo> attachmentFiles1 = sameFilenames.Where(s => s.Name.ToLower().IndexOf(thisSameName.ToLower()) > -1 &&
                                                                                   strArrSMSExtensions.Any(s.Name.ToLowerInvariant().Contains)).ToList();

                    // ISAwarepg
                    string isAwarePg = "0";

                    // A companion ending in .awa gives 1; otherwise one ending in .awr gives 2;
                    // otherwise the value stays 0.
                    if (sameFilenames.Where(s => s.Name.ToLower().IndexOf(thisSameName.ToLower()) > -1 &&
                                                s.Name.Substring(s.Name.Length - ".awa".Length).ToLower() == ".awa").Count() > 0)
                    {
                        isAwarePg = "1";
                    }
                    else if (sameFilenames.Where(s => s.Name.ToLower().IndexOf(thisSameName.ToLower()) > -1 &&
                                                s.Name.Substring(s.Name.Length - ".awr".Length).ToLower() == ".awr").Count() > 0)
                    {
                        isAwarePg = "2";
                    }

                    // InQueue
                    string inQueue = "0";

                    if (attachmentFiles1 != null)
                    {
                        // STM is 1 when some companion name contains a digit followed by .txt.
                        inQueue = attachmentFiles1.ToList().Count > 0 ? "1" : "0";
                    }

                    DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.2");

                    // wenn die Datei nicht 0Byte groß ist oder es sich um einen vorgänger einer Datei handelt
                    if (oneFile.Length != 0 || sameFilenames.Count > 1)
                    {
                        // Empty audio files without companions are not listed; they go to the
                        // deletion branch below.
                        GridViewHelper.DictationInfos thisFileInfos = GridViewHelper.FilterDictationInfos(oneFile.FullName);

                        int markerColor = 0; // 0 = no color, 1 = currently processed, 2 = currently processed and final

                        // Only stopped dictations get a colour, and only with ShowRestrictedColor.
                        // The colour is 1 when the dictation loaded in centralParamter has the
                        // same non-empty DictationID, otherwise 2. A loaded name must contain a
                        // dot and @@7$ to be parsed at all.
                        if (thisFileInfos.DictationStatus == "stop")
                        {
                            if (strShowRestricted == true)
                            {
                                GridViewHelper.DictationInfos centralDictationInfos = new GridViewHelper.DictationInfos();

                                if (centralParamter.LoadedFilename.IndexOf(".") > -1 && centralParamter.LoadedFilename.IndexOf("@@7$") > -1)
                                {
                                    centralDictationInfos = GridViewHelper.FilterDictationInfos(centralParamter.LoadedFilename);
                                }

                                if (centralDictationInfos.DictationID == thisFileInfos.DictationID && centralDictationInfos.DictationID != "" && centralParamter.LoadedFilename.IndexOf(".") > -1 && centralParamter.LoadedFilename.IndexOf("@@7$") > -1)
                                {
                                    markerColor = 1; // gelb background - bis zum erneuten auslesen in stop
                                }
                                else
                                {
                                    markerColor = 2; // rot background
                                }
                            }
                        }

                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.3");

                        // addNoteToDictation
                        string dictationTypist = oneFile.DirectoryName;
                        // The folder column shows the leaf name of the dictation's parent folder;
                        // for example X:\d\ab gives ab.
                        if (dictationTypist.IndexOf("\\") > -1)
                        {
                            if (dictationTypist.EndsWith("\\"))
                            {
                                dictationTypist = dictationTypist.Substring(0, dictationTypist.Length - 1);
                            }

                            if (dictationTypist.IndexOf("\\") > -1)
                            {
                                dictationTypist = dictationTypist.Substring(dictationTypist.LastIndexOf("\\") + 1);
                            }
                        }

                        // Bei Leeren Diktaten nichts anzeigen
                        if (oneFile.Length < 1000 && !oneFile.Name.Contains("@@99$roh@@"))
                        {
                            // Files under 1000 bytes without @@99$roh@@ show no status.
                            thisFileInfos.DictationStatus = "";
                        }

                        // DictationCount joins ID, creation hour, minute and second without
                        // padding, then notes and file; for example ID x created at 9:05:07 starts
                        // with x957. GetStoppStatus refines a stop status. A SendDate at the
                        // default DateTime value shows as empty. frist becomes deadline when
                        // appCulture is not de, while PriorityInteger keeps the raw value for
                        // sorting.
                        dictationList.Add(new DictationList
                        {
                            DictationCount = thisFileInfos.DictationID + oneFile.CreationTime.Hour + oneFile.CreationTime.Minute + oneFile.CreationTime.Second + thisFileInfos.Notes + thisFileInfos.File,
                            FolderName = dictationTypist,
                            DictationStatus = GetStoppStatus(oneFile.FullName, thisFileInfos.DictationStatus),
                            AutoWriteChat = isAwarePg,
                            Encrypted = (thisFileInfos.Encrypted == true ? "1" : "0"),
                            AuthorName = thisFileInfos.AuthorName,
                            CreateDate = thisFileInfos.CreateDate.ToShortDateString() + " " + thisFileInfos.CreateDate.ToShortTimeString(),
                            SendDate = (thisFileInfos.SendDate.Year == 1 && thisFileInfos.SendDate.Month == 1 && thisFileInfos.SendDate.Day == 1
                                                && thisFileInfos.SendDate.Hour == 0 && thisFileInfos.SendDate.Minute == 0) ? "" : thisFileInfos.SendDate.ToShortDateString() + " " + thisFileInfos.SendDate.ToShortTimeString(),
                            SortCreateDate = thisFileInfos.CreateDate,
                            ProcessedDate = oneFile.LastWriteTime.ToShortDateString() + " " + oneFile.LastWriteTime.ToShortTimeString(),
                            RealCreateDate = oneFile.CreationTime.ToShortDateString() + " " + oneFile.CreationTime.ToShortTimeString(),
                            ScheduleTime = thisFileInfos.ScheduleTime.ToShortDateString(),
                            Priority = (appCulture != "de" && thisFileInfos.Priority == "frist") ? "deadline" : thisFileInfos.Priority,
                            PriorityInteger = GetPriorityInteger(thisFileInfos.Priority),
                            Length = thisFileInfos.Length,
                            File = FilterFileName(thisFileInfos.File),
                            FileInteger = GetFileInteger(thisFileInfos.File),
                            Notes = thisFileInfos.Notes,
                            Column1 = thisFileInfos.Column1,
                            Column2 = thisFileInfos.Column2,
                            Number = thisFileInfos.Number,
                            Title = thisFileInfos.Title,
                            Typist = thisFileInfos.Typist,
                            BGSRID = thisFileInfos.BGSRID,
                            DictationStateDocument = thisFileInfos.DictationStateDocument,
                            SenderAdress = thisFileInfos.DictationID,
                            SendTo = thisFileInfos.SendTo,
                            RunningNote = thisFileInfos.RunningNote,
                            STM = inQueue,
                            Filename = oneFile.FullName,
                            FileLength = oneFile.Length,
                            MarkerColor = markerColor,
                            AppCulture = appCulture,
                            Attachment = new List<AttachmentList>(),
                            Photos = new List<DictationImageList>(),
                            DictationInfo = new List<DictationDetail>(),
                        });

                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.4");

                        // add the same...
                        List<DictationDetail> thisDictDetail = dictationList[dictationList.Count - 1].DictationInfo;
                        // The one detail entry at index 0 mirrors the row. Attachments and photos
                        // below are added to both the row and this entry.
                        thisDictDetail.Add(new DictationDetail
                        {
                            DictationStatusDetail = thisFileInfos.DictationStatus,
                            EncryptedDetail = (thisFileInfos.Encrypted == true ? "1" : "0"),
                            AuthorNameDetail = thisFileInfos.AuthorName,
                            AutoWriteChatDetail = isAwarePg,
                            CreateDateDetail = thisFileInfos.CreateDate.ToShortDateString() + " " + thisFileInfos.CreateDate.ToShortTimeString(),
                            ProcessedDateDetail = oneFile.LastWriteTime.ToShortDateString() + " " + oneFile.LastWriteTime.ToShortTimeString(),
                            RealCreateDateDetail = oneFile.CreationTime.ToShortDateString() + " " + oneFile.CreationTime.ToShortTimeString(),
                            ScheduleTimeDetail = thisFileInfos.ScheduleTime.ToShortDateString(),
                            PriorityDetail = thisFileInfos.Priority,
                            LengthDetail = thisFileInfos.Length,
                            FileDetail = thisFileInfos.File,
                            NotesDetail = thisFileInfos.Notes,
                            Column1Detail = thisFileInfos.Column1,
                            Column2Detail = thisFileInfos.Column2,
                            NumberDetail = thisFileInfos.Number,
                            TitleDetail = thisFileInfos.Title,
                            TypistDetail = thisFileInfos.Typist,
                            BGSRIDDetail = thisFileInfos.BGSRID,
                            DictationStateDocumentDetail = thisFileInfos.DictationStateDocument,
                            FilenameDetail = oneFile.FullName,
                            SenderAdressDetail = thisFileInfos.DictationID,
                            SendToDetail = thisFileInfos.SendTo,
                            RunningNoteDetail = thisFileInfos.RunningNote,
                            STMDetail = inQueue,
                            AttachmentDetail = new List<AttachmentList>(),
                            PhotosDetail = new List<DictationImageList>(),
                        });

                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.5");

                        // Attachmentfiles im llk-file
                        if (attachmentLlk != null && attachmentLlk.ToList().Count > 0)
                        {
                            // llk-Datei auslesen
                            List<string> thisLlkFile = GridViewHelper.ReadFromWFFile(Path.Combine(thisFolderInfos.PathOfUnfinishedFiles, thisSameName), "llk").ToList();

                            // The link list is read from the file named after the base name, with
                            // extension llk, in the unfinished folder.
                            foreach (string oneLlk in thisLlkFile)
                            {
                                // Empty lines and lines under two characters are skipped.
                                if (oneLlk == null || oneLlk.Trim() == "" || oneLlk.Length < 2)
                                {
                                    continue;
                                }

                                // Zeile einlesen und prüfen
                                string oneCompleteLlkLine = oneLlk;

                                // llk line change
                                //                        "..\[Date]tb_[Kartei]_pran@@5$Info@@7$1190117111220@@.wav.llk\2_tb_[Kartei]_pran_101_es_76-2019.txt".PadRight(LINEINFO, '\0');
                                //                        "[Date]kb_[Kartei]_pran@@5$Info@@7$1190117111654@@.wav.llk\e-Postweiterleitung.rtf".PadRight(LINEINFO, '\0');
                                //                        "..\[Date]tb_[Kartei]_pran@@5$Info@@7$1190117111220@@.wav.llk\3_tb_[Kartei]_pran_101_es_89-2019.pdf".PadRight(LINEINFO, '\0');

                                if (oneCompleteLlkLine.IndexOf('\0') > -1)
                                {
                                    // Lines are padded with NUL characters, and only the text
                                    // before the first NUL counts.
                                    oneCompleteLlkLine = oneCompleteLlkLine.Substring(0, oneCompleteLlkLine.IndexOf('\0'));
                                }

                                if (oneCompleteLlkLine != "")
                                {
                                    FileAttachmentType fileAttachmentType = FileAttachmentType.FileLink;

                                    // attachment FINAL-Folder Documents
                                    if (oneCompleteLlkLine.Substring(0, 2) == "##")
                                    {
                                        // A ## prefix marks a link into the finished documents and
                                        // is removed before further checks.
                                        oneCompleteLlkLine = oneCompleteLlkLine.Substring(2);
                                        fileAttachmentType = FileAttachmentType.FinisihedDocumentLink;
                                    }

                                    // attachment local folder
                                    if (oneCompleteLlkLine.Substring(0,1) == ".") {
                                        // A line starting with a dot is appended directly to
                                        // folder path plus base name, with no separator added.
                                        oneCompleteLlkLine = Path.Combine(thisFolderInfos.PathOfUnfinishedFiles, thisSameName) + oneCompleteLlkLine;
                                    }

                                    // Only lines holding a backslash become links. The extension
                                    // is the text from the last dot.
                                    if (oneCompleteLlkLine.IndexOf("\\") > -1 && oneCompleteLlkLine.Length >= 2)
                                    {
                                        string oneLlkExtension = "";
                                        if (oneCompleteLlkLine.IndexOf(".") > -1)
                                        {
                                            oneLlkExtension = oneCompleteLlkLine.Substring(oneCompleteLlkLine.LastIndexOf("."));
                                        }

                                        // Bei VB-Archiven wird der Zieldateiname anders verwaltet, als der erstellte Dateiname
                                        // Desshalb hier eine Überladung einfach ignorieren
                                        string thisVbfile = oneCompleteLlkLine.Substring(oneCompleteLlkLine.LastIndexOf("\\") + 1).ToLower();
                                        if (thisVbfile.IndexOf(".") > -1)
                                        {
                                            thisVbfile = thisVbfile.Substring(0, thisVbfile.IndexOf("."));
                                        }

                                        // VB-File
                                        bool isVBFile = Regex.IsMatch(thisVbfile, "d(\\d{1,5})-(\\d{1,5})");
                                        // The name before its first dot is tested with an
                                        // unanchored pattern: d, digits, a dash, digits. A match
                                        // such as d12-345 forces the extension .dd, so the link is
                                        // always listed as an attachment.
                                        if (isVBFile)
                                        {
                                            oneLlkExtension = ".dd";
                                        }

                                        // Extensions outside strArrExtensions become link
                                        // attachments with length 0 and the current time, without
                                        // the linked file being read.
                                        if (!strArrExtensions.Contains(oneLlkExtension.ToLower()))
                                        {
                                            dictationList[dictationList.Count - 1].Attachment.Add(new AttachmentList
                                            {
                                                Filename = oneCompleteLlkLine,
                                                Extension = oneLlkExtension,
                                                Length = "0",
                                                CreationTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                                                LastAccessTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                                                FileAttachmentLinkType = fileAttachmentType
                                            });

                                            dictationList[dictationList.Count - 1].DictationInfo[0].AttachmentDetail.Add(new AttachmentList
                                            {
                                                Filename = oneCompleteLlkLine,
                                                Extension = oneLlkExtension,
                                                Length = "0",
                                                CreationTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                                                LastAccessTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                                                FileAttachmentLinkType = fileAttachmentType
                                            });
                                        }
                                        else if (strArrImageExtensions.Contains(oneLlkExtension.ToLower()))
                                        {
                                            // Image extensions from the list become photos, but
                                            // only if the linked file exists. An .enc suffix is
                                            // stepped over to find the real extension.
                                            FileInfo eachOneFile = new FileInfo(oneCompleteLlkLine);

                                            string fileExtension = eachOneFile.Extension;
                                            if (fileExtension.ToLower().EndsWith(".enc"))
                                            {
                                                fileExtension = eachOneFile.Name.Substring(0, eachOneFile.Name.LastIndexOf("."));
                                                fileExtension = fileExtension.Substring(fileExtension.LastIndexOf("."));
                                            }

                                            if (eachOneFile.Exists)
                                            {
                                                dictationList[dictationList.Count - 1].Photos.Add(new DictationImageList
                                                {
                                                    Filename = eachOneFile.FullName,
                                                    Extension = fileExtension,
                                                    Length = eachOneFile.Length.ToString(),
                                                    CreationTime = eachOneFile.CreationTime.ToShortDateString() + " " + eachOneFile.CreationTime.ToShortTimeString(),
                                                    LastAccessTime = eachOneFile.LastAccessTime.ToShortDateString() + " " + eachOneFile.LastAccessTime.ToShortTimeString()
                                                });

                                                dictationList[dictationList.Count - 1].DictationInfo[0].PhotosDetail.Add(new DictationImageList
                                                {
                                                    Filename = eachOneFile.FullName,
                                                    Extension = fileExtension,
                                                    Length = eachOneFile.Length.ToString(),
                                                    CreationTime = eachOneFile.CreationTime.ToShortDateString() + " " + eachOneFile.CreationTime.ToShortTimeString(),
                                                    LastAccessTime = eachOneFile.LastAccessTime.ToShortDateString() + " " + eachOneFile.LastAccessTime.ToShortTimeString()
                                                });
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.6");

                        // add Attachments ...
                        IEnumerable<FileInfo> attachment1 = sameFilenames.Where(s => !s.Name.ToLower().EndsWith("@@.wav") &&
                                                                                    !s.Name.ToLower().EndsWith("@@.wav.enc") &&
                                                                                     !strArrExtensions.Any(s.Name.ToLowerInvariant().Contains) &&
                                                                                     !strArrSMSExtensions.Any(s.Name.ToLowerInvariant().Contains)).ToList();

                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.7");

                        // attachment1 holds the companions that are not dictation audio and whose
                        // names contain none of the listed extension or digit-.txt strings. The
                        // test runs on the whole name, so x.jpg.pdf is excluded too.
                        if (attachment1 != null && attachment1.ToList().Count > 0)
                        {
                            DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.7.1");

                            // A companion with @@.999. in its name switches to a mode where
                            // companions containing @@.rtf are left out.
                            IEnumerable<FileInfo> tempFstmAttachements = attachment1.Where(s => s.Name.IndexOf("@@.999.") > -1);
                            bool isFstmFile = false;
                            if (tempFstmAttachements != null)
                            {
                                isFstmFile = tempFstmAttachements.ToList().Count > 0;
                            }

                            foreach (FileInfo anotherfile in attachment1)
                            {
                                // Attachments are also checked by exact extension, as a second
                                // filter.
                                if (!strArrExtensions.Contains(anotherfile.Extension.ToLower()))
                                {
                                    string thisExten = anotherfile.Extension;
                                    // An .enc suffix is stepped over: x@@.pdf.enc gives .pdf.
                                    if (thisExten.ToLower().EndsWith(".enc"))
                                    {
                                        thisExten = anotherfile.Name.Substring(0, anotherfile.Name.LastIndexOf("."));
                                        thisExten = thisExten.Substring(thisExten.LastIndexOf("."));
                                    }

                                    if ((isFstmFile == true && anotherfile.FullName.ToLower().IndexOf("@@.rtf") == -1) || isFstmFile == false)
                                    {
                                        dictationList[dictationList.Count - 1].Attachment.Add(new AttachmentList
                                        {
                                            Filename = anotherfile.FullName,
                                            Extension = thisExten,
                                            Length = anotherfile.Length.ToString(),
                                            CreationTime = anotherfile.CreationTime.ToShortDateString() + " " + anotherfile.CreationTime.ToShortTimeString(),
                                            LastAccessTime = anotherfile.LastAccessTime.ToShortDateString() + " " + anotherfile.LastAccessTime.ToShortTimeString(),
                                            FileAttachmentLinkType = FileAttachmentType.Attachment
                                        });

                                        dictationList[dictationList.Count - 1].DictationInfo[0].AttachmentDetail.Add(new AttachmentList
                                        {
                                            Filename = anotherfile.FullName,
                                            Extension = thisExten,
                                            Length = anotherfile.Length.ToString(),
                                            CreationTime = anotherfile.CreationTime.ToShortDateString() + " " + anotherfile.CreationTime.ToShortTimeString(),
                                            LastAccessTime = anotherfile.LastAccessTime.ToShortDateString() + " " + anotherfile.LastAccessTime.ToShortTimeString(),
                                            FileAttachmentLinkType = FileAttachmentType.Attachment
                                        });
                                    }
                                }
                            }
                        }

                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.8");

                        // add images...
                        IEnumerable<FileInfo> attachment2 = sameFilenames.Where(s => !s.Name.ToLower().EndsWith("@@.wav") &&
                                                                                     !s.Name.ToLower().EndsWith("@@.wav.enc") &&
                                                                                     strArrImageExtensions.Any(s.Name.ToLowerInvariant().Contains)).ToList();

                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.9");

                        // Photos are the companions whose names contain any image extension, plain
                        // or with .enc.
                        if (attachment2 != null && attachment2.ToList().Count > 0)
                        {
                            foreach (FileInfo anotherfile in attachment2)
                            {
                                string thisExten = anotherfile.Extension;
                                if (thisExten.ToLower().EndsWith(".enc"))
                                {
                                    thisExten = anotherfile.Name.Substring(0, anotherfile.Name.LastIndexOf("."));
                                    thisExten = thisExten.Substring(thisExten.LastIndexOf("."));
                                }

                                dictationList[dictationList.Count - 1].Photos.Add(new DictationImageList
                                {
                                    Filename = anotherfile.FullName,
                                    Extension = thisExten,
                                    Length = anotherfile.Length.ToString(),
                                    CreationTime = anotherfile.CreationTime.ToShortDateString() + " " + anotherfile.CreationTime.ToShortTimeString(),
                                    LastAccessTime = anotherfile.LastAccessTime.ToShortDateString() + " " + anotherfile.LastAccessTime.ToShortTimeString()
                                });

                                dictationList[dictationList.Count - 1].DictationInfo[0].PhotosDetail.Add(new DictationImageList
                                {
                                    Filename = anotherfile.FullName,
                                    Extension = thisExten,
                                    Length = anotherfile.Length.ToString(),
                                    CreationTime = anotherfile.CreationTime.ToShortDateString() + " " + anotherfile.CreationTime.ToShortTimeString(),
                                    LastAccessTime = anotherfile.LastAccessTime.ToShortDateString() + " " + anotherfile.LastAccessTime.ToShortTimeString()
                                });
                            }

                        }
                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.10");

                        thisNumber = thisNumber + 1;

                        DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "15.4.11");

                        if (thisFolderInfos.ListOfUnfisishedFiles.ToList().Count == 0)
                        {
                            dictationList.Add(new DictationList
                            {
                                DictationCount = DateTime.Now.ToString("hh:mm:ss"),
                                DictationStatus = "NAN",
                                Encrypted = "NAN",
                                AuthorName = "",
                                CreateDate = "",
                                ProcessedDate = "",
                                RealCreateDate = "",
                                ScheduleTime = "",
                                Priority = "",
                                Length = "",
                                File = "",
                                Notes = "",
                                Column1 = "",
                                Column2 = "",
                                Number = "",
                                Title = "",
                                Typist = "",
                                BGSRID = "",
                                DictationStateDocument = "",
                                SenderAdress = "",
                                SendTo = "",
                                RunningNote = "",
                                STM = "0",
                                Filename = "none",
                                MarkerColor = 0,
                                AppCulture = appCulture,
                                Attachment = new List<AttachmentList>(),
                                Photos = new List<DictationImageList>(),
                                DictationInfo = new List<DictationDetail>()
                            });

                            dictationList[dictationList.Count - 1].DictationInfo.Add(new DictationDetail
                            {
                                DictationStatusDetail = "NAN",
                                EncryptedDetail = "NAN",
                                AuthorNameDetail = "",
                                CreateDateDetail = "",
                                ProcessedDateDetail = "",
                                RealCreateDateDetail = "",
                                ScheduleTimeDetail = "",
                                PriorityDetail = "",
                                LengthDetail = "",
                                FileDetail = "",
                                NotesDetail = "",
                                Column1Detail = "",
                                Column2Detail = "",
                                NumberDetail = "",
                                TitleDetail = "",
                                TypistDetail = "",
                                BGSRIDDetail = "",
                                DictationStateDocumentDetail = "",
                                FilenameDetail = "",
                                SenderAdressDetail = "",
                                SendToDetail = "",
                                RunningNoteDetail = "",
                                STMDetail = "0",
                                AttachmentDetail = new List<AttachmentList>(),
                                PhotosDetail = new List<DictationImageList>()
                            });
                        }
                    }
                    else
                    {
                        // delete the file
                        try
                        {
                            // Zero-byte dictation without companions. It is deleted only if it is
                            // still empty after its size is refreshed twice and it is not locked;
                            // a file that grew meanwhile is logged and kept. Errors are ignored.
                            oneFile.Refresh();

                            if (oneFile.Exists)
                            {
                                if (oneFile.Length != 0)
                                {
                                    DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "0-Bytes-Datei nicht gelöscht, weil aktualisierte Größe nun " + oneFile.Length.ToString() + " Bytes beträgt: " + oneFile.FullName);
                                    continue;
                                }
                                else if (GridViewHelper.IsFileLocked(oneFile.FullName) == false)
                                {
                                    oneFile.Refresh();

                                    if (oneFile.Exists)
                                    {
                                        if (oneFile.Length != 0)
                                        {
                                            DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "0-Bytes-Datei nicht gelöscht, weil aktualisierte Größe nun " + oneFile.Length.ToString() + " Bytes beträgt: " + oneFile.FullName);
                                            continue;
                                        }
                                        else
                                        {
                                            DebugFile.SetDebugText(debugName, 16, "GetAllFolderFiles", "Lösche leere Diktat-Datei: " + oneFile.FullName);
                                            FileSystemHelper.LoggedDelete(oneFile, "DTSL.BackgroundProcess.GetAllFolderFiles", "");
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            else
            {
                // there is no dictatefile
                dictationList.Add(new DictationList
                {
                    DictationCount = DateTime.Now.ToString("hh:mm:ss"),
                    DictationStatus = "NAN",
                    Encrypted = "NAN",
                    AuthorName = "",
                    CreateDate = "",
                    ProcessedDate = "",
                    RealCreateDate = "",
                    ScheduleTime = "",
                    Priority = "",
                    Length = "",
                    File = "",
                    Notes = "",
                    Column1 = "",
                    Column2 = "",
                    Number = "",
                    Title = "",
                    Typist = "",
                    BGSRID = "",
                    DictationStateDocument = "",
                    SenderAdress = "",
                    SendTo = "",
                    RunningNote = "",
                    STM = "0",
                    Filename = "none",
                    MarkerColor = 0,
                    AppCulture = appCulture,
                    Attachment = new List<AttachmentList>(),
                    Photos = new List<DictationImageList>(),
                    DictationInfo = new List<DictationDetail>()
                });

                // When no file list exists at all, the placeholder row just added stands alone:
                // status NAN, Filename none, and DictationCount the time as hh:mm:ss on a 12-hour
                // clock.
                dictationList[dictationList.Count - 1].DictationInfo.Add(new DictationDetail
                {
                    DictationStatusDetail = "NAN",
                    EncryptedDetail = "NAN",
                    AuthorNameDetail = "",
                    CreateDateDetail = "",
                    ProcessedDateDetail = "",
                    RealCreateDateDetail = "",
                    ScheduleTimeDetail = "",
                    PriorityDetail = "",
                    LengthDetail = "",
                    FileDetail = "",
                    NotesDetail = "",
                    Column1Detail = "",
                    Column2Detail = "",
                    NumberDetail = "",
                    TitleDetail = "",
                    TypistDetail = "",
                    BGSRIDDetail = "",
                    DictationStateDocumentDetail = "",
                    FilenameDetail = "",
                    SenderAdressDetail = "",
                    SendToDetail = "",
                    RunningNoteDetail = "",
                    STMDetail = "0",
                    AttachmentDetail = new List<AttachmentList>(),
                    PhotosDetail = new List<DictationImageList>()
                });
            }

            DebugFile.SetDebugText(debugName, 16, "GetWorkflowData", "15.4.12");

            // processRefresh adds RefreshStatistic. It adds RefreshThisFolder as well when the
            // unfinished folder equals thisDirectory, both lowercased and ending in a backslash.
            if (processRefresh)
            {
                SendRefreshType = SendRefreshType | (int)RefreshEventType.RefreshStatistic;

                string currentFolder = thisFolderInfos.PathOfUnfinishedFiles.ToLower();
                if (!currentFolder.EndsWith("\\"))
                {
                    currentFolder += "\\";
                }

                string paramFolder = thisDirectory.ToLower();
                if (!paramFolder.EndsWith("\\"))
                {
                    paramFolder += "\\";
                }

                if (currentFolder == paramFolder)
                {
                    SendRefreshType = SendRefreshType | (int)RefreshEventType.RefreshThisFolder;
                }
            }

            return returnFileList;
        }

        private static string GetStoppStatus(string fileName, string statusOfDictation)
        {
            // Refines stop by the name GetInWorkUsername returns: Recorder: gives stoprecorder,
            // Player: gives stopplayer, and either of the two remaining markers gives the third
            // stop value. Other statuses and unmatched names pass through unchanged.
            string thisStatus = statusOfDictation;

            if (statusOfDictation.ToLower() == "stop")
            {
                string thisUserName = GridViewHelper.GetInWorkUsername(fileName);

                if (thisUserName.IndexOf("Recorder:") > -1)
                {
                    thisStatus = "stoprecorder";
                }
                else if (thisUserName.IndexOf("Player: ") > -1)
                {
                    thisStatus = "stopplayer";
                }
                else if (thisUserName.IndexOf("Dragon: ") > -1)
                {
                    thisStatus = "stopdragon";
                }
                else if (thisUserName.IndexOf("/DNBgndTranscription") > -1)
                {
                    thisStatus = "stopdragon";
                }
            }

            return thisStatus;
        }
        #endregion Separated Class Properties and Methods

        /// <summary>
        /// Check if Netdrive is availablify because the existence-function would throw an error if not.
        /// </summary>
        /// <param name="path">filename with path</param>
        /// <returns></returns>
        public static bool QuickAccessibilityOfNetworkPath(string path)
        {
            // Null or empty paths, and paths without a root such as relative ones, return false
            // before any process starts.
            if (string.IsNullOrEmpty(path))
                return false;
            //extracting the path to the form: "\\server\path"
            string root = Path.GetPathRoot(path);
            // Path.GetPathRoot gives \\server\share for a UNC path and the drive root for a drive
            // path.
            if (string.IsNullOrEmpty(root))
                return false;
            //list the connected network drives
            ProcessStartInfo start = new ProcessStartInfo("net", "use");
            // Runs net use without a window and reads its whole output, waiting until the command
            // has finished writing.
            start.CreateNoWindow = true;
            start.RedirectStandardOutput = true;
            start.UseShellExecute = false;
            String output;
            using (Process p = Process.Start(start))
            {
                output = p.StandardOutput.ReadToEnd();
            }
            foreach (String line in output.Split('\n'))
            {
                // Returns true when an output line contains both the root and the text ok,
                // compared in lowercase; if no line does, the result is false.
                if (line.ToLower().Contains(root.ToLower()) && line.ToLower().Contains("ok"))
                    return true;//there is an ok-signal
            }
            return false;
        }

        #region Convert WF-Fields
        /// <summary>
        /// This method make a priority string to number for convertion
        /// </summary>
        /// <param name="priorityString">String of the priority, could be 'hoch' | 'frist' | 'normal' | ''</param>
        /// <returns>return 0 | 1 | 2 | 3 | 4</returns>
        private static int GetPriorityInteger(string priorityString)
        {
            // Maps the priority text, ignoring case, to a sort number. Unknown text stays 0, the
            // same as empty. Example: Hoch gives 2 and msg gives 4.
            int priorityInteger = 0;

            switch (priorityString.ToLower())
            {
                case "":
                    priorityInteger = 0;
                    break;
                case "normal":
                    priorityInteger = 1;
                    break;
                case "hoch":
                    priorityInteger = 2;
                    break;
                case "frist":
                    priorityInteger = 3;
                    break;
                case "msg":
                    priorityInteger = 4;
                    break;
            }

            return priorityInteger;
        }

        /// <summary>
        /// This method make a file link reference string to number for convertion
        /// </summary>
        /// <param name="fileString">File link reference string for IdealWork</param>
        /// <returns>return a mixed number</returns>
        private static int GetFileInteger(string fileString)
        {
            // Builds a sort number from a file reference. The first separator found in the order
            // /, comma, _, - splits it. The left part is padded to six digits and placed after the
            // first two characters of the right part. Example: 123/2019 gives 20 and 000123, so
            // 20000123.
            int fileInteger = 0;
            string number1 = "";
            string number2 = "";

            if (fileString.Contains("/") || fileString.Contains(",") || fileString.Contains("_") || fileString.Contains("-"))
            {
                DebugFile.SetDebugText(debugName, 16, "GetFileInteger (fileString: ", fileString);

                try
                {
                    if (fileString.Contains("/"))
                    {
                        number1 = fileString.Substring(0, fileString.IndexOf("/")).Trim();
                        number2 = fileString.Substring(fileString.IndexOf("/") + 1).Trim();

                        if (number2.Length >= 2)
                        {
                            number2 = number2.Substring(0, 2);
                        }
                    }
                    else if (fileString.Contains(","))
                    {
                        number1 = fileString.Substring(0, fileString.IndexOf(",")).Trim();
                        number2 = fileString.Substring(fileString.IndexOf(",") + 1).Trim();

                        if (number2.Length >= 2)
                        {
                            number2 = number2.Substring(0, 2);
                        }
                    }
                    else if (fileString.Contains("_"))
                    {
                        number1 = fileString.Substring(0, fileString.IndexOf("_")).Trim();
                        number2 = fileString.Substring(fileString.IndexOf("_") + 1).Trim();

                        if (number2.Length >= 2)
                        {
                            number2 = number2.Substring(0, 2);
                        }
                    }
                    else if (fileString.Contains("-"))
                    {
                        number1 = fileString.Substring(0, fileString.IndexOf("-")).Trim();
                        number2 = fileString.Substring(fileString.IndexOf("-") + 1).Trim();

                        if (number2.Length >= 2)
                        {
                            number2 = number2.Substring(0, 2);
                        }
                    }

                    // Both parts must parse as numbers, else the key is 0. A joined value above
                    // Int32.MaxValue, for example 99 with 99999999, overflows, and the catch
                    // returns 0. Decimals such as 1.5 pass IsNumeric but fail Convert.ToInt32 and
                    // also give 0.
                    if (number1.IsNumeric() == true && number2.IsNumeric() == true)
                    {
                        fileInteger = Convert.ToInt32(number2 + number1.PadLeft(6, '0'));
                    }
                    else
                    {
                        fileInteger = 0;
                    }
                }
                catch
                {
                    DebugFile.SetDebugText(debugName, 16, "GetFileInteger: ", number1 + " --- " + number2);
                    fileInteger = 0;
                }
            }
            else
            {
                fileInteger = 0;
            }

            return fileInteger;
        }

        /// <summary>
        /// True when float.TryParse accepts the text in the current culture, so signs, decimals and
        /// exponents pass, and null gives false.
        /// </summary>
        public static bool IsNumeric(this string s)
        {
            float output;
            return float.TryParse(s, out output);
        }

        #endregion Convert WF-Fields

        // create Sclip-User for unknown LLK-Connecton
        private static string CreateSclipUser(string eMail, string folderName, string imagePath, string channelKey)
        {
            // Copies imagePath into LocalBasePath\_dnsclip under a built name and returns that
            // path. Example: no e-mail, folder ab, channel wlan gives
            // 1$@@2$ab@@50$@@51$1@@52$1@@53$@@9$, then yyMMddHHmmss, @@61$wlan@@ and the
            // extension. An existing file of that name is not overwritten.
            string newEmail = "";
            // An empty channel leaves out the @@61$ part, so the name ends with the time, @@ and
            // the extension.
            if (channelKey != "")
            {
                newEmail = "@@61$" + channelKey;
            }
            FileInfo file = new FileInfo(imagePath);

            string resultFilename = "1$" + eMail + "@@2$" + folderName + "@@50$@@51$1@@52$1@@53$@@9$"
                                    + DateTime.Now.ToString("yyMMddHHmmss") + newEmail + "@@" + file.Extension;

            string localDictationPath = ValreRiaIni.LocalBasePath;
            if (!localDictationPath.EndsWith("\\"))
            {
                localDictationPath += "\\";
            }

            string localDictationPictureFolder = localDictationPath + "_dnsclip\\";
            if (File.Exists(localDictationPictureFolder + resultFilename) == false)
            {
                File.Copy(imagePath, localDictationPictureFolder + resultFilename);
            }

            return localDictationPictureFolder + resultFilename;
        }

        // lege eine Abgleichdatei in den Diktat-Ordner
        private static void CreateDeSyncInfoFile(string Path, string Username)
        {
            // The parameter named Path hides System.IO.Path, which is why the full name is used
            // below. The marker is an empty file named after the user with .!ds, created only if
            // absent; Dispose closes the handle File.Create opens.
            string deSyncFilename = Username + ".!ds"; // ownuser.desync

            string resultString = System.IO.Path.Combine(Path, deSyncFilename);

            if (!File.Exists(resultString))
            {
                File.Create(resultString).Dispose();
            }
        }

        /// <summary>
        /// Create Dictation-Statistic
        /// </summary>
        /// <param name="statisticPath">Patient directory</param>
        /// <returns>Filled class BackGroundProcess.DictationStatistic</returns>
        private static FolderStatisticDetail CreateDictationStatistic(string statisticPath)
        {
            // Collects the dictation files of a folder: unfinished ones from the folder itself,
            // the other groups from its erl, docs and send subfolders when present. Listing the
            // folder itself is not guarded, so a missing or unreadable folder throws to the
            // caller, while failures in a subfolder are only logged.
            FolderStatisticDetail retValue = new FolderStatisticDetail();

            // The trailing backslash lets the subfolder paths below be built by appending erl,
            // docs or send.
            if (!statisticPath.EndsWith("\\"))
            {
                statisticPath += "\\";
            }

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "StatisticPath: " + statisticPath);

            retValue.ListOfUnfisishedFiles = null;
            // This listing also decides below which subfolders exist. Directory.GetDirectories
            // returns each path as the base plus the name, so with the backslash added above it
            // equals statisticPath followed by erl, docs or send.
            List<string> currentSubFolders = Directory.GetDirectories(statisticPath).ToList();
            #region unfisishedFiles

            retValue.PathOfUnfinishedFiles = statisticPath;
            // The unfinished list holds every top-level file containing @@7$, companions included;
            // the sums further down count only the audio files.
            DirectoryInfo dirInfo = new DirectoryInfo(retValue.PathOfUnfinishedFiles);

            // only dictation files
            retValue.ListOfUnfisishedFiles = dirInfo.GetFiles("*@@7$*", SearchOption.TopDirectoryOnly);

            #endregion

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "PathOfUnfinishedFiles: " + retValue.PathOfUnfinishedFiles);

            // if path ends with "\docs", "\erl", "\send", "\" then go to father-folder
            if (statisticPath.ToLower().EndsWith("\\docs") || statisticPath.ToLower().EndsWith("\\erl") || statisticPath.ToLower().EndsWith("\\send"))
            {
                statisticPath = statisticPath.Substring(0, statisticPath.LastIndexOf("\\") + 1);
            }

            #region finishedFiles
            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "PathOffinishedFiles: 1");
            retValue.PathOfFinishedFiles = statisticPath + "erl";

            // The subfolder is looked up in the listing taken above, ignoring case.
            if (currentSubFolders.Where(s => s.ToLower() == statisticPath.ToLower() + "erl").Count() > 0)
            {
                DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "PathOffinishedFiles: " + retValue.PathOfFinishedFiles);
                try
                {
                    DirectoryInfo dirInfo2 = new DirectoryInfo(retValue.PathOfFinishedFiles);
                    List<FileInfo> listOfFiles1 = dirInfo2.GetFiles("*@@7$*", SearchOption.TopDirectoryOnly).ToList();
                    // Only audio files count as finished dictations. The result is a deferred
                    // query over the list read here.
                    retValue.ListOfFinishedFiles = listOfFiles1.Where(s => s.FullName.ToLower().EndsWith("@@.wav")
                                                                        || s.FullName.ToLower().EndsWith("@@.wav.enc"));
                }
                catch (System.Exception ex)
                {
                    // The error is logged with the inner message, and the group stays null with
                    // zero sums.
                    string innerExceptionText = "";

                    if (ex.InnerException != null && ex.InnerException.Message != null)
                    {
                        innerExceptionText = ex.InnerException.Message;
                    }

                    DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "ERROR PathOffinishedFiles: "
                                                                                    + ex.Message + Environment.NewLine + Environment.NewLine + innerExceptionText);
                }
            }
            #endregion

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "PathOfDocumentFiles: 1");
            retValue.PathOfDocumentFiles = statisticPath + "docs";

            if (currentSubFolders.Where(s => s.ToLower() == statisticPath.ToLower() + "docs").Count() > 0)
            {
                DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "PathOfDocumentFiles: " + retValue.PathOfDocumentFiles);
                try
                {
                    DirectoryInfo dirInfo2 = new DirectoryInfo(retValue.PathOfDocumentFiles);
                    List<FileInfo> listOfFiles1 = dirInfo2.GetFiles("*@@7$*", SearchOption.TopDirectoryOnly).ToList();
                    retValue.ListOfDocumentFiles = listOfFiles1.Where(s => s.FullName.ToLower().EndsWith("@@.wav")
                                                                        || s.FullName.ToLower().EndsWith("@@.wav.enc"));
                }
                catch (System.Exception ex)
                {
                    string innerExceptionText = "";

                    if (ex.InnerException != null && ex.InnerException.Message != null)
                    {
                        innerExceptionText = ex.InnerException.Message;
                    }

                    DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "ERROR PathOfDocumentFiles: "
                                                                                    + ex.Message + Environment.NewLine + Environment.NewLine + innerExceptionText);
                }
            }

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "PathOfSendFiles: 1");
            retValue.PathOfSendFiles = statisticPath + "send";

            if (currentSubFolders.Where(s => s.ToLower() == statisticPath.ToLower() + "send").Count() > 0)
            {
                DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "PathOfSendFiles: " + retValue.PathOfSendFiles);
                try
                {
                    DirectoryInfo dirInfo2 = new DirectoryInfo(retValue.PathOfSendFiles);
                    List<FileInfo> listOfFiles1 = dirInfo2.GetFiles("*@@7$*", SearchOption.TopDirectoryOnly).ToList();
                    retValue.ListOfSendedFiles = listOfFiles1.Where(s => s.FullName.ToLower().EndsWith("@@.wav")
                                                                        || s.FullName.ToLower().EndsWith("@@.wav.enc"));
                }
                catch (System.Exception ex)
                {
                    string innerExceptionText = "";

                    if (ex.InnerException != null && ex.InnerException.Message != null)
                    {
                        innerExceptionText = ex.InnerException.Message;
                    }

                    DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "ERROR PathOfSendFiles: "
                                                                                    + ex.Message + Environment.NewLine + Environment.NewLine + innerExceptionText);
                }
            }

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "ListOfUnfisishedFiles Count");
            if (retValue.ListOfUnfisishedFiles != null)
            {
                // Counts the audio files only and sums their durations in minutes.
                retValue.SumOfUnfinishedFiles = retValue.ListOfUnfisishedFiles.Count(s => s.FullName.ToLower().EndsWith("@@.wav")
                                                                                    || s.FullName.ToLower().EndsWith("@@.wav.enc"));
                retValue.SumOfUnfinishedFilesTime = GetSumTimeinMinutes(retValue.ListOfUnfisishedFiles.Where(s => s.FullName.ToLower().EndsWith("@@.wav")
                                                                                                             || s.FullName.ToLower().EndsWith("@@.wav.enc")));
            }

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "ListOffisishedFiles Count");
            if (retValue.ListOfFinishedFiles != null)
            {
                retValue.SumOfFinishedFiles = retValue.ListOfFinishedFiles.Count();
                retValue.SumOfFinishedFilesTime = GetSumTimeinMinutes(retValue.ListOfFinishedFiles);
            }

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "ListOfDocumentFiles Count");
            if (retValue.ListOfDocumentFiles != null)
            {
                retValue.SumOfDocumentFiles = retValue.ListOfDocumentFiles.Count();
                retValue.SumOfDocumentFilesTime = GetSumTimeinMinutes(retValue.ListOfDocumentFiles);
            }

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "ListOfSendFiles Count");
            if (retValue.ListOfSendedFiles != null)
            {
                retValue.SumOfSendFiles = retValue.ListOfSendedFiles.Count();
                retValue.SumOfSendFilesTime = GetSumTimeinMinutes(retValue.ListOfSendedFiles);
            }

            DebugFile.SetDebugText(debugName, 16, "CreateDictationStatistic", "End");
            return retValue;
        }

        internal static int GetSumTimeinMinutes(IEnumerable<FileInfo> listOfFiles)
        {
            int sumOfMinutes = 0;
            int sumOfSeconds = 0;

            if (listOfFiles != null && listOfFiles.Count() > 0)
            {
                foreach (FileInfo oneFile in listOfFiles)
                {
                    if (oneFile.FullName.IndexOf("@@6$") > -1)
                    {
                        string currentStringValue = oneFile.FullName.Substring(oneFile.FullName.IndexOf("@@6$") + 4);
                        currentStringValue = currentStringValue.Substring(0, currentStringValue.IndexOf("@@"));

                        // A duration without an inner $ is ignored. Non-numeric parts make
                        // Convert.ToInt32 throw FormatException to the caller.
                        if (currentStringValue.IndexOf("$") > -1)
                        {
                            sumOfMinutes += Convert.ToInt32(currentStringValue.Substring(0, currentStringValue.IndexOf("$")));
                            sumOfSeconds += Convert.ToInt32(currentStringValue.Substring(currentStringValue.IndexOf("$") + 1));

                        }
                    }
                }

                if (sumOfSeconds > 0)
                {
                    double doubleName = sumOfSeconds / 60.0;
                    sumOfMinutes = sumOfMinutes + Convert.ToInt32(Math.Ceiling(doubleName));
                }
            }

            return sumOfMinutes;
        }

        /// <summary>
        /// The same sum, computed over plain path strings.
        /// </summary>
        private static int GetSumTimeinMinutes(IEnumerable<string> listOfFiles)
        {
            int sumOfMinutes = 0;
            int sumOfSeconds = 0;

            if (listOfFiles != null && listOfFiles.ToList().Count > 0)
            {
                foreach (string oneFile in listOfFiles)
                {
                    if (oneFile.IndexOf("@@6$") > -1)
                    {
                        string currentStringValue = oneFile.Substring(oneFile.IndexOf("@@6$") + 4);
                        currentStringValue = currentStringValue.Substring(0, currentStringValue.IndexOf("@@"));

                        if (currentStringValue.IndexOf("$") > -1)
                        {
                            sumOfMinutes += Convert.ToInt32(currentStringValue.Substring(0, currentStringValue.IndexOf("$")));
                            sumOfSeconds += Convert.ToInt32(currentStringValue.Substring(currentStringValue.IndexOf("$") + 1));

                        }
                    }
                }

                if (sumOfSeconds > 0)
                {
                    double doubleName = sumOfSeconds / 60.0;
                    sumOfMinutes = sumOfMinutes + Convert.ToInt32(Math.Ceiling(doubleName));
                }
            }

            return sumOfMinutes;
        }

        private static FolderListing ReadFolderXML(string LocalPicturePath, DictationFolder thisFolderRefresh)
        {
            // Reads ownuser.xml, or ownuser-local.xml for the local side, from LocalPicturePath
            // into a FolderListing. Element names match ignoring case, and unknown ones are
            // skipped. A missing file gives a default listing whose folder list is null. Malformed
            // XML, numbers or dates throw to the caller.
            FolderListing returnValue = new FolderListing();

            string filename = "ownuser.xml";
            if ((int)thisFolderRefresh == (int)DictationFolder.LocalBasePath)
            {
                filename = "ownuser-local.xml";
            }

            if (File.Exists(LocalPicturePath + filename))
            {
                XElement FolderList = XElement.Load(LocalPicturePath + filename);

                IEnumerable<XElement> QuerySameElements = (from e in FolderList.Elements()
                                                           select e);

                List<string> sendRequestElements = new List<string>();
                List<XElement> addRequests = new List<XElement>();
                List<string> thisFileList = new List<string>();
                List<string> existFileList = new List<string>();

                foreach (XElement e in QuerySameElements)
                {
                    switch (e.Name.ToString().ToLower())
                    {
                        case "directoryinfo":

                            foreach (XElement dirInfo in e.Elements())
                            {
                                switch (dirInfo.Name.ToString().ToLower())
                                {
                                    case "path":
                                        returnValue.thisDirectoryInfo.Path = dirInfo.Value;
                                        break;
                                    case "lastchoosenfolder":
                                        returnValue.thisDirectoryInfo.LastChoosenFolder = dirInfo.Value;
                                        break;
                                }
                            }

                            break;
                        case "ownuser":
                            foreach (XElement ownUser in e.Elements())
                            {
                                switch (ownUser.Name.ToString().ToLower())
                                {
                                    case "name":
                                        returnValue.thisOwnUser.Name = ownUser.Value;
                                        break;
                                    case "email":
                                        returnValue.thisOwnUser.EMail = ownUser.Value;
                                        break;
                                    case "fenbeteccustomer":
                                        returnValue.thisOwnUser.FENBETECCustomerNumber = ownUser.Value;
                                        break;
                                    case "fenbetecuser":
                                        returnValue.thisOwnUser.FENBETECUserNumber = ownUser.Value;
                                        break;
                                    case "imagepath":
                                        returnValue.thisOwnUser.ImagePath = ownUser.Value;
                                        break;
                                }
                            }

                            break;
                        case "folderlist":

                            // Created only when a FolderList element exists; GetWorkFlowData and
                            // RefreshChoosenFolder both test for null.
                            returnValue.thisFolderInfos = new List<FolderInfos>();

                            foreach (XElement oneFolderList in e.Elements())
                            {
                                FolderInfos thisResult;

                                if (oneFolderList.Name.ToString().ToLower() == "folder")
                                {
                                    thisResult = new FolderInfos();
                                    thisResult.FolderStatistic = new List<FolderStatistic>();
                                    foreach (XElement oneFolder in oneFolderList.Elements())
                                    {
                                        FolderStatistic thisStatistic;
                                        switch (oneFolder.Name.ToString().ToLower())
                                        {
                                            case "name":
                                                thisResult.Name = oneFolder.Value;
                                                break;
                                            case "email":
                                                thisResult.EMail = oneFolder.Value;
                                                break;
                                            case "imagepath":
                                                thisResult.ImagePath = oneFolder.Value;
                                                break;
                                            case "imagelength":
                                                // Convert.ToInt64 throws on non-numeric text, which
                                                // ends the whole read.
                                                thisResult.ImageLength = Convert.ToInt64(oneFolder.Value);
                                                break;
                                            case "isnewpicture":
                                                // IsNewImage is true only for the exact text 1.
                                                thisResult.IsNewImage = (oneFolder.Value == "1" ? true : false);
                                                break;
                                            case "channel":
                                                thisResult.Channel = oneFolder.Value;
                                                break;
                                            case "path":
                                                thisResult.Path = oneFolder.Value;
                                                break;
                                            case "folderfiles":

                                                // One FolderStatistic and one file list are made for
                                                // each FolderFiles element. The struct is copied
                                                // into FolderStatistic at each Add, but the list is
                                                // shared, so every group's thisFolderFiles refers to
                                                // the same list and ends up holding the files of all
                                                // four groups.
                                                thisStatistic = new FolderStatistic();
                                                thisStatistic.thisFolderFiles = new List<FolderFiles>();

                                                foreach (XElement thisFileInfo in oneFolder.Elements())
                                                {
                                                    switch (thisFileInfo.Name.ToString().ToLower())
                                                    {
                                                        case "unfinishedfolderfiles":
                                                            // The group kind is preset from the element name; a
                                                            // Type child can override it.
                                                            thisStatistic.Type = "unfinished";

                                                            foreach (XElement thisFIleDetail in thisFileInfo.Elements())
                                                            {
                                                                switch (thisFIleDetail.Name.ToString().ToLower())
                                                                {
                                                                    case "type":
                                                                        thisStatistic.Type = thisFIleDetail.Value;
                                                                        break;
                                                                    case "path":
                                                                        thisStatistic.Path = thisFIleDetail.Value;
                                                                        break;
                                                                    case "sumoffiles":
                                                                        thisStatistic.SumOfAllFiles = thisFIleDetail.Value;
                                                                        break;
                                                                    case "sumoffilestime":
                                                                        thisStatistic.SumOfAllFileTimes = thisFIleDetail.Value;
                                                                        break;
                                                                    case "folderlistfiles":
                                                                        foreach (XElement oneFileInfo in thisFIleDetail.Elements())
                                                                        {
                                                                            switch (oneFileInfo.Name.ToString().ToLower())
                                                                            {
                                                                                case "fileinfo":
                                                                                    FolderFiles thisFolderFile = new FolderFiles();

                                                                                    // Llk-Fehler - wird produziert, wenn modus FStM + Archive
                                                                                    thisFolderFile.AttachmentFiles = new List<AttachmentFiles>();

                                                                                    foreach (XElement thisFileInfoDetail in oneFileInfo.Elements())
                                                                                    {
                                                                                        switch (thisFileInfoDetail.Name.ToString().ToLower())
                                                                                        {
                                                                                            case "filename":
                                                                                                thisFolderFile.Filename = thisFileInfoDetail.Value;
                                                                                                break;
                                                                                            case "length":
                                                                                                thisFolderFile.Length = Convert.ToInt64(thisFileInfoDetail.Value);
                                                                                                break;
                                                                                            case "creationtime":
                                                                                                // Dates must match the exact pattern: two-digit day
                                                                                                // and month, four-digit year, then a 24-hour time
                                                                                                // with seconds.
                                                                                                thisFolderFile.CreateDate = DateTime.ParseExact(thisFileInfoDetail.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                break;
                                                                                            case "lastaccesstime":
                                                                                                thisFolderFile.LastAccessDate = DateTime.ParseExact(thisFileInfoDetail.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                break;
                                                                                            case "attachmentlist":
                                                                                                foreach (XElement thisFileInfoSubdetail in thisFileInfoDetail.Elements())
                                                                                                {
                                                                                                    switch (thisFileInfoSubdetail.Name.ToString().ToLower())
                                                                                                    {
                                                                                                        case "fileinfo":
                                                                                                            AttachmentFiles thisAttachment = new AttachmentFiles();
                                                                                                            foreach (XElement thisAttachmentList in thisFileInfoSubdetail.Elements())
                                                                                                            {
                                                                                                                switch (thisAttachmentList.Name.ToString().ToLower())
                                                                                                                {
                                                                                                                    case "filename":
                                                                                                                        thisAttachment.Filename = thisAttachmentList.Value;
                                                                                                                        break;
                                                                                                                    case "length":
                                                                                                                        thisAttachment.Length = Convert.ToInt64(thisAttachmentList.Value);
                                                                                                                        break;
                                                                                                                    case "creationtime":
                                                                                                                        thisAttachment.CreateDate = DateTime.ParseExact(thisAttachmentList.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                                        break;
                                                                                                                    case "lastaccesstime":
                                                                                                                        thisAttachment.LastAccessDate = DateTime.ParseExact(thisAttachmentList.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                                        break;
                                                                                                                }
                                                                                                            }
                                                                                                            thisFolderFile.AttachmentFiles.Add(thisAttachment);
                                                                                                            break;
                                                                                                    }
                                                                                                }
                                                                                                break;
                                                                                        }
                                                                                    }
                                                                                    thisStatistic.thisFolderFiles.Add(thisFolderFile);
                                                                                    break;
                                                                            }
                                                                        }
                                                                        break;
                                                                }
                                                            }
                                                            break;
                                                        case "finishedfolderfiles":
                                                            thisStatistic.Type = "finished";
                                                            foreach (XElement thisFIleDetail in thisFileInfo.Elements())
                                                            {
                                                                switch (thisFIleDetail.Name.ToString().ToLower())
                                                                {
                                                                    case "type":
                                                                        thisStatistic.Type = thisFIleDetail.Value;
                                                                        break;
                                                                    case "path":
                                                                        thisStatistic.Path = thisFIleDetail.Value;
                                                                        break;
                                                                    case "sumoffiles":
                                                                        thisStatistic.SumOfAllFiles = thisFIleDetail.Value;
                                                                        break;
                                                                    case "sumoffilestime":
                                                                        thisStatistic.SumOfAllFileTimes = thisFIleDetail.Value;
                                                                        break;
                                                                    case "folderlistfiles":
                                                                        foreach (XElement oneFileInfo in thisFIleDetail.Elements())
                                                                        {
                                                                            switch (oneFileInfo.Name.ToString().ToLower())
                                                                            {
                                                                                case "fileinfo":
                                                                                    FolderFiles thisFolderFile = new FolderFiles();

                                                                                    // Llk-Fehler - wird produziert, wenn modus FStM + Archive
                                                                                    thisFolderFile.AttachmentFiles = new List<AttachmentFiles>();

                                                                                    foreach (XElement thisFileInfoDetail in oneFileInfo.Elements())
                                                                                    {
                                                                                        switch (thisFileInfoDetail.Name.ToString().ToLower())
                                                                                        {
                                                                                            case "filename":
                                                                                                thisFolderFile.Filename = thisFileInfoDetail.Value;
                                                                                                break;
                                                                                            case "length":
                                                                                                thisFolderFile.Length = Convert.ToInt64(thisFileInfoDetail.Value);
                                                                                                break;
                                                                                            case "creationtime":
                                                                                                thisFolderFile.CreateDate = DateTime.ParseExact(thisFileInfoDetail.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                break;
                                                                                            case "lastaccesstime":
                                                                                                thisFolderFile.LastAccessDate = DateTime.ParseExact(thisFileInfoDetail.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                break;
                                                                                            case "attachmentlist":
                                                                                                foreach (XElement thisFileInfoSubdetail in thisFileInfoDetail.Elements())
                                                                                                {
                                                                                                    switch (thisFileInfoSubdetail.Name.ToString().ToLower())
                                                                                                    {
                                                                                                        case "fileinfo":
                                                                                                            AttachmentFiles thisAttachment = new AttachmentFiles();
                                                                                                            foreach (XElement thisAttachmentList in thisFileInfoSubdetail.Elements())
                                                                                                            {
                                                                                                                switch (thisAttachmentList.Name.ToString().ToLower())
                                                                                                                {
                                                                                                                    case "filename":
                                                                                                                        thisAttachment.Filename = thisAttachmentList.Value;
                                                                                                                        break;
                                                                                                                    case "length":
                                                                                                                        thisAttachment.Length = Convert.ToInt64(thisAttachmentList.Value);
                                                                                                                        break;
                                                                                                                    case "creationtime":
                                                                                                                        thisAttachment.CreateDate = DateTime.ParseExact(thisAttachmentList.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                                        break;
                                                                                                                    case "lastaccesstime":
                                                                                                                        thisAttachment.LastAccessDate = DateTime.ParseExact(thisAttachmentList.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                                        break;
                                                                                                                }
                                                                                                            }
                                                                                                            thisFolderFile.AttachmentFiles.Add(thisAttachment);
                                                                                                            break;
                                                                                                    }
                                                                                                }
                                                                                                break;
                                                                                        }
                                                                                    }
                                                                                    thisStatistic.thisFolderFiles.Add(thisFolderFile);
                                                                                    break;
                                                                            }
                                                                        }
                                                                        break;
                                                                }
                                                            }
                                                            break;
                                                        case "documentfolderfiles":
                                                            thisStatistic.Type = "document";
                                                            foreach (XElement thisFIleDetail in thisFileInfo.Elements())
                                                            {
                                                                switch (thisFIleDetail.Name.ToString().ToLower())
                                                                {
                                                                    case "type":
                                                                        thisStatistic.Type = thisFIleDetail.Value;
                                                                        break;
                                                                    case "path":
                                                                        thisStatistic.Path = thisFIleDetail.Value;
                                                                        break;
                                                                    case "sumoffiles":
                                                                        thisStatistic.SumOfAllFiles = thisFIleDetail.Value;
                                                                        break;
                                                                    case "sumoffilestime":
                                                                        thisStatistic.SumOfAllFileTimes = thisFIleDetail.Value;
                                                                        break;
                                                                    case "folderlistfiles":
                                                                        foreach (XElement oneFileInfo in thisFIleDetail.Elements())
                                                                        {
                                                                            switch (oneFileInfo.Name.ToString().ToLower())
                                                                            {
                                                                                case "fileinfo":
                                                                                    FolderFiles thisFolderFile = new FolderFiles();

                                                                                    // Llk-Fehler - wird produziert, wenn modus FStM + Archive
                                                                                    thisFolderFile.AttachmentFiles = new List<AttachmentFiles>();

                                                                                    foreach (XElement thisFileInfoDetail in oneFileInfo.Elements())
                                                                                    {
                                                                                        switch (thisFileInfoDetail.Name.ToString().ToLower())
                                                                                        {
                                                                                            case "filename":
                                                                                                thisFolderFile.Filename = thisFileInfoDetail.Value;
                                                                                                break;
                                                                                            case "length":
                                                                                                thisFolderFile.Length = Convert.ToInt64(thisFileInfoDetail.Value);
                                                                                                break;
                                                                                            case "creationtime":
                                                                                                thisFolderFile.CreateDate = DateTime.ParseExact(thisFileInfoDetail.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                break;
                                                                                            case "lastaccesstime":
                                                                                                thisFolderFile.LastAccessDate = DateTime.ParseExact(thisFileInfoDetail.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                break;
                                                                                            case "attachmentlist":
                                                                                                foreach (XElement thisFileInfoSubdetail in thisFileInfoDetail.Elements())
                                                                                                {
                                                                                                    switch (thisFileInfoSubdetail.Name.ToString().ToLower())
                                                                                                    {
                                                                                                        case "fileinfo":
                                                                                                            AttachmentFiles thisAttachment = new AttachmentFiles();
                                                                                                            foreach (XElement thisAttachmentList in thisFileInfoSubdetail.Elements())
                                                                                                            {
                                                                                                                switch (thisAttachmentList.Name.ToString().ToLower())
                                                                                                                {
                                                                                                                    case "filename":
                                                                                                                        thisAttachment.Filename = thisAttachmentList.Value;
                                                                                                                        break;
                                                                                                                    case "length":
                                                                                                                        thisAttachment.Length = Convert.ToInt64(thisAttachmentList.Value);
                                                                                                                        break;
                                                                                                                    case "creationtime":
                                                                                                                        thisAttachment.CreateDate = DateTime.ParseExact(thisAttachmentList.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                                        break;
                                                                                                                    case "lastaccesstime":
                                                                                                                        thisAttachment.LastAccessDate = DateTime.ParseExact(thisAttachmentList.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                                        break;
                                                                                                                }
                                                                                                            }
                                                                                                            thisFolderFile.AttachmentFiles.Add(thisAttachment);
                                                                                                            break;
                                                                                                    }
                                                                                                }
                                                                                                break;
                                                                                        }
                                                                                    }
                                                                                    thisStatistic.thisFolderFiles.Add(thisFolderFile);
                                                                                    break;
                                                                            }
                                                                        }
                                                                        break;
                                                                }
                                                            }
                                                            break;
                                                        case "sendfolderfiles":
                                                            thisStatistic.Type = "send";
                                                            foreach (XElement thisFIleDetail in thisFileInfo.Elements())
                                                            {
                                                                switch (thisFIleDetail.Name.ToString().ToLower())
                                                                {
                                                                    case "type":
                                                                        thisStatistic.Type = thisFIleDetail.Value;
                                                                        break;
                                                                    case "path":
                                                                        thisStatistic.Path = thisFIleDetail.Value;
                                                                        break;
                                                                    case "sumoffiles":
                                                                        thisStatistic.SumOfAllFiles = thisFIleDetail.Value;
                                                                        break;
                                                                    case "sumoffilestime":
                                                                        thisStatistic.SumOfAllFileTimes = thisFIleDetail.Value;
                                                                        break;
                                                                    case "folderlistfiles":
                                                                        foreach (XElement oneFileInfo in thisFIleDetail.Elements())
                                                                        {
                                                                            switch (oneFileInfo.Name.ToString().ToLower())
                                                                            {
                                                                                case "fileinfo":
                                                                                    FolderFiles thisFolderFile = new FolderFiles();

                                                                                    // Llk-Fehler - wird produziert, wenn modus FStM + Archive
                                                                                    thisFolderFile.AttachmentFiles = new List<AttachmentFiles>();

                                                                                    foreach (XElement thisFileInfoDetail in oneFileInfo.Elements())
                                                                                    {
                                                                                        switch (thisFileInfoDetail.Name.ToString().ToLower())
                                                                                        {
                                                                                            case "filename":
                                                                                                thisFolderFile.Filename = thisFileInfoDetail.Value;
                                                                                                break;
                                                                                            case "length":
                                                                                                thisFolderFile.Length = Convert.ToInt64(thisFileInfoDetail.Value);
                                                                                                break;
                                                                                            case "creationtime":
                                                                                                thisFolderFile.CreateDate = DateTime.ParseExact(thisFileInfoDetail.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                break;
                                                                                            case "lastaccesstime":
                                                                                                thisFolderFile.LastAccessDate = DateTime.ParseExact(thisFileInfoDetail.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                break;
                                                                                            case "attachmentlist":
                                                                                                foreach (XElement thisFileInfoSubdetail in thisFileInfoDetail.Elements())
                                                                                                {
                                                                                                    switch (thisFileInfoSubdetail.Name.ToString().ToLower())
                                                                                                    {
                                                                                                        case "fileinfo":
                                                                                                            AttachmentFiles thisAttachment = new AttachmentFiles();
                                                                                                            foreach (XElement thisAttachmentList in thisFileInfoSubdetail.Elements())
                                                                                                            {
                                                                                                                switch (thisAttachmentList.Name.ToString().ToLower())
                                                                                                                {
                                                                                                                    case "filename":
                                                                                                                        thisAttachment.Filename = thisAttachmentList.Value;
                                                                                                                        break;
                                                                                                                    case "length":
                                                                                                                        thisAttachment.Length = Convert.ToInt64(thisAttachmentList.Value);
                                                                                                                        break;
                                                                                                                    case "creationtime":
                                                                                                                        thisAttachment.CreateDate = DateTime.ParseExact(thisAttachmentList.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                                        break;
                                                                                                                    case "lastaccesstime":
                                                                                                                        thisAttachment.LastAccessDate = DateTime.ParseExact(thisAttachmentList.Value, "dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                                                                                                                        break;
                                                                                                                }
                                                                                                            }
                                                                                                            thisFolderFile.AttachmentFiles.Add(thisAttachment);
                                                                                                            break;
                                                                                                    }
                                                                                                }
                                                                                                break;
                                                                                        }
                                                                                    }
                                                                                    thisStatistic.thisFolderFiles.Add(thisFolderFile);
                                                                                    break;
                                                                            }
                                                                        }
                                                                        break;
                                                                }
                                                            }
                                                            break;
                                                    }
                                                    // Added once for every child of FolderFiles, known
                                                    // or not. An unknown child adds a copy holding the
                                                    // values collected so far.
                                                    thisResult.FolderStatistic.Add(thisStatistic);
                                                }
                                                break;
                                        }
                                    }
                                    returnValue.thisFolderInfos.Add(thisResult);
                                }
                            }
                            break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Check if file property readonly set and file is locked than show first IsReadOnly and then IsLocked || if both false return false
        /// </summary>
        /// <param name="file">input is a file info</param>
        /// <returns>one when i/o error occur</returns>
        public static bool IsFileLocked(FileInfo file)
        {
            // the check is kept in GridViewHelper, whose callers (DebugFile among them) need no WPF type
            return GridViewHelper.IsFileLocked(file);
        }

        /// <summary>
        /// Filter the file string if there is only one question mark
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static string FilterFileName(string text)
        {
            // Trims the file text. A lone ? means no value and becomes empty, so " ? " gives an
            // empty string.
            string result = text.Trim();
            if (result == "?")
            {
                result = string.Empty;
            }

            return result;
        }

    }
}
