using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Controls.Menus;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using Utilities = Infragistics.Windows.Utilities;

namespace RalviDor
{
    /// <summary>
    /// Interaction for ucWFTree.xaml
    /// </summary>
    public partial class ucWFTree : UserControl, INotifyPropertyChanged
    {

        #region VARIABLES
        /// <summary>
        /// Tag passed first to every DebugFile.SetDebugText call in this control; the getter always
        /// yields the constant "ucWFTree", whatever the setter stored.
        /// </summary>
        string debugName
        {
            get { return "ucWFTree"; }
            set { _debugName = value; }
        }
        string _debugName = "";
        /// <summary>
        /// True until the first RefreshDataContext call, which clears it and raises
        /// OeffneDiktatverwaltung, so that request reaches the host once per control instance.
        /// </summary>
        bool isInitialize = true;
        /// <summary>
        /// Set only by the IsParameterPlayer command; it picks the player or recorder variants of
        /// menu entries, the BGSR data file RefreshDataContext reads, and the drop rules for sclip
        /// and .enc files.
        /// </summary>
        bool isPlayer = false;
        /// <summary>
        /// Copied onto every row's ViewVModeSyncFolder during RefreshDataContext and
        /// RefreshOnlyFavoriteFolder; InitializeTree sets it true only for remote trees.
        /// </summary>
        bool isVModeVisible = false;
        /// <summary>
        /// Base height of the hamburger menu button before scaling; with DotNetStatic.ScreenMod at
        /// 1.5, ActualizeButtonSizes sets a height of 12 × 1.5 = 18.
        /// </summary>
        const float buttonBaseSize = 12f;
        /// <summary>
        /// Base folder whose sub-folders become the tree rows; InitializeTreeView sets it, and
        /// RefreshTreeView or RefreshOnlyFavoriteFolder replace it when given a non-empty option
        /// value.
        /// </summary>
        string treeFolderPath = "";
        /// <summary>
        /// Path handed out by the GetSelectedFolder command; set by left clicks and SetFolder,
        /// always without a trailing backslash, or to emailPath when an e-mail node is kept
        /// selected.
        /// </summary>
        string thisNodeSelected = "";
        /// <summary>
        /// Localized tree label (TreeTypeLocal, TreeTypeRemote or empty); many branches compare it
        /// against these resource strings, so the local/remote behaviour follows those strings and
        /// not the TreeType enum.
        /// </summary>
        string thisTreeType = "";
        /// <summary>
        /// Path of the last clicked node whose path starts with "email" (any case); SetFolder
        /// compares the part after its first '-' with the requested path to decide whether the
        /// e-mail node stays selected.
        /// </summary>
        string emailPath = "";
        /// <summary>
        /// Last SclipFilePath sent with OwnUserFile, so RefreshDataContext notifies the host only
        /// when the own user's file path changes, not on every refresh.
        /// </summary>
        string ownUserFile = "";
        /// <summary>
        /// Either "localbasepath" or "netbasepath"; it tags the rows this tree adds to the shared
        /// UserImageListing so ClearSpecificTreeKeys removes only its own rows, and the timer
        /// passes NetBasePath only for "netbasepath".
        /// </summary>
        string thisTreeKey = "netbasepath";
        /// <summary>
        /// Cached at InitializeTreeView from the host's IsDragonInstalled answer ("1" means true)
        /// and mirrored into the ContextMenuVisibilityIsDragonInstalled check box.
        /// </summary>
        bool isDragonInstalledCentral = false;
        /// <summary>
        /// Static, so one timer reference is shared by every instance of this control; each
        /// InitializeTreeView call assigns a new one-minute auto-reset timer to it.
        /// </summary>
        private static System.Timers.Timer aTimer;
        /// <summary>
        /// Unread and read inbox counts last written into the e-mail statistic row;
        /// RefreshEMailStatistic rewrites the row only when the shared list reports different
        /// numbers, and RefreshDataContext resets both to zero to force a rewrite.
        /// </summary>
        int rememberIsUnread = 0;
        int rememberIsRead = 0;
        /// <summary>
        /// Snapshot of ValreRiaIni.VModus taken at the start of each SetSpecificFunctions call; the
        /// selection-restore conditions read this copy.
        /// </summary>
        bool isVMode = false;
        /// <summary>
        /// True while SetSpecificFunctions runs; the timer handler skips its automatic refresh
        /// while it is set, so a host command and a timed refresh do not rebuild the tree together.
        /// </summary>
        bool specificFunctionActive = false;
        bool isRecordOrPlayActive = false;

        /// <summary>
        /// Folder rows bound to FolderTree through RefreshDataContext; refreshes replace the whole
        /// collection, except RefreshOnlyFavoriteFolder, which swaps one item in place.
        /// </summary>
        ObservableCollection<TreeViewList> treeViewList { get; set; }
        /// <summary>
        /// Statistic children of the folder row visited last, bound to the FolderStatistic tree;
        /// the refresh loops rebind it for every node they pass.
        /// </summary>
        ObservableCollection<StatisticFolderDetail> folderStatistic { get; set; }
        /// <summary>
        /// Node under the last right click, or null when the click was not on a node with data;
        /// ChildNode_Click, ErledigteNode_Click and DokumenteNode_Click act on it.
        /// </summary>
        XamDataTreeNode rightClickNode = null;

        #region FROM_ORIGINAL
        /// <summary>
        /// Tree kinds chosen by the "local"/"remote" prefix of the InitializeTree option; anything
        /// else maps to KeinTyp.
        /// </summary>
        public enum TreeType
        {
            LokalerBaum,
            RemoteBaum,
            KeinTyp
        }
        /// <summary>
        /// Paths of the expanded top-level folders recorded by GetSetFolderSelections before a
        /// reload, stored without trailing backslash and reapplied afterwards.
        /// </summary>
        List<string> expandedFolders = new List<string>();
        /// <summary>
        /// Selected folder path and selected statistic child path recorded by
        /// GetSetFolderSelections, both without trailing backslash; empty means nothing to restore.
        /// </summary>
        string parentNodeSelected = "";
        string childNodeSelected = "";
        #endregion

        /// <summary>
        /// Shared between DokumenteNode_Click and DontShowSendMsgAgain: confirming the usage-note
        /// dialog sets it true, which lets the send-mode switch go ahead.
        /// </summary>
        bool lastChecked = false;


        #endregion

        #region EVENTS
        #region CONSTRUCTOR
        /// <summary>
        /// Creates the shared e-mail client list when missing before subscribing, so the
        /// ListChanged handler can be attached even before any e-mail client has filled the list.
        /// </summary>
        public ucWFTree()
        {
            DebugFile.SetDebugText(debugName, 16, "ucWFTree()", "Begin 1", false);
            InitializeComponent();

            if (EMailClientList.emailclientListing == null)
            {
                EMailClientList.emailclientListing = new BindingList<EMailClientListing>();
            }
            // Every change to the shared list reruns RefreshEMailStatistic, which keeps the own
            // user's e-mail statistic row in step with the inbox counts.
            EMailClientList.emailclientListing.ListChanged += EmailclientListing_ListChanged;
            DebugFile.SetDebugText(debugName, 16, "ucWFTree()", "Begin 2", false);
        }
        #endregion

        #region DESTRUCTOR
        /// <summary>
        /// Stops and disposes whatever timer the static field holds when this instance is
        /// finalized.
        /// </summary>
        ~ucWFTree()
        {
            if (aTimer != null)
            {
                aTimer.Stop();
                aTimer.Dispose();
            }
        }
        #endregion

        #region USERCONTROL_LOAD
        /// <summary>
        /// Starts the contact manager each time the control enters the visual tree; the Unloaded
        /// handler disconnects its IRC link again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ContactManager.Initiate();
        }
        #endregion

        #region USERCONTROL_UNLOAD
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ContactManager.IrcDisconnect();
        }
        #endregion
        #endregion

        #region FUNCTIONS
        #region INITIALIZE_TREEVIEW
        /// <summary>
        /// Sets up a tree for the given base folder and kind: starts the refresh timer, caches host
        /// answers, picks the tree key, label and background, and empties treeViewList; the rows
        /// themselves are loaded later by a refresh command.
        /// </summary>
        private void InitializeTreeView(string TreeFolderPath, TreeType treeType)
        {
            // Interval of 60000 ms is one minute; AutoReset makes it repeat. Elapsed fires on a
            // thread-pool thread, which is why ATimer_Elapsed marshals to the Dispatcher.
            aTimer = new System.Timers.Timer(60000);
            aTimer.Elapsed += new ElapsedEventHandler(this.ATimer_Elapsed);
            aTimer.AutoReset = true;
            aTimer.Enabled = true;

            isDragonInstalledCentral = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.IsDragonInstalled, "").ToString() == "1" ? true : false;
            ContextMenuVisibilityIsDragonInstalled.IsChecked = isDragonInstalledCentral;

            // Listens for AutoWriteStatus changes raised elsewhere so the auto-write marker in the
            // tree can be cleared.
            StatusChangeEvents.PropertyChanged += StatusChangeEvents_PropertyChanged;

            // Starts with no folder in auto-write mode; BGSRAuto_Click sets this value again when
            // a folder is switched on.
            ValreRiaIni.AutoWriteOneUser = "";
            DebugFile.SetDebugText(debugName, 16, "Initialize", "Begin", false);

            // Local trees use the key "localbasepath", remote and untyped trees "netbasepath";
            // only a remote tree in VModus gets the tinted brush, all others a white background.
            switch (treeType)
            {
                case TreeType.LokalerBaum:
                    thisTreeKey = "localbasepath";
                    thisTreeType = RalviDor.Localization.ucWFTree.TreeTypeLocal;
                    RemoteActive.Visibility = Visibility.Collapsed;
                    isVModeVisible = false;
                    treeBorder.Background = System.Windows.Media.Brushes.White;
                    break;
                case TreeType.RemoteBaum:
                    thisTreeKey = "netbasepath";
                    thisTreeType = RalviDor.Localization.ucWFTree.TreeTypeRemote;
                    RemoteActive.Visibility = Visibility.Collapsed;
                    isVModeVisible = true;
                    if (ValreRiaIni.VModus)
                    {
                        BrushConverter converter = new BrushConverter();
                        // The brush is frozen after conversion, which makes it read-only and
                        // usable from any thread.
                        Brush brush = (Brush)converter.ConvertFrom("#FEFDF1");
                        brush.Freeze();
                        treeBorder.Background = brush;
                    }
                    else
                    {
                        treeBorder.Background = System.Windows.Media.Brushes.White;
                    }
                    break;
                default:
                    thisTreeKey = "netbasepath";
                    thisTreeType = "";
                    RemoteActive.Visibility = Visibility.Collapsed;
                    isVModeVisible = false;
                    treeBorder.Background = System.Windows.Media.Brushes.White;
                    break;
            }
            treeFolderPath = TreeFolderPath;
            // Shows the localized tree label, or nothing for an untyped tree.
            SourcePath.Text = (thisTreeType != "") ? thisTreeType : "";

            // Drops the previous rows; the fresh collection stays empty until RefreshTreeView or
            // another reload fills it.
            if (this.treeViewList != null)
            {
                this.treeViewList.Clear();
                this.treeViewList = null;
            }

            this.treeViewList = new ObservableCollection<TreeViewList>();

            MainContextMenu.ToolTip = RalviDor.Localization.ucWFTree.ToolTip_HamburgerMenu;

            if (RemoteActive.Visibility == Visibility.Visible && ValreRiaIni.SetOffMode != "")
            {
                FolderTree.IsEnabled = false;
                ValreRiaIni.NoNetWork = true;
            }

            // Syncs the left-layout check box from settings; SetFolder and the refresh commands
            // read this check box to decide between the nested and the split layout.
            this.ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked = ValreRiaIni.DNTreeLeft;

            if (!isPlayer)
            {
                // For a recorder with FinishedDictationDocAttachments on, looks for an own-user
                // row with an image and creates attach.flg in its folder if FastFileExists (called
                // with 2000) does not report it; DokumenteNode_Click toggles the same file.
                if (ValreRiaIni.FinishedDictationDocAttachments)
                {
                    IEnumerable<TreeViewList> user = from s in treeViewList where s.IsOwnUser == true select s;
                    if (user.ToList().Count > 0)
                    {
                        if (user.First().UserImageLength > 0)
                        {
                            string path = user.First().Path;
                            string thisFlagFile = Path.Combine(path, "attach.flg");
                            if (!FileSystemHelper.FastFileExists(thisFlagFile, 2000))
                            {
                                File.Create(thisFlagFile).Close();
                            }
                        }
                    }
                }
            }

            // Scales the menu button, then starts the dpb helper process when route files exist
            // under NetBasePath.
            ActualizeButtonSizes();
            StartTorsaLioManager();

            DebugFile.SetDebugText(debugName, 16, "Initialize", "End", false);

            aTimer.Start();
            this.Visibility = Visibility.Visible;
        }
        #endregion

        #region ATIMER_ELAPSED
        /// <summary>
        /// Runs on a thread-pool thread; Dispatcher.Invoke blocks it until the UI thread has run
        /// the refresh at Input priority, so timer ticks cannot overlap a running refresh on the UI
        /// thread.
        /// </summary>
        private void ATimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            object thisObject = null;
            this.Dispatcher.Invoke(DispatcherPriority.Input, new Action(() =>
            {
                // Nothing happens unless AutoRefreshTree is on, no SetSpecificFunctions call is
                // running and the host does not answer "1" to isPlayerRecorderBusy.
                if (ValreRiaIni.AutoRefreshTree)
                {
                    bool isPlayerRecNotBusy = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.isPlayerRecorderBusy, "").ToString() == "1" ? false : true;

                    if (!specificFunctionActive & isPlayerRecNotBusy)
                    {
                        // A remote tree reloads from the current NetBasePath setting; a local tree
                        // passes "", which RefreshTreeView treats as keeping treeFolderPath.
                        if (thisTreeKey == "netbasepath")
                        {
                            thisObject = ValreRiaIni.NetBasePath;
                        }
                        else
                        {
                            thisObject = "";
                        }
                        SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref thisObject);
                    }
                }
            }));
        }
        #endregion

        /// <summary>
        /// The element name is the text after the first colon, so "Status:AutoWriteStatus" gives
        /// "AutoWriteStatus"; with no colon IndexOf returns -1 and the whole name is used. Names
        /// beginning with "TreeView" are skipped.
        /// </summary>
        private void StatusChangeEvents_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.StartsWith("TreeView"))
            {
                string strElement = e.PropertyName.Substring(e.PropertyName.IndexOf(":") + 1);
                if (strElement == "AutoWriteStatus")
                {
                    // When auto-write was switched off elsewhere, clears the first row still
                    // flagged "1" (BGSRAuto_Click keeps at most one) and forgets the auto-write
                    // folder.
                    if (StatusChangeEvents.AutoWriteStatus == false)
                    {
                        foreach (var row in treeViewList)
                        {
                            if (row.IsAutoWrite == "1")
                            {
                                row.IsAutoWrite = "0";
                                break;
                            }
                        }
                        ValreRiaIni.AutoWriteOneUser = "";
                    }
                }
            }
        }


        #region REFRESH DATA CONTEXT

        /// <summary>
        /// Binds treeViewList to FolderTree and rebuilds this tree's entries in the shared static
        /// listings: one UserImageList per row with a user image name, one StatisticViewList per
        /// row for non-local trees, plus the VMode favorite marks and per-folder totals. The
        /// refresh commands call it after the rows are loaded and before they restore the
        /// selection.
        /// </summary>
        private void RefreshDataContext()
        {
            // The host's IsDragonAbo answer is cast straight to bool; when true, the player or
            // recorder BGSR folder list is read so matching rows can be flagged IsDragonBGSR.
            bool isDragonBGSRAktive = (bool)OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.IsDragonAbo, "");
            List<string> listFolders = new List<string>();
            if (isDragonBGSRAktive)
            {
                if (isPlayer)
                {
                    listFolders = OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.DragonPlayerIsBGSRFolder).ToList();
                }
                else
                {
                    listFolders = OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.DragonRecIsBGSRFolder).ToList();
                }
            }
            // Collects one "#+#name#@#email" piece per row with an image user name; two rows give
            // "#+#N1#@#E1#+#N2#@#E2", sent to the host with DocumentBackToCloudList at the end.
            string imagelist = "";
            if (this.treeViewList != null)
            {
                // Zeroing the remembered inbox counts makes the next RefreshEMailStatistic rewrite
                // the e-mail row even if the counts did not change.
                rememberIsUnread = 0;
                rememberIsRead = 0;
                RefreshEMailStatistic();

                FolderTree.DataContext = treeViewList;
                FolderTree.Refresh();

                if (UserImageListing.userImageListing == null)
                    UserImageListing.userImageListing = new BindingList<UserImageList>();

                RalviDor.DebugFile.SetDebugText(debugName, 16, "RefreshDataContext", "Start wait", false);
                // Marks the shared image list as being rebuilt until all rows are added; it is set
                // back to false after the loop.
                UserImageListing.waitRefresh = true;

                // Local trees leave the statistic listing alone; other trees clear it completely,
                // not only their own entries, before adding one entry per row.
                if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeLocal)
                {
                    if (StatisticViewListing.statisticViewListing == null)
                        StatisticViewListing.statisticViewListing = new BindingList<StatisticViewList>();
                    else
                        StatisticViewListing.statisticViewListing.Clear();
                }
                // ShowAsStandard stores folder paths with forward slashes, separated by single
                // backslashes; the regex @"\\" matches one backslash, so "X:/a\X:/b" splits into
                // "X:/a" and "X:/b".
                List<string> ShowAsNewImage = new List<string>();
                string ak = ValreRiaIni.ShowAsStandard;
                string vModeFavorite = ValreRiaIni.FavoriteVModeFolder;


                if (ak != "")
                {
                    ShowAsNewImage = Regex.Split(ak, @"\\").ToList();
                }
                RalviDor.DebugFile.SetDebugText(debugName, 16, "RefreshDataContext", "Clear Binding: " + thisTreeKey, false);
                // Removes the rows this tree added last time, so repeated refreshes do not pile up
                // duplicates in the shared list.
                ClearSpecificTreeKeys();
                RalviDor.DebugFile.SetDebugText(debugName, 16, "RefreshDataContext", "Binding Count Before: " + UserImageListing.userImageListing.Count.ToString(), false);
                RalviDor.DebugFile.SetDebugText(debugName, 16, "RefreshDataContext", "CountTreeView: " + treeViewList.Count.ToString() + " ---- " + thisTreeKey, false);
                // Favorite VMode folder: a row whose path matches the setting (ignoring case) is
                // marked; if the setting is empty, the first own-user row becomes the favorite and
                // is saved, and later rows then compare against that path.
                foreach (var oneItem in treeViewList)
                {
                    oneItem.ViewVModeSyncFolder = isVModeVisible;
                    if (oneItem.Path.ToLower() == vModeFavorite.ToLower() && !string.IsNullOrEmpty(vModeFavorite))
                    {
                        oneItem.SelectedVModeSyncFolder = true;
                    }
                    else if (string.IsNullOrEmpty(vModeFavorite))
                    {
                        if (oneItem.IsOwnUser)
                        {
                            ValreRiaIni.FavoriteVModeFolder = oneItem.Path;
                            vModeFavorite = oneItem.Path;
                            oneItem.SelectedVModeSyncFolder = true;
                        }
                    }
                    else
                    {
                        oneItem.SelectedVModeSyncFolder = false;
                    }

                    if (oneItem.ImageUserName != "")
                    {
                        bool isShowImage = false;
                        if (ShowAsNewImage.Count > 0)
                        {
                            // Stored entries use forward slashes, so they are turned back into
                            // backslashes before the case-insensitive comparison; a found
                            // non-empty entry sets isShowImage.
                            string thisFolderFind = ShowAsNewImage.Find(s => s.Replace("/", "\\").ToLower() == oneItem.Path.ToLower());
                            if (thisFolderFind != null)
                            {
                                isShowImage = thisFolderFind.ToList().Count == 0 ? false : true;
                            }
                        }
                        string folderPath = oneItem.Path;
                        bool isFolderDragonBGSR = false;
                        // A folder counts as BGSR when the data-file list holds its path, ignoring
                        // case.
                        IEnumerable<string> folderResult = from s in listFolders where s.ToLower() == folderPath.ToLower() select s;
                        isFolderDragonBGSR = folderResult.ToList().Count > 0 ? true : false;

                        // Only the own user's row sends OwnUserFile, and only when its sclip path
                        // differs from the one sent before.
                        if (oneItem.IsOwnUser && ownUserFile != oneItem.SclipFilePath)
                        {
                            ownUserFile = oneItem.SclipFilePath;
                            OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.OwnUserFile, oneItem.SclipFilePath);
                        }

                        if (oneItem.ImageUserName != "")
                        {
                            imagelist = imagelist + "#+#" + oneItem.ImageUserName + "#@#" + oneItem.EMailOfUser;
                        }

                        RalviDor.DebugFile.SetDebugText(debugName, 16, "RefreshDataContext", "Path: " + oneItem.UserImagePath + " ---- " + thisTreeKey, false);
                        // ShowName is true when the row has no image path, so the user's name is
                        // shown instead of a picture; TreeKey lets ClearSpecificTreeKeys find
                        // these rows again.
                        UserImageListing.userImageListing.Add(new UserImageList
                        {
                            UserImage = oneItem.UserImagePath,
                            ShowName = oneItem.UserImagePath == null,
                            TreeKey = thisTreeKey,
                            IsOwnUser = oneItem.IsOwnUser,
                            FolderPath = oneItem.Path,
                            UserImagePath = oneItem.Path,
                            CountUnfinishedDictations = Convert.ToInt32(oneItem.UnFinishedFilesCount),
                            IsSelected = false,
                            UserName = oneItem.ImageUserName,
                            EMailOfUser = oneItem.EMailOfUser,
                            IsEncrypted = oneItem.IsFolderEncrypted,
                            IsShowImage = isShowImage,
                            IsDragonBGSR = isFolderDragonBGSR,
                            SclipFilePath = oneItem.SclipFilePath,
                            UserPathImageFile = oneItem.UserImagePathFile
                        });
                    }

                    // Looks up the four statistic children by their localized keys; FirstOrDefault
                    // yields null for a missing one, and the statistic entry below counts a
                    // missing child as zero.
                    StatisticFolderDetail folderUnerledigt = oneItem.FolderStatistics.Where(s => s.KeyOfFilesType == RalviDor.Localization.ucWFTree.TreeUnerledigt).FirstOrDefault();
                    StatisticFolderDetail folderErledigt = oneItem.FolderStatistics.Where(s => s.KeyOfFilesType == RalviDor.Localization.ucWFTree.TreeErledigt).FirstOrDefault();
                    StatisticFolderDetail folderGesendete = oneItem.FolderStatistics.Where(s => s.KeyOfFilesType == RalviDor.Localization.ucWFTree.TreeGesendete).FirstOrDefault();
                    StatisticFolderDetail folderDokumente = oneItem.FolderStatistics.Where(s => s.KeyOfFilesType == RalviDor.Localization.ucWFTree.TreeDokumente).FirstOrDefault();
                    StatisticFolderDetail folderTodayFiles = new StatisticFolderDetail();
                    // Without SumTimeOfFinDictations, today's finished dictations are the finished
                    // files whose names contain "@@7$" followed by today's date as dd-MM-yyyy; the
                    // two text fields still show the overall finished totals. With the option on,
                    // the whole finished child is used as today's figure.
                    if (!ValreRiaIni.SumTimeOfFinDictations)
                    {
                        if (folderErledigt.ListOfFiles.Count > 0)
                        {
                            IEnumerable<FileInfo> todayFiles = from s in folderErledigt.ListOfFiles where (s.Name.IndexOf(("@@7$" + DateTime.Now.ToString("dd-MM-yyyy"))) > -1) select s;
                            if (todayFiles.Any())
                            {
                                folderTodayFiles.SumOfFiles = todayFiles.Count();
                                folderTodayFiles.SumOfFilesTime = BackgroundProcess.GetSumTimeinMinutes(todayFiles);
                                // Plural label for more than one and for zero, singular for
                                // exactly one: 0 gives "0" plus the plural word, 1 the singular, 2
                                // the plural.
                                folderTodayFiles.SumOfFilesText = folderErledigt.SumOfFiles.ToString() + " " + ((folderErledigt.SumOfFiles > 1) || (folderErledigt.SumOfFiles == 0) ? RalviDor.Localization.ucWFTree.TreeDictations : RalviDor.Localization.ucWFTree.TreeDictation);
                                folderTodayFiles.SumOfFilesTimeText = folderErledigt.SumOfFilesTime.ToString() + " " + ((folderErledigt.SumOfFilesTime > 1) || (folderErledigt.SumOfFilesTime == 0) ? RalviDor.Localization.ucWFTree.TreeMinuten : RalviDor.Localization.ucWFTree.TreeMinute);
                            }
                            else
                            {
                                // With no file from today, today's count and minutes are zero
                                // while the texts keep the overall finished totals.
                                folderTodayFiles.SumOfFiles = 0;
                                folderTodayFiles.SumOfFilesTime = 0;
                                folderTodayFiles.SumOfFilesText = folderErledigt.SumOfFiles.ToString() + " " + ((folderErledigt.SumOfFiles > 1) || (folderErledigt.SumOfFiles == 0) ? RalviDor.Localization.ucWFTree.TreeDictations : RalviDor.Localization.ucWFTree.TreeDictation);
                                folderTodayFiles.SumOfFilesTimeText = folderErledigt.SumOfFilesTime.ToString() + " " + ((folderErledigt.SumOfFilesTime > 1) || (folderErledigt.SumOfFilesTime == 0) ? RalviDor.Localization.ucWFTree.TreeMinuten : RalviDor.Localization.ucWFTree.TreeMinute);
                            }
                        }
                    }
                    else
                    {
                        folderTodayFiles = oneItem.FolderStatistics.Where(s => s.KeyOfFilesType == RalviDor.Localization.ucWFTree.TreeErledigt).FirstOrDefault();
                    }
                    // Remote and untyped trees add one statistic entry per folder row, with zero
                    // for any child that was not found.
                    if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeLocal)
                    {
                        StatisticViewListing.statisticViewListing.Add(new StatisticViewList
                        {
                            UserName = oneItem.Name,
                            UserPath = oneItem.Path,
                            CountUnfinishedDictations = folderUnerledigt != null ? folderUnerledigt.SumOfFiles : 0,
                            SumTimeUnfinishedDictations = folderUnerledigt != null ? folderUnerledigt.SumOfFilesTime : 0,
                            CountFinishedDictations = folderErledigt != null ? folderErledigt.SumOfFiles : 0,
                            CountFinishedToDayDictations = folderTodayFiles != null ? folderTodayFiles.SumOfFiles : 0,
                            SumTimeFinishedDictations = folderErledigt != null ? folderErledigt.SumOfFilesTime : 0,
                            SumTimeFinishedToDayDictations = folderTodayFiles != null ? folderTodayFiles.SumOfFilesTime : 0,
                            CountSendedDictations = folderGesendete != null ? folderGesendete.SumOfFiles : 0,
                            SumTimeSendedDictations = folderGesendete != null ? folderGesendete.SumOfFilesTime : 0,
                            CountDocuments = folderDokumente != null ? folderDokumente.SumOfFiles : 0,
                            SumTimeDocuments = folderDokumente != null ? folderDokumente.SumOfFilesTime : 0
                        });
                    }
                }
                RalviDor.DebugFile.SetDebugText(debugName, 16, "RefreshDataContext", "Binding Count After: " + UserImageListing.userImageListing.Count.ToString(), false);
                UserImageListing.waitRefresh = false;
                RalviDor.DebugFile.SetDebugText(debugName, 16, "RefreshDataContext", "End Wait", false);
                // Hands the collected image names and e-mail values to the host after the shared
                // list is complete.
                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.DocumentBackToCloudList, imagelist);
                RalviDor.DebugFile.SetDebugText(debugName, 16, "DocumentBackToCloudList", "End", false);
            }

            // Only the first refresh of this instance asks the host to open the dictation
            // management.
            if (isInitialize)
            {
                isInitialize = false;
                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.OeffneDiktatverwaltung, "");
            }
            FolderTree.Refresh();
        }

        #region REFRESH E-MAIL
        /// <summary>
        /// Any change to the shared e-mail client list refreshes the e-mail row.
        /// </summary>
        private void EmailclientListing_ListChanged(object sender, ListChangedEventArgs e)
        {
            RefreshEMailStatistic();
        }

        /// <summary>
        /// Copies the inbox counts of the first e-mail client into the own user's TreeEMailBox row,
        /// reusing SumOfFiles for unread and SumOfFilesTime for read mail. Example: 3 unread and 10
        /// read give SumOfFiles 3, SumOfFilesTime 10 and a label ending "(3 &lt;unread&gt;
        /// 10&lt;read&gt;)".
        /// </summary>
        private void RefreshEMailStatistic()
        {
            if (EMailClientList.emailclientListing.Count > 0 && treeViewList != null)
            {
                // Skips all work when neither count changed since the last write.
                if (rememberIsRead != EMailClientList.emailclientListing[0].InBoxIsRead || rememberIsUnread != EMailClientList.emailclientListing[0].InBoxIsUnread)
                {
                    IEnumerable<TreeViewList> result = from s in treeViewList where s.IsOwnUser == true select s;
                    if (result != null)
                    {
                        if (result.ToList().Count > 0)
                        {
                            foreach (var row in result.First().FolderStatistics)
                            {
                                if (row.KeyOfFilesType == RalviDor.Localization.ucWFTree.TreeEMailBox)
                                {
                                    // The remembered counts are updated only when the e-mail row
                                    // was found, so a user without that row is checked again on
                                    // every change.
                                    rememberIsRead = EMailClientList.emailclientListing[0].InBoxIsRead;
                                    rememberIsUnread = EMailClientList.emailclientListing[0].InBoxIsUnread;
                                    row.TextOfFilesType = RalviDor.Localization.ucWFTree.TreeEMailBox + " (" + EMailClientList.emailclientListing[0].InBoxIsUnread.ToString() + " " + RalviDor.Localization.ucWFTree.TreeUngelesen
                           + "   " + EMailClientList.emailclientListing[0].InBoxIsRead.ToString() + RalviDor.Localization.ucWFTree.TreeGelesen + ")";
                                    row.SumOfFilesText = EMailClientList.emailclientListing[0].InBoxIsUnread.ToString() + " " + RalviDor.Localization.ucWFTree.TreeUngelesen;
                                    row.SumOfFilesTimeText = EMailClientList.emailclientListing[0].InBoxIsRead.ToString() + " " + RalviDor.Localization.ucWFTree.TreeGelesen;
                                    row.SumOfFiles = EMailClientList.emailclientListing[0].InBoxIsUnread;
                                    row.SumOfFilesTime = EMailClientList.emailclientListing[0].InBoxIsRead;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Removes this tree's rows (matching thisTreeKey) from the shared image list; rows of
        /// other trees stay.
        /// </summary>
        private void ClearSpecificTreeKeys()
        {
            if (UserImageListing.userImageListing != null && UserImageListing.userImageListing.Count > 0)
            {
                // The matches are copied into a list first, because removing items from the
                // BindingList while enumerating it would throw.
                IReadOnlyList<UserImageList> userOldImages = UserImageListing.userImageListing.Where(s => s.TreeKey == thisTreeKey).ToList();
                foreach (UserImageList oneImage in userOldImages)
                {
                    RalviDor.DebugFile.SetDebugText(debugName, 16, "ClearSpecificTreeKeys", "Path: " + oneImage.UserImagePath + " ---- " + thisTreeKey, false);
                    UserImageListing.userImageListing.Remove(oneImage);
                }
            }
        }
        #endregion

        /// <summary>
        /// Scales the hamburger menu button by the screen factor; see buttonBaseSize for an
        /// example.
        /// </summary>
        private void ActualizeButtonSizes()
        {
            MainContextMenu.Height = buttonBaseSize * DotNetStatic.ScreenMod;
        }

        #region SET_SPECIFIC_FUNCTIONS
        /// <summary>
        /// Command entry point for the host: the key picks the action and optionValue carries its
        /// input, while the Get commands write their result back through the ref parameter. Outside
        /// VModus every call first resets the remote indicator, label, focus check box, tree
        /// enabling and background; every call ends by making the control visible.
        /// </summary>
        public void SetSpecificFunctions(TreeViewFunctions keyOption, ref object optionValue)
        {
            // Checked by the timer handler, so a timed refresh is skipped while a command runs;
            // cleared again at the end of this method.
            specificFunctionActive = true;
            DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "KeyOption: " + keyOption.ToString() + " --- " + ((optionValue != null) ? optionValue.ToString() : ""), false);
            isVMode = ValreRiaIni.VModus;
            if (!isVMode)
            {
                RemoteActive.Visibility = Visibility.Collapsed;
                isVModeVisible = false;
                SourcePath.Text = "";
                CheckBoxTreeHatDenFokus.IsChecked = false;
                FolderTree.IsEnabled = true;
                treeBorder.Background = System.Windows.Media.Brushes.White;
            }
            switch (keyOption)
            {
                case TreeViewFunctions.ShutDownAll:
                    KillTorsaLioManager();
                    break;
                case TreeViewFunctions.StartWFManagerEditor:
                    System.Windows.MessageBox.Show("StartWFManagerEditor");
                    break;
                // In VModus, the option is the active file's folder or "0". The trailing backslash
                // and the last segment are cut off to get its parent, a backslash is re-added when
                // treeFolderPath has one, and a case-insensitive match with an enabled tree ticks
                // the focus check box. Example: "X:\Base\U1\" becomes "X:\Base\U1", then
                // "X:\Base", then "X:\Base\", which matches a treeFolderPath of "X:\Base\".
                case TreeViewFunctions.ActiveTree:
                    if (ValreRiaIni.VModus)
                    {
                        string strReturnText = optionValue.ToString();
                        if (strReturnText != "0")
                        {
                            if (strReturnText != "")
                            {
                                if (strReturnText.EndsWith("\\"))
                                {
                                    strReturnText = strReturnText.Substring(0, strReturnText.Length - 1);
                                }
                                strReturnText = strReturnText.Substring(0, strReturnText.LastIndexOf("\\"));
                                if (treeFolderPath.EndsWith("\\"))
                                {
                                    strReturnText = strReturnText + "\\";
                                }
                                if (treeFolderPath.ToLower() == (strReturnText.ToLower()) & FolderTree.IsEnabled)
                                {
                                    CheckBoxTreeHatDenFokus.IsChecked = true;
                                }
                                else
                                {
                                    CheckBoxTreeHatDenFokus.IsChecked = false;
                                }
                            }
                        }
                        else
                        {
                            CheckBoxTreeHatDenFokus.IsChecked = false;
                        }
                    }
                    else
                    {
                        CheckBoxTreeHatDenFokus.IsChecked = false;
                    }
                    break;
                case TreeViewFunctions.RepaintView:
                    this.Visibility = Visibility.Visible;
                    break;
                case TreeViewFunctions.LaptopMode:
                    // The option "1" ticks the laptop-mode check box; any other value clears it.
                    bool isLaptopMode = (optionValue.ToString() == "1" ? true : false);
                    ContextMenuIsCheckedLaptopModusAn.IsChecked = isLaptopMode;
                    break;
                case TreeViewFunctions.IsParameterPlayer:
                    // The option must be a boxed bool; it switches the control between player and
                    // recorder behaviour.
                    isPlayer = (bool)optionValue;
                    break;
                case TreeViewFunctions.InitializeTree:
                    // The option has the form "type**path", e.g. "remote**X:\Base" gives type
                    // "remote" and path "X:\Base"; without "**" the type is empty and the whole
                    // value is the path, which selects the untyped branch.
                    string strInitializeTreePath = optionValue.ToString();
                    string strInitializeTreeType = "";
                    if (strInitializeTreePath.IndexOf("**") > -1)
                    {
                        strInitializeTreeType = strInitializeTreePath.Substring(0, strInitializeTreePath.IndexOf("**"));
                        strInitializeTreePath = strInitializeTreePath.Substring(strInitializeTreePath.IndexOf("**") + 2);
                    }
                    switch (strInitializeTreeType)
                    {
                        case "local":
                            // Visibility and margins are set after InitializeTreeView; a local
                            // tree hides the close button only when ShowWithNetPath is on.
                            InitializeTreeView(strInitializeTreePath, TreeType.LokalerBaum);
                            RemoteActive.Visibility = Visibility.Collapsed;
                            isVModeVisible = false;
                            if (ValreRiaIni.ShowWithNetPath)
                            {
                                CloseTree.Visibility = Visibility.Collapsed;
                                MainContextMenu.Margin = new Thickness(0, 5, 5, 0);
                            }
                            break;
                        case "remote":
                            // A remote tree always hides the close button and moves the menu to a
                            // right margin of 5; the background repeats the VModus choice made in
                            // InitializeTreeView.
                            InitializeTreeView(strInitializeTreePath, TreeType.RemoteBaum);
                            RemoteActive.Visibility = Visibility.Collapsed;
                            isVModeVisible = true;
                            CloseTree.Visibility = Visibility.Collapsed;
                            MainContextMenu.Margin = new Thickness(0, 5, 5, 0);
                            if (ValreRiaIni.VModus)
                            {
                                BrushConverter converter = new BrushConverter();
                                Brush brush = (Brush)converter.ConvertFrom("#FEFDF1");
                                brush.Freeze();
                                treeBorder.Background = brush;
                            }
                            else
                            {
                                treeBorder.Background = System.Windows.Media.Brushes.White;
                            }
                            break;
                        default:
                            // An untyped tree shows the close button, so the menu keeps a right
                            // margin of 15 to leave room for it.
                            InitializeTreeView(strInitializeTreePath, TreeType.KeinTyp);
                            RemoteActive.Visibility = Visibility.Collapsed;
                            isVModeVisible = false;
                            MainContextMenu.Margin = new Thickness(0, 5, 15, 0);
                            CloseTree.Visibility = Visibility.Visible;
                            treeBorder.Background = System.Windows.Media.Brushes.White;
                            break;
                    }
                    break;
                // Reloads only the favorite folder's row and replaces it in place, then restores
                // the selection as RefreshTreeView does.
                case TreeViewFunctions.RefreshOnlyFavoriteFolder:
                    // NoNetWork is set only when VModus is on and SetOffMode is non-empty; the
                    // banner then shows only for remote trees and disables the tree.
                    if (ValreRiaIni.VModus && ValreRiaIni.SetOffMode != "")
                    {
                        ValreRiaIni.NoNetWork = true;
                    }
                    else
                    {
                        ValreRiaIni.NoNetWork = false;
                    }
                    this.brdNoNetworkConnection.Visibility = ValreRiaIni.NoNetWork && (thisTreeType == RalviDor.Localization.ucWFTree.TreeTypeRemote) ? Visibility.Visible : Visibility.Collapsed;
                    if (this.brdNoNetworkConnection.Visibility == Visibility.Visible)
                    {
                        FolderTree.IsEnabled = false;
                    }
                    // Nothing is reloaded while a remote tree shows the no-network banner.
                    if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote || this.brdNoNetworkConnection.Visibility != Visibility.Visible)
                    {
                        string favoriteFolder = "";
                        if (optionValue != null)
                        {
                            if (optionValue.ToString() != "")
                            {
                                // The option may hold "base\0favorite": "X:\Base\0X:\Base\U1\"
                                // sets treeFolderPath to "X:\Base" and the favorite to
                                // "X:\Base\U1". Without a NUL the whole value becomes the base and
                                // the favorite stays empty.
                                if (optionValue.ToString().IndexOf('\0') > -1)
                                {
                                    treeFolderPath = optionValue.ToString().Substring(0, optionValue.ToString().IndexOf('\0'));
                                    favoriteFolder = optionValue.ToString().Substring(optionValue.ToString().IndexOf('\0') + 1);
                                    if (favoriteFolder.EndsWith("\\"))
                                    {
                                        favoriteFolder = favoriteFolder.Substring(0, favoriteFolder.Length - 1);
                                    }
                                }
                                else
                                {
                                    treeFolderPath = optionValue.ToString();
                                }
                            }
                        }

                        // Records expansion and selection before the row is replaced; they are
                        // reapplied after the loop below.
                        GetSetFolderSelections(ref FolderTree, true);
                        TreeViewList thisOldMarkedStartFolderNode = new TreeViewList();
                        StatisticFolderDetail thisOldMarkedStatisticFolderNode = new StatisticFolderDetail();
                        // The first selected item may be a folder row or a statistic child, so it
                        // is stored in the matching variable; both start as new objects, so the
                        // later comparisons need no null check on the objects.
                        if (FolderTree.SelectedDataItems != null)
                        {
                            if (FolderTree.SelectedDataItems.ToList().Count > 0)
                            {
                                Type itemType = FolderTree.SelectedDataItems.First().GetType();
                                if (itemType.Equals(typeof(TreeViewList)))
                                {
                                    thisOldMarkedStartFolderNode = (TreeViewList)FolderTree.SelectedDataItems.First();
                                }
                                else
                                {
                                    thisOldMarkedStatisticFolderNode = (StatisticFolderDetail)FolderTree.SelectedDataItems.First();
                                }
                            }
                        }

                        // In the split layout (no left layout, no laptop mode, VModus without net
                        // path) the statistic children live in the FolderStatistic tree, so its
                        // selection wins.
                        if (!(bool)ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked && !(bool)ContextMenuIsCheckedLaptopModusAn.IsChecked && isVMode && !ValreRiaIni.ShowWithNetPath && FolderStatistic.SelectedDataItems != null)
                        {
                            if (FolderStatistic.SelectedDataItems.ToList().Count > 0)
                            {
                                thisOldMarkedStatisticFolderNode = (StatisticFolderDetail)FolderStatistic.SelectedDataItems.First();
                            }
                        }
                        ObservableCollection<TreeViewList> favoriteTreeList = new ObservableCollection<TreeViewList>();
                        // The favorite's first returned row replaces the matching row at the same
                        // index; ObservableCollection raises a Replace change, so the other rows
                        // keep their nodes.
                        favoriteTreeList = BackgroundProcess.GetTreeListOfFolders(treeFolderPath, favoriteFolder);
                        IEnumerable<TreeViewList> findFolder = from s in treeViewList where s.Path.ToLower() == favoriteFolder.ToLower() select s;
                        if (findFolder.ToList().Count > 0)
                        {
                            int ix = treeViewList.IndexOf(findFolder.First());
                            treeViewList[ix] = favoriteTreeList.First();
                        }
                        // The tree is re-enabled unless RemoteActive is shown while off mode is
                        // set.
                        if (RemoteActive.Visibility == Visibility.Visible && ValreRiaIni.SetOffMode != "")
                        {
                            FolderTree.IsEnabled = false;
                            ValreRiaIni.NoNetWork = true;
                        }
                        else
                        {
                            FolderTree.IsEnabled = true;
                            ValreRiaIni.NoNetWork = false;
                        }
                        if (FolderTree.IsEnabled)
                        {
                            string favoriteVMode = ValreRiaIni.FavoriteVModeFolder;
                            if (thisTreeKey != "localbasepath")
                            {
                                SourcePath.Text = (thisTreeType != "") ? (thisTreeType + treeFolderPath) : "";
                            }
                            else
                            {
                                if (treeFolderPath.ToLower().IndexOf(Environment.UserName.ToLower()) > -1)
                                {
                                    SourcePath.Text = thisTreeType + treeFolderPath.Substring(0, treeFolderPath.ToLower().IndexOf(Environment.UserName.ToLower()));
                                }
                            }
                            // Unbinds the statistic tree before RefreshDataContext rebinds
                            // FolderTree; each loop pass below binds it again.
                            FolderStatistic.DataContext = null;
                            RefreshDataContext();
                            if (FolderTree.Nodes.Count > 0)
                            {
                                // Each node is unselected and given its VMode favorite mark with
                                // the same rule as RefreshDataContext; FolderStatistic is rebound
                                // on every pass, so it ends up showing the node the loop stops at,
                                // or the last node.
                                foreach (XamDataTreeNode originalNode in FolderTree.Nodes)
                                {
                                    TreeViewList thisData = (TreeViewList)(object)originalNode.Data;
                                    thisData.IsSelected = false;

                                    thisData.ViewVModeSyncFolder = isVModeVisible;
                                    if (thisData.Path.ToLower() == favoriteVMode.ToLower() && !string.IsNullOrEmpty(favoriteVMode))
                                    {
                                        thisData.SelectedVModeSyncFolder = true;
                                    }
                                    else if (string.IsNullOrEmpty(favoriteVMode))
                                    {
                                        if (thisData.IsOwnUser)
                                        {
                                            ValreRiaIni.FavoriteVModeFolder = thisData.Path;
                                            favoriteVMode = thisData.Path;
                                            thisData.SelectedVModeSyncFolder = true;
                                        }
                                    }
                                    else
                                    {
                                        thisData.SelectedVModeSyncFolder = false;
                                    }

                                    folderStatistic = new ObservableCollection<StatisticFolderDetail>();
                                    folderStatistic = thisData.FolderStatistics;
                                    FolderStatistic.DataContext = folderStatistic;
                                    // At the previously selected folder, selection is skipped when
                                    // the tree is disabled, or when an unfocused VModus tree shows
                                    // the net path and is not local; otherwise it is selected,
                                    // expanded and scrolled into view.
                                    if (thisData.Path.ToLower() == thisOldMarkedStartFolderNode.Path.ToLower())
                                    {
                                        if (!(bool)CheckBoxTreeHatDenFokus.IsChecked && isVMode && !((isVMode && !ValreRiaIni.ShowWithNetPath) || (thisTreeType == RalviDor.Localization.ucWFTree.TreeTypeLocal && isVMode)) || !FolderTree.IsEnabled)
                                        {
                                            break;
                                        }
                                        // Marks the folder's entry in the shared image list;
                                        // remote trees select only the node and leave the row's
                                        // IsSelected flag false.
                                        SetSelectedNode(thisData.Path);
                                        originalNode.IsSelected = true;
                                        originalNode.IsActive = true;
                                        originalNode.IsExpanded = true;
                                        thisData.SelectedAutoWriteVisible = true;
                                        if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                        {
                                            thisData.IsSelected = true;
                                        }
                                        FolderTree.ScrollNodeIntoView(originalNode);
                                        // When a statistic child was selected, all children are
                                        // cleared first, then the one whose path matches (ignoring
                                        // case and one trailing backslash) is selected and the
                                        // header shows the folder name.
                                        if (thisOldMarkedStatisticFolderNode.PathOfFilesType != "")
                                        {
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                            }
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                                string tmpPathOne = thisStat.PathOfFilesType.EndsWith("\\") ? thisStat.PathOfFilesType.Substring(0, thisStat.PathOfFilesType.Length - 1) : thisStat.PathOfFilesType;
                                                string tmpPathTwo = thisOldMarkedStatisticFolderNode.PathOfFilesType.EndsWith("\\") ? thisOldMarkedStatisticFolderNode.PathOfFilesType.Substring(0, thisOldMarkedStatisticFolderNode.PathOfFilesType.Length - 1) : thisOldMarkedStatisticFolderNode.PathOfFilesType;
                                                if (tmpPathOne.ToLower() == tmpPathTwo.ToLower())
                                                {
                                                    if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                                    {
                                                        thisStat.IsSelected = true;
                                                    }
                                                    item.IsSelected = true;
                                                    item.IsActive = true;
                                                    FolderStatistic.ScrollNodeIntoView(originalNode);
                                                    textSelectedFolderName.Text = thisData.Name;
                                                    borderHeaderFolderName.Visibility = Visibility.Visible;
                                                    break;
                                                }
                                            }
                                            // Leaves the outer loop after the remembered folder
                                            // has been handled.
                                            break;
                                        }
                                        else
                                        {
                                            // With no remembered statistic child, the first child
                                            // of the statistic tree is selected instead.
                                            StatisticFolderDetail thisStat = null;
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                            }
                                            thisStat = (StatisticFolderDetail)(object)FolderStatistic.Nodes.First().Data;
                                            if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                            {
                                                thisStat.IsSelected = true;
                                            }
                                            FolderStatistic.Nodes.First().IsSelected = true;
                                            FolderStatistic.Nodes.First().IsActive = true;
                                            FolderStatistic.ScrollNodeIntoView(FolderStatistic.Nodes.First());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Reapplies the expansion and selection recorded before the reload to the
                        // new nodes.
                        GetSetFolderSelections(ref FolderTree, false);
                    }
                    break;
                // Full reload: records the selection, reads all folders below treeFolderPath
                // again, reports folder names and own-user info to the host, rebinds through
                // RefreshDataContext and restores the selection.
                case TreeViewFunctions.RefreshTreeView:
                    if (thisTreeType == RalviDor.Localization.ucWFTree.TreeTypeRemote)
                    {
                        if (ValreRiaIni.VModus && ValreRiaIni.SetOffMode != "")
                        {
                            ValreRiaIni.NoNetWork = true;
                        }
                        else
                        {
                            ValreRiaIni.NoNetWork = false;
                        }
                        // Unlike the favorite refresh, the banner here shows whenever SetOffMode
                        // is non-empty, and the command stops there, leaving the tree disabled.
                        this.brdNoNetworkConnection.Visibility = ValreRiaIni.SetOffMode != "" ? Visibility.Visible : Visibility.Collapsed;
                        if (this.brdNoNetworkConnection.Visibility == Visibility.Visible)
                        {
                            FolderTree.IsEnabled = false;
                        }
                        if (this.brdNoNetworkConnection.Visibility == Visibility.Visible)
                        {
                            break;
                        }
                    }
                    // A non-empty option replaces treeFolderPath; null or "" keeps it, which is
                    // how the menu handlers and local timer ticks trigger a plain reload.
                    if (optionValue != null)
                    {
                        if (optionValue.ToString() != "")
                        {
                            treeFolderPath = optionValue.ToString();
                        }
                    }
                    GetSetFolderSelections(ref FolderTree, true);
                    TreeViewList thisOldMarkedLastFolderNode = new TreeViewList();
                    StatisticFolderDetail thisRefreshLastStatisticSelectedNode = new StatisticFolderDetail();
                    if (FolderTree.SelectedDataItems != null)
                    {
                        if (FolderTree.SelectedDataItems.ToList().Count > 0)
                        {
                            Type itemType = FolderTree.SelectedDataItems.First().GetType();
                            if (itemType.Equals(typeof(TreeViewList)))
                            {
                                thisOldMarkedLastFolderNode = (TreeViewList)FolderTree.SelectedDataItems.First();
                            }
                            else
                            {
                                thisRefreshLastStatisticSelectedNode = (StatisticFolderDetail)FolderTree.SelectedDataItems.First();
                            }
                        }
                    }

                    if (!(bool)ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked && !(bool)ContextMenuIsCheckedLaptopModusAn.IsChecked && isVMode && !ValreRiaIni.ShowWithNetPath && FolderStatistic.SelectedDataItems != null)
                    {
                        if (FolderStatistic.SelectedDataItems.ToList().Count > 0)
                        {
                            thisRefreshLastStatisticSelectedNode = (StatisticFolderDetail)FolderStatistic.SelectedDataItems.First();
                        }
                    }
                    if (treeViewList != null)
                    {
                        this.treeViewList.Clear();
                        this.treeViewList = null;
                    }

                    this.treeViewList = new ObservableCollection<TreeViewList>();

                    treeViewList = BackgroundProcess.GetTreeListOfFolders(treeFolderPath, "");

                    // The statistic variable always holds an object, so this lookup always runs;
                    // when a child was remembered, its PathOfParent (exact, case-sensitive) picks
                    // the folder to select again, overriding the remembered folder row.
                    if (thisRefreshLastStatisticSelectedNode != null)
                    {
                        IEnumerable<TreeViewList> isFolderExist = from s in treeViewList where s.Path == thisRefreshLastStatisticSelectedNode.PathOfParent select s;
                        if (isFolderExist.Count() > 0)
                        {
                            thisOldMarkedLastFolderNode = isFolderExist.First();
                        }
                    }

                    List<string> folderDirectoryCountResult = new List<string>();

                    // Collects "path\0name" for each folder for UpdateStatisticTree; own-user rows
                    // also send "name#+#email#+#sclip#+#" with SendOwnUserInfo.
                    foreach (TreeViewList oneNode in treeViewList)
                    {
                        folderDirectoryCountResult.Add(oneNode.Path + "\0" + oneNode.Name);

                        if (oneNode.IsOwnUser)
                        {
                            string folderinfotosend = oneNode.Name + "#+#" + oneNode.EMailOfUser + "#+#" + oneNode.SclipFilePath + "#+#";
                            OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.SendOwnUserInfo, folderinfotosend);
                        }
                    }

                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.UpdateStatisticTree, folderDirectoryCountResult);
                    if (RemoteActive.Visibility == Visibility.Visible && ValreRiaIni.SetOffMode != "")
                    {
                        FolderTree.IsEnabled = false;
                        ValreRiaIni.NoNetWork = true;
                    }
                    else
                    {
                        FolderTree.IsEnabled = true;
                        ValreRiaIni.NoNetWork = false;
                    }
                    if (FolderTree.IsEnabled)
                    {
                        if (thisTreeKey != "localbasepath")
                        {
                            SourcePath.Text = (thisTreeType != "") ? (thisTreeType + treeFolderPath) : "";
                        }
                        else
                        {
                            if (treeFolderPath.ToLower().IndexOf(Environment.UserName.ToLower()) > -1)
                            {
                                SourcePath.Text = thisTreeType + treeFolderPath.Substring(0, treeFolderPath.ToLower().IndexOf(Environment.UserName.ToLower()));
                            }
                        }
                        // Same restore as the favorite refresh, except that nodes without data are
                        // skipped and no VMode favorite marks are set.
                        FolderStatistic.DataContext = null;
                        RefreshDataContext();
                        if (FolderTree.Nodes.Count > 0)
                        {
                            foreach (XamDataTreeNode originalNode in FolderTree.Nodes)
                            {
                                if (originalNode.Data != null)
                                {
                                    TreeViewList thisData = (TreeViewList)(object)originalNode.Data;
                                    thisData.IsSelected = false;

                                    folderStatistic = new ObservableCollection<StatisticFolderDetail>();
                                    folderStatistic = thisData.FolderStatistics;
                                    FolderStatistic.DataContext = folderStatistic;
                                    if (thisData.Path.ToLower() == thisOldMarkedLastFolderNode.Path.ToLower())
                                    {
                                        if (!(bool)CheckBoxTreeHatDenFokus.IsChecked && isVMode && !((isVMode && !ValreRiaIni.ShowWithNetPath) || (thisTreeType == RalviDor.Localization.ucWFTree.TreeTypeLocal && isVMode)) || !FolderTree.IsEnabled)
                                        {
                                            break;
                                        }
                                        SetSelectedNode(thisData.Path);
                                        originalNode.IsSelected = true;
                                        originalNode.IsActive = true;
                                        originalNode.IsExpanded = true;
                                        thisData.SelectedAutoWriteVisible = true;
                                        if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                        {
                                            thisData.IsSelected = true;
                                        }
                                        FolderTree.ScrollNodeIntoView(originalNode);
                                        if (thisRefreshLastStatisticSelectedNode.PathOfFilesType != "")
                                        {
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                            }
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                                string tmpPathOne = thisStat.PathOfFilesType.EndsWith("\\") ? thisStat.PathOfFilesType.Substring(0, thisStat.PathOfFilesType.Length - 1) : thisStat.PathOfFilesType;
                                                string tmpPathTwo = thisRefreshLastStatisticSelectedNode.PathOfFilesType.EndsWith("\\") ? thisRefreshLastStatisticSelectedNode.PathOfFilesType.Substring(0, thisRefreshLastStatisticSelectedNode.PathOfFilesType.Length - 1) : thisRefreshLastStatisticSelectedNode.PathOfFilesType;
                                                if (tmpPathOne.ToLower() == tmpPathTwo.ToLower())
                                                {
                                                    if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                                    {
                                                        thisStat.IsSelected = true;
                                                    }
                                                    item.IsSelected = true;
                                                    item.IsActive = true;
                                                    FolderStatistic.ScrollNodeIntoView(originalNode);
                                                    textSelectedFolderName.Text = thisData.Name;
                                                    borderHeaderFolderName.Visibility = Visibility.Visible;
                                                    break;
                                                }
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            StatisticFolderDetail thisStat = null;
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                            }
                                            thisStat = (StatisticFolderDetail)(object)FolderStatistic.Nodes.First().Data;
                                            if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                            {
                                                thisStat.IsSelected = true;
                                            }
                                            FolderStatistic.Nodes.First().IsSelected = true;
                                            FolderStatistic.Nodes.First().IsActive = true;
                                            FolderStatistic.ScrollNodeIntoView(FolderStatistic.Nodes.First());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    GetSetFolderSelections(ref FolderTree, false);
                    break;
                case TreeViewFunctions.GetSelectedFolder:
                    // Returns the last clicked or set path through the ref parameter; the input
                    // value is ignored.
                    optionValue = thisNodeSelected;
                    break;
                case TreeViewFunctions.GetFolderNameList:
                    // Returns a new list of folder names in row order through the ref parameter.
                    List<string> thisListOfFolderNames = new List<string>();
                    if (treeViewList.ToList().Count > 0)
                    {
                        foreach (TreeViewList oneNode in treeViewList)
                        {
                            thisListOfFolderNames.Add(oneNode.Name);
                        }
                    }
                    optionValue = thisListOfFolderNames;
                    break;
                case TreeViewFunctions.GetLockedDirectories:
                    // Returns the paths of rows flagged LockedDirectory through the ref parameter.
                    List<string> thisListOfLockedFolders = new List<string>();
                    if (treeViewList.ToList().Count > 0)
                    {
                        foreach (TreeViewList oneNode in treeViewList)
                        {
                            if (oneNode.LockedDirectory)
                            {
                                thisListOfLockedFolders.Add(oneNode.Path);
                            }
                        }
                    }
                    optionValue = thisListOfLockedFolders;
                    break;
                case TreeViewFunctions.SetFolder:
                    // Selects the node for the given path after removing one trailing backslash.
                    // In the split layout (no left layout, no laptop mode, and either no VModus or
                    // no net path), a path ending with an entry of BackgroundProcess.strSubFolders
                    // loses its last segment so the folder row is found, while thisLast keeps the
                    // full path for the child selection.
                    string setNodePath = optionValue.ToString();

                    if (setNodePath.Substring(setNodePath.Length - 1) == "\\")
                    {
                        setNodePath = setNodePath.Substring(0, setNodePath.Length - 1);
                    }
                    string thisLast = setNodePath;
                    bool setSubPathSeperate = false;
                    if (!(bool)ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked && !(bool)ContextMenuIsCheckedLaptopModusAn.IsChecked)
                    {
                        if (isVMode && !ValreRiaIni.ShowWithNetPath || !isVMode)
                        {
                            if ((from x in BackgroundProcess.strSubFolders where setNodePath.EndsWith(x) select x).Any())
                            {
                                setNodePath = setNodePath.Substring(0, setNodePath.LastIndexOf("\\"));
                            }
                            setSubPathSeperate = true;
                        }
                    }

                    if (this.FolderTree.Nodes.Count > 0)
                    {
                        DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "SetFolder", false);
                        // Each node visited is unselected, bound to the statistic tree and the
                        // tree refreshed; the loop stops at the matching folder.
                        foreach (XamDataTreeNode originalNode in this.FolderTree.Nodes)
                        {
                            TreeViewList thisData = (TreeViewList)(object)originalNode.Data;
                            DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "SetFolder - OneNode: " + thisData.Path, false);
                            thisData.IsSelected = false;

                            folderStatistic = new ObservableCollection<StatisticFolderDetail>();
                            folderStatistic = thisData.FolderStatistics;
                            FolderStatistic.DataContext = null;
                            FolderStatistic.DataContext = folderStatistic;
                            this.FolderTree.Refresh();
                            if (thisData.Path.ToLower() == setNodePath.ToLower())
                            {
                                // Selection is skipped only for an unfocused VModus tree that
                                // shows the net path and is not local; any other case, and only
                                // with an enabled tree, selects and expands the node.
                                if ((bool)CheckBoxTreeHatDenFokus.IsChecked || !isVMode || (isVMode && !ValreRiaIni.ShowWithNetPath || (!isVMode || thisTreeType == RalviDor.Localization.ucWFTree.TreeTypeLocal && isVMode)))
                                {
                                    if (this.FolderTree.IsEnabled == true)
                                    {
                                        DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "thisData.Path: " + thisData.Path, false);
                                        SetSelectedNode(thisData.Path);
                                        originalNode.IsSelected = true;
                                        originalNode.IsActive = true;
                                        originalNode.IsExpanded = true;
                                        FolderTree.ScrollNodeIntoView(originalNode);
                                        thisData.SelectedAutoWriteVisible = true;
                                        if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                        {
                                            thisData.IsSelected = true;
                                        }
                                        // A pending e-mail selection survives when the requested
                                        // path ends with the part of emailPath after its first
                                        // '-': emailPath "EMail-Inbox" and path "X:\U1\Inbox" keep
                                        // "EMail-Inbox" selected; otherwise emailPath is cleared
                                        // and the requested path is used.
                                        if (emailPath != "")
                                        {
                                            string tmpemailPath = emailPath;
                                            tmpemailPath = tmpemailPath.Substring(tmpemailPath.IndexOf("-") + 1);
                                            string tmpPath = thisLast.EndsWith("\\") ? thisLast.Substring(0, thisLast.Length - 1) : thisLast;
                                            if (tmpPath.ToLower().EndsWith(tmpemailPath.ToLower()))
                                            {
                                                thisNodeSelected = emailPath;
                                            }
                                            else
                                            {
                                                emailPath = "";
                                                thisNodeSelected = thisLast;
                                            }
                                        }
                                        else
                                        {
                                            thisNodeSelected = thisLast;
                                        }

                                        DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "setSubPathSeperate: " + setSubPathSeperate.ToString(), false);
                                        // The split layout selects the FolderStatistic child whose
                                        // path matches the selection; the nested layout clears all
                                        // children and selects the folder node's own first child
                                        // node in FolderTree.
                                        if (setSubPathSeperate)
                                        {
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                            }
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                                string tmpStatisticPath = thisStat.PathOfFilesType.EndsWith("\\") ? thisStat.PathOfFilesType.Substring(0, thisStat.PathOfFilesType.Length - 1) : thisStat.PathOfFilesType;
                                                string tmpSelectedPath = thisNodeSelected.EndsWith("\\") ? thisNodeSelected.Substring(0, thisNodeSelected.Length - 1) : thisNodeSelected;
                                                DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "selectFolder: " + tmpSelectedPath + " --- statFolder: " + tmpStatisticPath, false);
                                                if (tmpStatisticPath.ToLower() == tmpSelectedPath.ToLower())
                                                {
                                                    DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "thisStatisticFolder: " + thisStat.PathOfParent, false);
                                                    if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                                    {
                                                        thisStat.IsSelected = true;
                                                    }
                                                    item.IsSelected = true;
                                                    item.IsActive = true;
                                                    textSelectedFolderName.Text = thisData.Name;
                                                    borderHeaderFolderName.Visibility = Visibility.Visible;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                            }
                                            if (originalNode.HasChildren)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)originalNode.Nodes.First().Data;
                                                if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                                {
                                                    thisStat.IsSelected = true;
                                                }
                                                DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "SetFolder - thisStatisticData: " + thisStat.PathOfFilesType, false);
                                                originalNode.Nodes.First().IsSelected = true;
                                                originalNode.Nodes.First().IsActive = true;
                                            }
                                        }
                                    }
                                }
                                this.FolderTree.Refresh();
                                break;
                            }
                        }
                    }
                    FolderTree.Refresh();
                    break;
                case TreeViewFunctions.SetTreeMode:
                    // The option "1" shows the child tree and hides the info section; any other
                    // value does the reverse.
                    bool isChildVisible = (optionValue.ToString() == "1" ? true : false);
                    this.ChildTreeIsVisible.IsChecked = isChildVisible;
                    this.InfoSectionIsVisible.IsChecked = !isChildVisible;
                    break;
                case TreeViewFunctions.OnlySelectedInfo:
                    // Switches between child tree and info section like SetTreeMode, then rebinds
                    // and reselects the previously selected folder and statistic child.
                    bool onlySelectedInfo = (optionValue.ToString() == "1" ? true : false);
                    GetSetFolderSelections(ref FolderTree, true);
                    this.ChildTreeIsVisible.IsChecked = onlySelectedInfo;
                    this.InfoSectionIsVisible.IsChecked = !onlySelectedInfo;
                    TreeViewList thisOldMarkedLastFolderNodeTwo = new TreeViewList();
                    StatisticFolderDetail thisOldSelectedLastStatisticFolderNodeTwo = new StatisticFolderDetail();

                    if (FolderTree.SelectedDataItems != null)
                    {
                        if (FolderTree.SelectedDataItems.ToList().Count > 0)
                        {
                            Type itemType = FolderTree.SelectedDataItems.First().GetType();
                            if (itemType.Equals(typeof(TreeViewList)))
                            {
                                thisOldMarkedLastFolderNodeTwo = (TreeViewList)FolderTree.SelectedDataItems.First();
                            }
                            else
                            {
                                thisOldSelectedLastStatisticFolderNodeTwo = (StatisticFolderDetail)FolderTree.SelectedDataItems.First();
                            }
                        }
                    }
                    // With no remembered folder path, NetTypistPath becomes the folder to select
                    // again.
                    if (thisOldMarkedLastFolderNodeTwo.Path == "")
                    {
                        thisOldMarkedLastFolderNodeTwo.Path = ValreRiaIni.NetTypistPath;
                    }
                    if (!(bool)ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked && !(bool)ContextMenuIsCheckedLaptopModusAn.IsChecked && isVMode && !ValreRiaIni.ShowWithNetPath && FolderStatistic.SelectedDataItems != null)
                    {
                        if (FolderStatistic.SelectedDataItems.ToList().Count > 0)
                        {
                            thisOldSelectedLastStatisticFolderNodeTwo = (StatisticFolderDetail)FolderStatistic.SelectedDataItems.First();
                        }
                    }
                    if (RemoteActive.Visibility == Visibility.Visible && ValreRiaIni.SetOffMode != "")
                    {
                        FolderTree.IsEnabled = false;
                        ValreRiaIni.NoNetWork = true;
                    }
                    else
                    {
                        FolderTree.IsEnabled = true;
                        ValreRiaIni.NoNetWork = false;
                    }
                    if (FolderTree.IsEnabled)
                    {
                        // Both trees are unbound before RefreshDataContext rebinds FolderTree, so
                        // the layout switch builds fresh nodes.
                        FolderStatistic.DataContext = null;
                        FolderTree.DataContext = null;
                        RefreshDataContext();
                        if (thisOldMarkedLastFolderNodeTwo.Path != "")
                            if (FolderTree.Nodes.Count > 0)
                            {
                                foreach (XamDataTreeNode originalNode in FolderTree.Nodes)
                                {
                                    TreeViewList thisData = (TreeViewList)(object)originalNode.Data;
                                    thisData.IsSelected = false;
                                    folderStatistic = new ObservableCollection<StatisticFolderDetail>();
                                    folderStatistic = thisData.FolderStatistics;
                                    FolderStatistic.DataContext = folderStatistic;
                                    if (thisData.Path.ToLower() == thisOldMarkedLastFolderNodeTwo.Path.ToLower())
                                    {
                                        if (!(bool)CheckBoxTreeHatDenFokus.IsChecked && isVMode && !((isVMode && !ValreRiaIni.ShowWithNetPath) || (thisTreeType == RalviDor.Localization.ucWFTree.TreeTypeLocal && isVMode)) || !FolderTree.IsEnabled)
                                        {
                                            break;
                                        }
                                        SetSelectedNode(thisData.Path);
                                        originalNode.IsSelected = true;
                                        originalNode.IsActive = true;
                                        originalNode.IsExpanded = true;
                                        FolderTree.ScrollNodeIntoView(originalNode);
                                        if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                        {
                                            thisData.IsSelected = true;
                                        }
                                        if (thisOldSelectedLastStatisticFolderNodeTwo.PathOfFilesType != "")
                                        {
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                thisStat.IsSelected = false;
                                            }
                                            foreach (XamDataTreeNode item in FolderStatistic.Nodes)
                                            {
                                                StatisticFolderDetail thisStat = (StatisticFolderDetail)(object)item.Data;
                                                string tmpPathOne = thisStat.PathOfFilesType.EndsWith("\\") ? thisStat.PathOfFilesType.Substring(0, thisStat.PathOfFilesType.Length - 1) : thisStat.PathOfFilesType;
                                                string tmpPathTwo = thisOldSelectedLastStatisticFolderNodeTwo.PathOfFilesType.EndsWith("\\") ? thisOldSelectedLastStatisticFolderNodeTwo.PathOfFilesType.Substring(0, thisOldSelectedLastStatisticFolderNodeTwo.PathOfFilesType.Length - 1) : thisOldSelectedLastStatisticFolderNodeTwo.PathOfFilesType;
                                                if (tmpPathOne.ToLower() == tmpPathTwo.ToLower())
                                                {
                                                    if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                                    {
                                                        thisStat.IsSelected = true;
                                                    }
                                                    item.IsSelected = true;
                                                    item.IsActive = true;
                                                    FolderStatistic.ScrollNodeIntoView(originalNode);
                                                    textSelectedFolderName.Text = thisData.Name;
                                                    borderHeaderFolderName.Visibility = Visibility.Visible;
                                                    break;
                                                }
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            // Without a remembered child, the first statistic
                                            // child is selected and the header shows the folder
                                            // name.
                                            StatisticFolderDetail tisStat = (StatisticFolderDetail)(object)FolderStatistic.Nodes.First().Data;
                                            if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                            {
                                                tisStat.IsSelected = true;
                                            }
                                            FolderStatistic.Nodes.First().IsSelected = true;
                                            FolderStatistic.Nodes.First().IsActive = true;
                                            FolderStatistic.ScrollNodeIntoView(FolderStatistic.Nodes.First());
                                            textSelectedFolderName.Text = thisData.Name;
                                            borderHeaderFolderName.Visibility = Visibility.Visible;
                                            break;
                                        }
                                    }
                                }
                            }
                    }
                    GetSetFolderSelections(ref FolderTree, false);
                    break;
                default:
                    break;
            }
            this.Visibility = Visibility.Visible;
            specificFunctionActive = false;
        }
        #endregion
        /// <summary>
        /// With readTreeStatus true, records which top-level folders are expanded, which folder is
        /// selected and which child under an expanded folder is selected (the last one found wins),
        /// all without trailing backslash. With false, applies those values to the current nodes of
        /// FolderTree after a reload.
        /// </summary>
        private void GetSetFolderSelections(ref XamDataTree thisTree, bool readTreeStatus)
        {
            if (this.FolderTree != null)
            {
                if (readTreeStatus)
                {
                    parentNodeSelected = "";
                    childNodeSelected = "";
                    // A new list is assigned after clearing, so any earlier reference to the old
                    // list keeps its old contents cleared.
                    expandedFolders.Clear();
                    expandedFolders = new List<string>();
                    foreach (XamDataTreeNode parent in this.FolderTree.Nodes)
                    {
                        if (parent.IsExpanded)
                        {
                            string oneFolder = ((TreeViewList)(object)parent.Data).Path;
                            if (oneFolder.EndsWith("\\"))
                            {
                                oneFolder = oneFolder.Substring(0, oneFolder.Length - 1);
                            }
                            expandedFolders.Add(oneFolder);
                            if (parent.HasChildren)
                            {
                                foreach (XamDataTreeNode child in parent.Nodes)
                                {
                                    if (child.IsSelected)
                                    {
                                        childNodeSelected = ((StatisticFolderDetail)(object)child.Data).PathOfFilesType;
                                        if (childNodeSelected.EndsWith("\\"))
                                        {
                                            childNodeSelected = childNodeSelected.Substring(0, childNodeSelected.Length - 1);
                                        }
                                    }
                                }
                            }
                        }
                        if (parent.IsSelected)
                        {
                            parentNodeSelected = ((TreeViewList)(object)parent.Data).Path;
                            if (parentNodeSelected.EndsWith("\\"))
                            {
                                parentNodeSelected = parentNodeSelected.Substring(0, parentNodeSelected.Length - 1);
                            }
                        }
                    }
                }
                else
                {
                    if (expandedFolders.Count > 0)
                    {
                        foreach (XamDataTreeNode oneNode in this.FolderTree.Nodes)
                        {
                            // Stored paths have no trailing backslash; node paths are compared to
                            // them exactly, with case.
                            if (expandedFolders.Where(s => ((TreeViewList)(object)oneNode.Data).Path == (s.EndsWith("\\") ? s.Substring(0, s.Length - 1) : s)).Count() > 0)
                            {
                                oneNode.IsExpanded = true;
                            }
                            // The folder selection is restored by a case-sensitive substring test
                            // against the node path, and only when a folder was recorded.
                            if (((TreeViewList)(object)oneNode.Data).Path.IndexOf(parentNodeSelected) > -1 && parentNodeSelected != "")
                            {
                                oneNode.IsSelected = true;
                                oneNode.IsActive = true;
                            }
                            if (childNodeSelected != "")
                            {
                                if (((TreeViewList)(object)oneNode.Data).Path == (childNodeSelected.EndsWith("\\") ? childNodeSelected.Substring(0, childNodeSelected.Length - 1) : childNodeSelected))
                                {
                                    if (oneNode.HasChildren)
                                    {
                                        foreach (XamDataTreeNode oneChild in oneNode.Nodes)
                                        {
                                            if (((StatisticFolderDetail)(object)oneChild.Data).PathOfFilesType == (childNodeSelected.EndsWith("\\") ? childNodeSelected.Substring(0, childNodeSelected.Length - 1) : childNodeSelected))
                                            {
                                                oneChild.IsSelected = true;
                                                oneChild.IsActive = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without recorded expansions only the folder selection is restored.
                        foreach (XamDataTreeNode oneNode in this.FolderTree.Nodes)
                        {
                            if (((TreeViewList)(object)oneNode.Data).Path.IndexOf(parentNodeSelected) > -1 && parentNodeSelected != "")
                            {
                                oneNode.IsSelected = true;
                                oneNode.IsActive = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the first shared image-list entry whose FolderPath matches, ignoring case; other
        /// entries keep their IsSelected value, and entries of either tree key can match.
        /// </summary>
        private void SetSelectedNode(string folderSelected)
        {
            IEnumerable<UserImageList> exist = from s in UserImageListing.userImageListing where s.FolderPath.ToLower() == folderSelected.ToLower() select s;
            if (exist != null)
            {
                if (exist.ToList().Count > 0)
                {
                    exist.First().IsSelected = true;
                }
            }
        }

        #region EVENT_FUNCTIONS
        #region TREE_PREVIEWMOUSEUP
        /// <summary>
        /// Left click on a tree node: tells the host the tree got focus, finds the node under the
        /// mouse, clears every folder and statistic flag, then selects the clicked folder or child,
        /// keeps the shared image list in step and reports the path with SelectedNode.
        /// </summary>
        private void FolderTree_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.GotFocus, null);
            DependencyObject dep = e.OriginalSource as DependencyObject;
            if (dep != null)
            {
                DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "1", false);
                // Walks up from the clicked element to its XamDataTreeNodeControl; clicks outside
                // a node row end here.
                var row = Utilities.GetAncestorFromType(dep as DependencyObject, typeof(XamDataTreeNodeControl), true) as XamDataTreeNodeControl;
                DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "1.1", false);
                if (row != null)
                {
                    DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "1.2", false);
                    // Clicks on a node being renamed are ignored so the edit box keeps working.
                    if (row.Node.IsEditing == false)
                    {
                        DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "1.3", false);
                        XamDataTreeNode dNode = row.Node;
                        DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "1.4", false);
                        if (dNode != null)

                        {
                            DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "1.5", false);
                            if (dNode.Data != null)
                            {
                                DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "4", false);
                                foreach (XamDataTreeNode originalNode in FolderTree.Nodes)
                                {
                                    TreeViewList thisData = (TreeViewList)(object)originalNode.Data;
                                    thisData.IsSelected = false;
                                    foreach (StatisticFolderDetail oneStat in thisData.FolderStatistics)
                                    {
                                        oneStat.IsSelected = false;
                                    }
                                }
                                Type itemType = dNode.Data.GetType();
                                if (itemType.Equals(typeof(TreeViewList)))
                                {
                                    DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "5", false);
                                    TreeViewList selectedMenu = (TreeViewList)(object)dNode.Data;

                                    // Only the clicked folder shows its auto-write button; all
                                    // others are hidden.
                                    foreach (TreeViewList item in this.treeViewList.ToList())
                                    {
                                        item.IsSelected = false;
                                        if (item.SelectedAutoWriteVisible)
                                        {
                                            item.SelectedAutoWriteVisible = false;
                                        }
                                    }
                                    selectedMenu.SelectedAutoWriteVisible = true;
                                    // The statistic tree is bound only when the node is already
                                    // selected at mouse-down; its children start unselected.
                                    if (dNode.IsSelected)
                                    {
                                        DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "6", false);
                                        textSelectedFolderName.Text = selectedMenu.Name;
                                        borderHeaderFolderName.Visibility = Visibility.Visible;
                                        this.folderStatistic = new ObservableCollection<StatisticFolderDetail>();
                                        this.folderStatistic = selectedMenu.FolderStatistics;
                                        foreach (var item in this.folderStatistic)
                                        {
                                            item.IsSelected = false;
                                        }
                                        FolderStatistic.DataContext = this.folderStatistic;
                                    }
                                    // The row's own Path loses its trailing backslash, so later
                                    // comparisons with thisNodeSelected match.
                                    if (selectedMenu.Path.EndsWith("\\"))
                                    {
                                        selectedMenu.Path = selectedMenu.Path.Substring(0, selectedMenu.Path.Length - 1);
                                    }
                                    thisNodeSelected = selectedMenu.Path;
                                    // Exactly the shared image entries whose FolderPath matches
                                    // the click are selected; others are cleared.
                                    if (UserImageListing.userImageListing.Count > 0)
                                    {
                                        foreach (var item in UserImageListing.userImageListing)
                                        {
                                            if (item.FolderPath.ToLower() == selectedMenu.Path.ToLower())
                                            {
                                                item.IsSelected = true;
                                            }
                                            else if (item.IsSelected)
                                            {
                                                item.IsSelected = false;
                                            }
                                        }
                                    }
                                    // Paths starting with "email" (any case) are remembered for
                                    // SetFolder; any other click clears the remembered e-mail
                                    // path.
                                    if (selectedMenu.Path.ToLower().StartsWith("email"))
                                    {
                                        emailPath = selectedMenu.Path;
                                    }
                                    else
                                    {
                                        emailPath = "";
                                    }
                                    this.OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.SelectedNode, selectedMenu.Path);
                                    DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "7", false);
                                }
                                else
                                {
                                    DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "8", false);
                                    StatisticFolderDetail selectedMenu = (StatisticFolderDetail)(object)dNode.Data;
                                    // Remote trees select only the node, not the data row's
                                    // IsSelected flag, as elsewhere in this control.
                                    if (thisTreeType != RalviDor.Localization.ucWFTree.TreeTypeRemote)
                                    {
                                        selectedMenu.IsSelected = true;
                                    }
                                    dNode.IsSelected = true;
                                    if (selectedMenu.PathOfFilesType.EndsWith("\\"))
                                    {
                                        selectedMenu.PathOfFilesType = selectedMenu.PathOfFilesType.Substring(0, selectedMenu.PathOfFilesType.Length - 1);
                                    }
                                    thisNodeSelected = selectedMenu.PathOfFilesType;
                                    DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "9", false);
                                    if (UserImageListing.userImageListing.Count > 0)
                                    {
                                        foreach (var item in UserImageListing.userImageListing)
                                        {
                                            if (item.FolderPath.ToLower() == selectedMenu.PathOfFilesType.ToLower())
                                            {
                                                item.IsSelected = true;
                                            }
                                            else if (item.IsSelected)
                                            {
                                                item.IsSelected = false;
                                            }
                                        }
                                    }
                                    if (selectedMenu.PathOfFilesType.ToLower().StartsWith("email"))
                                    {
                                        emailPath = selectedMenu.PathOfFilesType;
                                    }
                                    else
                                    {
                                        emailPath = "";
                                    }
                                    this.OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.SelectedNode, selectedMenu.PathOfFilesType);
                                    DebugFile.SetDebugText(debugName, 16, "MouseLeftButtonDown", "10", false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Right click: records the node and attaches the matching context menu resource. For
        /// folder rows it fills the ChildNodes check boxes that ChildNode_Click reads back; for
        /// statistic children it opens the ErledigteNode or DokumenteNode menu straight away. Other
        /// children get no menu, since it is reset at the start.
        /// </summary>
        private void FolderTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            rightClickNode = null;
            FolderTree.ContextMenu = null;
            DependencyObject dep = e.OriginalSource as DependencyObject;
            if (dep != null)
            {
                var row = Utilities.GetAncestorFromType(dep as DependencyObject, typeof(XamDataTreeNodeControl), true) as XamDataTreeNodeControl;
                if (row != null)
                {
                    XamDataTreeNode dNode = row.Node;
                    if (dNode != null)
                    {
                        if (dNode.Data != null)
                        {
                            rightClickNode = dNode;
                            Type itemType = dNode.Data.GetType();
                            if (itemType.Equals(typeof(TreeViewList)))
                            {
                                TreeViewList selectedMenu = (TreeViewList)(object)dNode.Data;
                                foreach (TreeViewList item in this.treeViewList.ToList())
                                {
                                    if (item.SelectedAutoWriteVisible)
                                    {
                                        item.SelectedAutoWriteVisible = false;
                                    }
                                }
                                selectedMenu.SelectedAutoWriteVisible = true;
                                var menu_item = this.TreeGrid.FindResource("ChildNodes");
                                var context_menu = (System.Windows.Controls.ContextMenu)menu_item;
                                FolderTree.ContextMenu = context_menu;

                                string getTitle = ValreRiaIni.TitleCheck;
                                string strNetbasepath = ValreRiaIni.NetBasePath;
                                bool isDragonInstalled = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.IsDragonInstalled, "").ToString() == "1" ? true : false;


                                // Forward-slash form of the path, the same form
                                // AlsFavoritFestlegen stores in ShowAsStandard, so Contains below
                                // can find it.
                                string workNodePath = (selectedMenu.Path).Replace("\\", "/");

                                // Players and recorders see different labels for the automatic
                                // app-send entry.
                                ContextMenuAutomatischenAppVersandaktivieren.Text = isPlayer ? RalviDor.Localization.ucWFTree.ContextMenu_ParentNode_AutoGoVersandAktivieren : RalviDor.Localization.ucWFTree.ContextMenu_ParentNode_AutoGoVersandAktivierenRecorder;

                                if (selectedMenu.IsOwnUser)
                                {
                                    string channelActive = "";
                                    ContextMenuVisibilityValreRiaAppVerbinden.IsChecked = true;
                                    // The automatic app-send entry is shown only to a player whose
                                    // TitleCheck is neither empty nor the fixed value compared
                                    // here.
                                    ContextMenuVisibilityAutomatischerAppVersandAktivieren.IsChecked = (getTitle != "FNDIVAxmJN4Pjr7tYP0kq7G7wXKE9rfqYQLqAYbsxtI=" && getTitle != "" && isPlayer) ? true : false;
                                    ContextMenuVisibilityValreRiaMailOutlookImport.IsChecked = true;
                                    ContextMenuVisibilityOrdnerUmbenennen.IsChecked = false;
                                    // The host's BenutzerChannel answer for this folder ticks the
                                    // automatic send check box unless it is "0".
                                    channelActive = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.BenutzerChannel, selectedMenu.Path).ToString();
                                    ContextMenuIsCheckedAutomatischerAppVersandAktivieren.IsChecked = channelActive == "0" ? false : true;

                                    ContextMenuTextOrdnerFotoStetsAnzeigen.Text = RalviDor.Localization.ucWFTree.ContextMenu_ChildNode_EigenerOrdnerFotoAnzeigen;

                                    ContextMenuVisibilityErledigteSyncDiktate.IsChecked = true;
                                }
                                else
                                {
                                    ContextMenuVisibilityValreRiaAppVerbinden.IsChecked = false;
                                    ContextMenuVisibilityAutomatischerAppVersandAktivieren.IsChecked = false;
                                    ContextMenuVisibilityValreRiaMailOutlookImport.IsChecked = false;
                                    // Folders ending in /pool (any case, with or without trailing
                                    // slash) cannot be renamed; other foreign folders can.
                                    if (workNodePath.ToLower().EndsWith("/pool/") || workNodePath.ToLower().EndsWith("/pool"))
                                    {
                                        ContextMenuVisibilityOrdnerUmbenennen.IsChecked = false;
                                    }
                                    else
                                    {
                                        ContextMenuVisibilityOrdnerUmbenennen.IsChecked = true;
                                    }
                                    ContextMenuTextOrdnerFotoStetsAnzeigen.Text = RalviDor.Localization.ucWFTree.ContextMenu_ChildNode_OrdnerFotoAnzeigen;
                                    ContextMenuVisibilityErledigteSyncDiktate.IsChecked = false;
                                }
                                // VModus hides the laptop-mode and left-layout entries.
                                if (ValreRiaIni.VModus)
                                {
                                    ContextMenuVisibilityLaptModus.IsChecked = false;
                                    ContextMenuVisibilityDiktatbaumLinksLayout.IsChecked = false;
                                }

                                bool remoteDesktop = SystemParameters.IsRemoteSession;
                                ContextMenuVisibilityRDPLaufwerkSync.IsChecked = false;
                                ContextMenuVisibilityArbeitslisteAnzeigen.IsChecked = isPlayer;
                                ContextMenuIsCheckedErledigteSyncDiktate.IsChecked = ValreRiaIni.VModusReturnDocument;
                                // The contact-folder entry is hidden only for a player whose
                                // TitleCheck is empty or the fixed value.
                                ContextMenuVisibilityKontaktOrdnerAnlegen.IsChecked = ((getTitle == "FNDIVAxmJN4Pjr7tYP0kq7G7wXKE9rfqYQLqAYbsxtI=" || getTitle == "") && isPlayer) ? false : true;
                                ContextMenuIsCheckedOrdnerBilderEinblenden.IsChecked = ValreRiaIni.TreeShowFolderImages;
                                ContextMenuVisibilityNurUeberwachteOrdnerAnzeigen.IsChecked = isPlayer;
                                ContextMenuIsCheckedNurUeberwachteOrdnerAnzeigen.IsChecked = ValreRiaIni.ShowOnlyCheckedFolder;
                                ContextMenuIsCheckedDetailansichtParent.IsChecked = ValreRiaIni.ViewDetail;
                                List<string> strMarkedFolders = new List<string>();
                                string strFolders = ValreRiaIni.ShowAsStandard;
                                if (strFolders != "")
                                {
                                    strMarkedFolders = Regex.Split(strFolders, @"\\").ToList();
                                }
                                ContextMenuIsCheckedFuerOrdnerInDerStatistikAnzeigen.IsChecked = TreeViewHelper.IsFolderInChart(strNetbasepath, selectedMenu.Name);
                                // Both photo and favorite ticks follow ShowAsStandard first; the
                                // later assignment then sets the favorite tick from StandardFolder
                                // alone (case-insensitive, non-empty).
                                if (strFolders != "" && strMarkedFolders.Contains(workNodePath))
                                {
                                    ContextMenuIsCheckedOrdnerFotoStetsAnzeigen.IsChecked = true;
                                    ContextMenuIsCheckedAlsFavoritFestlegen.IsChecked = true;
                                }
                                else
                                {
                                    ContextMenuIsCheckedOrdnerFotoStetsAnzeigen.IsChecked = false;
                                    ContextMenuIsCheckedAlsFavoritFestlegen.IsChecked = false;
                                }
                                ContextMenuIsCheckedAlsFavoritFestlegen.IsChecked = ValreRiaIni.StandardFolder.ToLower() == selectedMenu.Path.ToLower() && ValreRiaIni.StandardFolder != "" ? true : false;
                                ContextMenuVisibilityAlsFavoritFestlegen.IsChecked = true;
                                // The BGSR profile entry is shown only when the host reports the
                                // engine installed and BGSREngine is 8500 or 8502.
                                ContextMenuVisibilityBenutzerProfilBGSRZuordnen.IsChecked = (isDragonInstalled && (ValreRiaIni.BGSREngine == 8500 || ValreRiaIni.BGSREngine == 8502)) ? true : false;

                                if (isDragonInstalled == true)
                                {
                                    string thisUserValue = "";
                                    bool tmpIsChecked = false;
                                    // A player gets the background recognition entry and a
                                    // recorder the send entry; each asks the host whether this
                                    // folder is switched on ("1").
                                    if (isPlayer)
                                    {
                                        ContextMenuVisibilityAutomatischeHintergrundSpracherkennung.IsChecked = true;
                                        ContextMenuVisibilitySendenAnDragonFuerValreRia.IsChecked = false;
                                        thisUserValue = selectedMenu.Path;
                                        string tmpValue = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.IsAutoDragonPlayerChecked, thisUserValue).ToString();
                                        tmpIsChecked = tmpValue == "1" ? true : false;
                                        ContextMenuIsCheckedAutomatischeHintergrundSpracherkennung.IsChecked = tmpIsChecked;
                                    }
                                    else
                                    {
                                        ContextMenuVisibilityAutomatischeHintergrundSpracherkennung.IsChecked = false;
                                        ContextMenuVisibilitySendenAnDragonFuerValreRia.IsChecked = true;
                                        thisUserValue = selectedMenu.Path;
                                        string tmpValue = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.IsAutoDragonRecorderChecked, thisUserValue).ToString();
                                        tmpIsChecked = tmpValue == "1" ? true : false;
                                        ContextMenuIsCheckedSendenAnDragonFuerValreRia.IsChecked = tmpIsChecked;
                                    }
                                }
                                else
                                {
                                    ContextMenuVisibilityAutomatischeHintergrundSpracherkennung.IsChecked = false;
                                    ContextMenuVisibilitySendenAnDragonFuerValreRia.IsChecked = false;
                                }
                                string strUserFolder = "";
                                // A non-empty answer to LeseBenutzerParameter ticks the contact
                                // entry; its label reads edit contact when the row has an image,
                                // otherwise assign contact.
                                strUserFolder = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.LeseBenutzerParameter, selectedMenu.Path).ToString();
                                bool isUserFolder = strUserFolder != "" ? true : false;
                                ContextMenuTextValreRiaKontaktBearbeiten.Text = selectedMenu.UserImageLength > 0 ? RalviDor.Localization.ucWFTree.ContextMenu_ChildNode_Kontaktbearbeiten : RalviDor.Localization.ucWFTree.ContextMenu_ChildNode_KontaktZuordnen;
                                ContextMenuIsCheckedValreRiaKontaktBearbeiten.IsChecked = isUserFolder;
                                ContextMenuVisibilityOrdnerFotoStetsAnzeigen.IsChecked = (selectedMenu.UserImagePath != null) ? true : false;
                                ContextMenuVisibilityFuerOrdnerUeberwachungFestlegen.IsChecked = isPlayer;
                                ContextMenuIsCheckedFuerOrdnerUeberwachungFestlegen.IsChecked = selectedMenu.IsFolderCheck;
                                // A folder named "pool" (any case) gets neither contact nor photo
                                // entries and cannot be deleted.
                                if (selectedMenu.Name.ToLower() == "pool")
                                {
                                    ContextMenuVisibilityValreRiaKontaktBearbeiten.IsChecked = false;
                                    ContextMenuVisibilityOrdnerFotoStetsAnzeigen.IsChecked = false;
                                    ContextMenuIsEnabledLoeschen.IsChecked = false;
                                }
                                else
                                {
                                    if (!selectedMenu.IsOwnUser)
                                    {
                                        ContextMenuVisibilityValreRiaKontaktBearbeiten.IsChecked = true;
                                    }
                                    else
                                    {
                                        ContextMenuVisibilityValreRiaKontaktBearbeiten.IsChecked = false;
                                    }
                                    ContextMenuIsEnabledLoeschen.IsChecked = true;
                                }

                                dNode.IsActive = true;
                            }
                            else
                            {
                                StatisticFolderDetail selectedMenu = (StatisticFolderDetail)(object)dNode.Data;
                                string selectedFolder = selectedMenu.PathOfFilesType;

                                // Paths ending "\erl" get the ErledigteNode menu, opened at once.
                                if (selectedFolder.ToLower().EndsWith("\\erl"))
                                {
                                    var menu_item = this.TreeGrid.FindResource("ErledigteNode");
                                    var context_menu = (System.Windows.Controls.ContextMenu)menu_item;
                                    FolderTree.ContextMenu = context_menu;
                                    if (!FolderTree.ContextMenu.IsOpen)
                                    {
                                        FolderTree.ContextMenu.IsOpen = true;
                                    }
                                }
                                else if (selectedFolder.ToLower().EndsWith("\\docs"))
                                {
                                    // The documents menu appears only when the host reports an
                                    // active channel ("1").
                                    object objValue = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.GetChannelActive, "");
                                    if (objValue.ToString() == "1")
                                    {
                                        string thisPath = selectedMenu.PathOfFilesType;
                                        if (thisPath.ToLower().EndsWith("\\docs"))
                                        {
                                            // Cuts the five characters of "\docs": "X:\U1\docs"
                                            // becomes "X:\U1", the folder whose channel and
                                            // attach.flg are checked.
                                            thisPath = thisPath.Substring(0, thisPath.Length - 5);
                                        }
                                        string strUserFolder = "";
                                        strUserFolder = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.BenutzerChannel, thisPath).ToString();
                                        // "0" or "" means manual sending; the two send check boxes
                                        // always hold opposite values.
                                        ContextMenuIsCheckedDokumenteAutomatischVersenden.IsChecked = strUserFolder == "0" || strUserFolder == "" ? false : true;
                                        ContextMenuIsCheckedDokumenteManuellVersenden.IsChecked = !ContextMenuIsCheckedDokumenteAutomatischVersenden.IsChecked.Value;

                                        bool ownUserVisible = false;
                                        IEnumerable<TreeViewList> resultofPath = from s in treeViewList where s.Path.ToLower() == thisPath.ToLower() select s;
                                        if (resultofPath.ToList().Count > 0)
                                        {
                                            ownUserVisible = resultofPath.First().IsOwnUser;
                                        }

                                        ContextMenuVisibilityDokumenteFertigeDiktateVerschieben.IsChecked = ownUserVisible;
                                        // For the own user's folder on a recorder, the
                                        // move-finished-dictations tick mirrors whether attach.flg
                                        // exists.
                                        if (ownUserVisible && !isPlayer)
                                        {
                                            string thisFlagFile = Path.Combine(thisPath, "attach.flg");
                                            ContextMenuIsCheckedDokumenteFertigeDiktateVerschieben.IsChecked = FileSystemHelper.FastFileExists(thisFlagFile, 2000) ? true : false;
                                        }

                                        ContextMenuIsCheckedDokumenteFertigeDiktateVerschieben.Visibility = Visibility.Collapsed;

                                        var menuItem = this.TreeGrid.FindResource("DokumenteNode");
                                        var contextMenu = (System.Windows.Controls.ContextMenu)menuItem;
                                        FolderTree.ContextMenu = contextMenu;
                                        FolderTree.ContextMenu.IsOpen = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Asks the host to close the dictation folder view.
        /// </summary>
        private void CloseTree_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.DiktatOrdnerAnsichtSchliessen, string.Empty);
        }

        #region MAIN_CONTEXT_MENU_EVENT
        /// <summary>
        /// Hamburger menu: ends any rename (committing it), fills the ParentNode check boxes from
        /// settings and host answers, and opens the menu.
        /// </summary>
        private void MainContextMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            FolderTree.ExitEditMode(true);
            string getTitle = ValreRiaIni.TitleCheck;

            if (ValreRiaIni.VModus)
            {
                // VModus forces the left layout off and saves that setting.
                ValreRiaIni.DNTreeLeft = false;
                ContextMenuVisibilityLaptModus.IsChecked = false;
                ContextMenuVisibilityDiktatbaumLinksLayout.IsChecked = false;
                ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked = false;
            }
            else
            {
                ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked = ValreRiaIni.DNTreeLeft;
                ContextMenuVisibilityDiktatbaumLinksLayout.IsChecked = !ContextMenuIsCheckedLaptopModusAn.IsChecked;
            }

            // Expand-all and collapse-all are hidden while the info section is visible.
            if ((bool)InfoSectionIsVisible.IsChecked)
            {
                ContextMenuVisibilityAlleErweitern.IsChecked = false;
                ContextMenuVisibilityAlleReduzieren.IsChecked = false;
            }
            else
            {
                ContextMenuVisibilityAlleErweitern.IsChecked = true;
                ContextMenuVisibilityAlleReduzieren.IsChecked = true;
            }

            // The net tree entry is ticked when the local and net base paths differ (ignoring
            // case), the local one when they match.
            if (ValreRiaIni.LocalBasePath.ToLower() != ValreRiaIni.NetBasePath.ToLower())
            {
                ContextMenuIsCheckedLokalerDiktatbaum.IsChecked = false;
                ContextMenuIsCheckedNetzDiktatbaum.IsChecked = true;
            }
            else
            {
                ContextMenuIsCheckedLokalerDiktatbaum.IsChecked = true;
                ContextMenuIsCheckedNetzDiktatbaum.IsChecked = false;
            }

            ContextMenuVisibilityArbeitslisteAnzeigen.IsChecked = isPlayer;

            object dnResult = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.GetChannelActive, "");
            bool isValreRiaActive = (dnResult.ToString() == "1") ? true : false;
            ContextMenuVisibilityValreRiaAppVerbinden.IsChecked = isValreRiaActive;

            dnResult = OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.GetChannelActive, "");
            isValreRiaActive = (dnResult.ToString() == "1") ? true : false;
            ContextMenuVisibilityValreRiaAppVerbindenOwn.IsChecked = (isValreRiaActive && (((getTitle != "FNDIVAxmJN4Pjr7tYP0kq7G7wXKE9rfqYQLqAYbsxtI=") && (getTitle != "")) || !isPlayer)) ? true : false;
            // The final visibility of both app-connect entries depends only on a non-empty
            // TypistShortcut combined with ChannelEMailActivated or DesyWLAN; the earlier
            // assignment from the channel answer is overwritten.
            ContextMenuVisibilityValreRiaAppVerbindenOwn.IsChecked = (ValreRiaIni.TypistShortcut != "" && (ValreRiaIni.ChannelEMailActivated || ValreRiaIni.DesyWLAN)) ? true : false;
            ContextMenuVisibilityValreRiaAppVerbinden.IsChecked = ContextMenuVisibilityValreRiaAppVerbindenOwn.IsChecked;
            var menu_item = this.TreeGrid.FindResource("ParentNode");
            var context_menu = (System.Windows.Controls.ContextMenu)menu_item;
            FolderTree.ContextMenu = context_menu;
            FolderTree.ContextMenu.IsOpen = true;
        }
        #endregion

        #region PARENT_CONTEXT_MENU_CLICK_EVENT
        /// <summary>
        /// Dispatches on the clicked menu item's Name; menu items with names not listed here do
        /// nothing.
        /// </summary>
        private void ParentNode_Click(object sender, RoutedEventArgs e)
        {
            object strValue = "";
            MenuItem mi = (MenuItem)sender;
            switch (mi.Name)
            {
                case "ValreRiaEMailKontohinzufuegen":
                    // The host reloads e-mail providers only when the settings dialog returns
                    // true.
                    if (TreeViewHelper.ShowEMailClientProviderSettingsDialog(0))
                    {
                        OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.EMailProviderRefresh, "");
                    }
                    break;
                case "AnsichtDiktatordner":
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.DiktatAnsicht, "");
                    break;
                case "ValreRiaAppVerbindenOwn":
                    DotNet ValreRiaAppVerbinden = new DotNet();
                    ValreRiaAppVerbinden.SetValreRiaAppConnection(ValreRiaIni.TypistShortcut);
                    ValreRiaAppVerbinden = null;
                    break;
                case "DiktatbaumLinksLayout":
                    // Toggles the left layout, saves it, tells the host, then runs
                    // OnlySelectedInfo with "1" for left layout or "0" otherwise, so left layout
                    // shows the child tree and the split layout the info section.
                    this.ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked = !(bool)this.ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked;
                    ValreRiaIni.DNTreeLeft = (bool)this.ContextMenuIsCheckedDiktatbaumLinksLayout.IsChecked;
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.DiktatbaumLinksLayout, "");
                    strValue = ValreRiaIni.DNTreeLeft ? "1" : "0";
                    SetSpecificFunctions(TreeViewFunctions.OnlySelectedInfo, ref strValue);
                    break;
                case "KontaktOrdnerAnlegen":
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.KontaktOrdnerAnlegen, treeFolderPath);
                    break;
                case "LokalerDiktatbaum":
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.LokalerDiktatbaum, "");
                    break;
                case "NetzDiktatbaum":
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.NetzDiktatbaum, "");
                    break;
                case "LaptopModusAn":
                    // Toggles the laptop-mode tick and passes its new nullable bool value to the
                    // host.
                    if ((bool)ContextMenuIsCheckedLaptopModusAn.IsChecked)
                    {
                        ContextMenuIsCheckedLaptopModusAn.IsChecked = false;
                    }
                    else
                    {
                        ContextMenuIsCheckedLaptopModusAn.IsChecked = true;
                    }
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.LaptopModusAn, ContextMenuIsCheckedLaptopModusAn.IsChecked);
                    break;
                case "ArbeitslisteAktuellerOrdner":
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.OeffneArbeitsliste, "");
                    break;
                case "OrdnerBilderEinblenden":
                    // Toggling folder images saves the setting and reloads the tree with a null
                    // option, which keeps treeFolderPath.
                    if ((bool)ContextMenuIsCheckedOrdnerBilderEinblenden.IsChecked)
                    {
                        ValreRiaIni.TreeShowFolderImages = false;
                        ContextMenuIsCheckedOrdnerBilderEinblenden.IsChecked = false;
                    }
                    else
                    {
                        ValreRiaIni.TreeShowFolderImages = true;
                        ContextMenuIsCheckedOrdnerBilderEinblenden.IsChecked = true;
                    }

                    strValue = null;
                    SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref strValue);
                    break;
                case "AnlegenParent":
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AnlegenParent, "");
                    strValue = null;
                    SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref strValue);
                    break;
                case "AusgeblendeteOrdnerEinblenden":
                    // Only sent when the base path contains a backslash.
                    if (treeFolderPath.IndexOf(@"\") > -1)
                    {
                        OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AusgeblendeteOrdnerEinblenden, treeFolderPath);
                    }
                    break;
                case "NurUeberwachteOrdnerAnzeigen":
                    // Toggles the monitored-folders-only filter and reloads so the host-side
                    // filter takes effect.
                    if ((bool)ContextMenuIsCheckedNurUeberwachteOrdnerAnzeigen.IsChecked == false)
                    {
                        ValreRiaIni.ShowOnlyCheckedFolder = true;
                        ContextMenuIsCheckedNurUeberwachteOrdnerAnzeigen.IsChecked = true;
                    }
                    else
                    {
                        ValreRiaIni.ShowOnlyCheckedFolder = false;
                        ContextMenuIsCheckedNurUeberwachteOrdnerAnzeigen.IsChecked = false;
                    }

                    strValue = null;
                    SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref strValue);
                    break;
                case "AlleErweitern":
                    if (FolderTree.Nodes.Count > 0)
                    {
                        foreach (XamDataTreeNode originalNode in FolderTree.Nodes)
                        {
                            originalNode.IsExpanded = true;
                        }
                    }
                    break;
                case "AlleReduzieren":
                    if (FolderTree.Nodes.Count > 0)
                    {
                        foreach (XamDataTreeNode originalNode in FolderTree.Nodes)
                        {
                            originalNode.IsExpanded = false;
                        }
                    }
                    break;
                case "DetailansichtParent":
                    // Detail view toggles keep the parent and child menu ticks equal to
                    // ValreRiaIni.ViewDetail.
                    if ((bool)ContextMenuIsCheckedDetailansichtParent.IsChecked)
                    {
                        ValreRiaIni.ViewDetail = false;
                        ContextMenuIsCheckedDetailansichtChild.IsChecked = false;
                        ContextMenuIsCheckedDetailansichtParent.IsChecked = false;
                    }
                    else
                    {
                        ValreRiaIni.ViewDetail = true;
                        ContextMenuIsCheckedDetailansichtChild.IsChecked = true;
                        ContextMenuIsCheckedDetailansichtParent.IsChecked = true;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region CHILD_CONTEXT_MENU_CLICK_EVENT
        /// <summary>
        /// Context menu on a folder: resolves the folder row from rightClickNode (for a statistic
        /// child, the first row whose path is contained in the child's path, ignoring case) and
        /// dispatches on the menu item's Name. Nothing happens when no node was right-clicked.
        /// </summary>
        private void ChildNode_Click(object sender, RoutedEventArgs e)
        {
            object strValue = null;
            MenuItem mi = (MenuItem)sender;
            TreeViewList thisTreeNode = null;
            XamDataTreeNode thisNode = rightClickNode;
            if (thisNode != null)
            {
                if (thisNode.Data != null)
                {
                    Type itemType = thisNode.Data.GetType();
                    if (itemType.Equals(typeof(TreeViewList)))
                    {
                        thisTreeNode = (TreeViewList)(object)thisNode.Data;
                    }
                    else
                    {
                        StatisticFolderDetail thisStatistic = (StatisticFolderDetail)(object)thisNode.Data;
                        IEnumerable<TreeViewList> getFolderTree = from s in treeViewList where thisStatistic.PathOfFilesType.ToLower().IndexOf(s.Path.ToLower()) > -1 select s;
                        thisTreeNode = getFolderTree.First();
                    }
                    switch (mi.Name)
                    {
                        case "RDPLaufwerkSync":
                            if (thisTreeNode != null)
                            {
                                // The RDP and finished-sync entries flip their tick and send "1"
                                // or "0" to the host.
                                if ((bool)ContextMenuIsCheckedRDPLaufwerkSync.IsChecked)
                                {
                                    ContextMenuIsCheckedRDPLaufwerkSync.IsChecked = false;
                                }
                                else
                                {
                                    ContextMenuIsCheckedRDPLaufwerkSync.IsChecked = true;
                                }
                                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.RDPLaufwerkSync, (bool)ContextMenuIsCheckedRDPLaufwerkSync.IsChecked ? "1" : "0");
                            }
                            break;
                        case "ErledigteSyncDiktate":
                            if (thisTreeNode != null)
                            {
                                if ((bool)ContextMenuIsCheckedErledigteSyncDiktate.IsChecked)
                                {
                                    ContextMenuIsCheckedErledigteSyncDiktate.IsChecked = false;
                                }
                                else
                                {
                                    ContextMenuIsCheckedErledigteSyncDiktate.IsChecked = true;
                                }
                                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.ErledigteSyncDiktate, (bool)ContextMenuIsCheckedErledigteSyncDiktate.IsChecked ? "1" : "0");
                            }
                            break;
                        case "AutomatischenAppVersandaktivieren":
                            strValue = "";
                            // Sends the folder path, a NUL and "0" to switch automatic sending off
                            // or "5" to switch it on, then reloads with "" to keep the base path.
                            if ((bool)ContextMenuIsCheckedAutomatischerAppVersandAktivieren.IsChecked)
                            {
                                strValue = thisTreeNode.Path + "\0" + "0";
                                ContextMenuIsCheckedAutomatischerAppVersandAktivieren.IsChecked = false;
                            }
                            else
                            {
                                strValue = thisTreeNode.Path + "\0" + "5";
                                ContextMenuIsCheckedAutomatischerAppVersandAktivieren.IsChecked = true;
                            }
                            OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AutomatischerAppVersandAktivieren, strValue);
                            strValue = "";
                            SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref strValue);
                            break;
                        case "ValreRiaAppVerbinden":
                            // Connects the app using the folder's name rather than the typist
                            // shortcut used by the hamburger menu entry.
                            DotNet ValreRiaAppVerbinden = new DotNet();
                            ValreRiaAppVerbinden.SetValreRiaAppConnection(thisTreeNode.Name);
                            ValreRiaAppVerbinden = null;
                            break;
                        case "ValreRiaMailOutlookImport":
                            strValue = "";
                            OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.ValreRiaMailOutlookImport, strValue);
                            break;
                        case "ValreRiaKontaktBearbeiten":
                            if (thisTreeNode != null)
                            {
                                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.ValreRiaKontaktBearbeiten, thisTreeNode.Path);
                            }
                            break;
                        case "BenutzerProfilBGSRZuordnen":
                            strValue = "";
                            OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.BenutzerProfilBGSRZuordnen, strValue);
                            break;
                        case "MarkierteEintraegeEinfuegen":
                            // Pastes marked entries into the folder, then reloads the whole tree.
                            if (thisTreeNode != null)
                            {
                                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.MarkierteEintraegeEinfuegen, thisTreeNode.Path);
                            }
                            SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref strValue);
                            break;
                        case "OrdnerFotoStetsAnzeigen":
                            if (thisTreeNode != null)
                            {
                                // AlsFavoritFestlegen reads the photo tick before it is flipped,
                                // so an unticked entry adds the folder to ShowAsStandard and a
                                // ticked one removes it.
                                AlsFavoritFestlegen(thisTreeNode);
                                if ((bool)ContextMenuIsCheckedOrdnerFotoStetsAnzeigen.IsChecked)
                                {
                                    ContextMenuIsCheckedOrdnerFotoStetsAnzeigen.IsChecked = false;
                                }
                                else
                                {
                                    ContextMenuIsCheckedOrdnerFotoStetsAnzeigen.IsChecked = true;
                                }
                                SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref strValue);
                            }
                            break;
                        case "Umbenennen":
                            if (thisTreeNode != null)
                            {
                                // Starts in-place editing; the new name is committed in
                                // EditFolderName_LostFocus.
                                OrdnerNamenUmbenennen(thisNode, thisTreeNode);
                            }
                            break;
                        case "Loeschen":
                            if (thisTreeNode != null)
                            {
                                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.LoescheDiktatOrdner, thisTreeNode.Path);
                            }
                            break;
                        case "Ausblenden":
                            if (thisTreeNode != null)
                            {
                                // Hiding is only requested for paths containing a backslash.
                                if (thisTreeNode.Path.IndexOf("\\") > -1)
                                {
                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.Ausblenden, thisTreeNode.Path);
                                }
                            }
                            break;
                        case "InDerStatistikAnzeigen":
                            string basePath = ValreRiaIni.NetBasePath;
                            // Chart membership is stored by folder name under NetBasePath and
                            // toggled with the tick.
                            if ((bool)ContextMenuIsCheckedFuerOrdnerInDerStatistikAnzeigen.IsChecked)
                            {
                                TreeViewHelper.RemoveFolderFromChart(basePath, thisTreeNode.Name);
                                ContextMenuIsCheckedFuerOrdnerInDerStatistikAnzeigen.IsChecked = false;
                            }
                            else
                            {
                                TreeViewHelper.SetFolderToChart(basePath, thisTreeNode.Name);
                                ContextMenuIsCheckedFuerOrdnerInDerStatistikAnzeigen.IsChecked = true;
                            }
                            break;
                        case "AlsFavoritFestlegen":
                            if (thisTreeNode != null)
                            {
                                // Clears all node backgrounds and favorite flags first, so at most
                                // one folder is the favorite, stored in StandardFolder; clicking
                                // the current favorite clears it.
                                foreach (XamDataTreeNode originalNode in this.FolderTree.Nodes)
                                {
                                    ((Control)originalNode.Control).Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                                }
                                foreach (TreeViewList item in treeViewList)
                                {
                                    item.IsFolderFavorite = false;
                                }
                                if ((bool)ContextMenuIsCheckedAlsFavoritFestlegen.IsChecked == false)
                                {
                                    ContextMenuIsCheckedAlsFavoritFestlegen.IsChecked = true;
                                    ValreRiaIni.StandardFolder = thisTreeNode.Path;
                                    thisTreeNode.IsFolderFavorite = true;
                                }
                                else
                                {
                                    ContextMenuIsCheckedAlsFavoritFestlegen.IsChecked = false;
                                    ValreRiaIni.StandardFolder = "";
                                    thisTreeNode.IsFolderFavorite = false;
                                }
                            }
                            break;
                        case "FuerOrdnerUeberwachungFestlegen":
                            if (thisTreeNode != null)
                            {
                                FuerOrdnerUerberwachungFestlegen(thisTreeNode);
                            }
                            break;
                        case "AutomatischeHintergrundSpracherkennung":
                            if (thisTreeNode != null)
                            {
                                // Background recognition and send-to entries flip their tick and
                                // send the matching activated or deactivated key with the folder
                                // path.
                                if ((bool)ContextMenuIsCheckedAutomatischeHintergrundSpracherkennung.IsChecked)
                                {
                                    ContextMenuIsCheckedAutomatischeHintergrundSpracherkennung.IsChecked = false;
                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AutomatischeHintergrundSpracherkennungDeaktiviert, thisTreeNode.Path);
                                }
                                else
                                {
                                    ContextMenuIsCheckedAutomatischeHintergrundSpracherkennung.IsChecked = true;
                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AutomatischeHintergrundSpracherkennungAktiviert, thisTreeNode.Path);
                                }
                            }
                            break;
                        case "SendenAnDragonFuerValreRia":
                            if (thisTreeNode != null)
                            {
                                if ((bool)ContextMenuIsCheckedSendenAnDragonFuerValreRia.IsChecked)
                                {
                                    ContextMenuIsCheckedSendenAnDragonFuerValreRia.IsChecked = false;
                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.SendenAnDragonFuerValreRiaDeaktiviert, thisTreeNode.Path);
                                }
                                else
                                {
                                    ContextMenuIsCheckedSendenAnDragonFuerValreRia.IsChecked = true;
                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.SendenAnDragonFuerValreRiaAktiviert, thisTreeNode.Path);
                                }
                            }
                            break;
                        case "DetailAnsichtChild":
                            if (thisTreeNode != null)
                            {
                                if ((bool)ContextMenuIsCheckedDetailansichtChild.IsChecked)
                                {
                                    ValreRiaIni.ViewDetail = false;
                                    ContextMenuIsCheckedDetailansichtChild.IsChecked = false;
                                    ContextMenuIsCheckedDetailansichtParent.IsChecked = false;
                                }
                                else
                                {
                                    ValreRiaIni.ViewDetail = true;
                                    ContextMenuIsCheckedDetailansichtChild.IsChecked = true;
                                    ContextMenuIsCheckedDetailansichtParent.IsChecked = true;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion
        #region FOLDER CONTEXT_MENU_CLICK_EVENT
        /// <summary>
        /// Menu on a finished-dictations child: deletes its finished files through the host, using
        /// the parent folder path.
        /// </summary>
        private void ErledigteNode_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            StatisticFolderDetail thisNode = null;
            XamDataTreeNode thisTreeNode = null;
            thisTreeNode = rightClickNode;
            if (thisTreeNode != null)
            {
                thisNode = (StatisticFolderDetail)(object)thisTreeNode.Data;
            }

            string strPathToFolder;
            switch (mi.Name)
            {
                case "ErledigteLoeschen":
                    strPathToFolder = thisNode.PathOfFilesType;
                    if (strPathToFolder.ToLower().EndsWith("\\erl"))
                    {
                        // Cuts the four characters of "\erl": "X:\U1\erl" becomes "X:\U1".
                        strPathToFolder = strPathToFolder.Substring(0, strPathToFolder.Length - 4);
                    }
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.ErledigteLoeschen, strPathToFolder);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Menu on a documents child: finds the folder row whose path equals the child path with
        /// "\docs" removed (lowercased), then imports, toggles attach.flg or switches between
        /// automatic and manual sending.
        /// </summary>
        private void DokumenteNode_Click(object sender, RoutedEventArgs e)
        {
            object hg = null;
            MenuItem mi = (MenuItem)sender;
            StatisticFolderDetail thisNode = null;
            XamDataTreeNode thisTreeNode = null;
            TreeViewList thisFolderNode = null;
            thisTreeNode = rightClickNode;
            if (thisTreeNode != null)
            {
                thisNode = (StatisticFolderDetail)(object)thisTreeNode.Data;
                {
                    IEnumerable<TreeViewList> result = from s in treeViewList where s.Path.ToLower() == (thisNode.PathOfFilesType.ToLower().Replace("\\docs", "")) select s;
                    {
                        if (result.ToList().Count > 0)
                        {
                            thisFolderNode = result.First();
                        }
                    }
                }
            }

            string strPath = thisNode.PathOfFilesType;
            switch (mi.Name)
            {
                case "DokumenteImportieren":
                    if (strPath.ToLower().EndsWith("\\docs"))
                    {
                        // Cuts "\docs" so the import targets the folder itself.
                        strPath = strPath.Substring(0, strPath.Length - 5);
                    }
                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.DokumenteImportieren, strPath);
                    break;
                case "DokumenteFertigeDiktateVerschieben":
                    {
                        // The presence of attach.flg in the folder is the on/off state; the click
                        // deletes or creates it and sets FinishedDictationDocAttachments to match.
                        if (strPath.ToLower().EndsWith("\\docs"))
                        {
                            strPath = strPath.Substring(0, strPath.Length - 5);
                        }
                        string thisFlagFile = Path.Combine(strPath, "attach.flg");
                        if (FileSystemHelper.FastFileExists(thisFlagFile, 2000))
                        {
                            File.Delete(thisFlagFile);
                            ValreRiaIni.FinishedDictationDocAttachments = false;
                            ContextMenuIsCheckedDokumenteFertigeDiktateVerschieben.IsChecked = false;
                        }
                        else
                        {
                            File.Create(thisFlagFile).Close();
                            ValreRiaIni.FinishedDictationDocAttachments = true;
                            ContextMenuIsCheckedDokumenteFertigeDiktateVerschieben.IsChecked = true;
                        }
                        break;
                    }
                case "DokumenteAutomatischVersenden":
                    // Acts only when automatic sending is not already ticked. Unless the note was
                    // switched off before, the usage note is shown and only a confirmed dialog
                    // sets lastChecked; cancelling leaves everything as it was.
                    lastChecked = (bool)ContextMenuIsCheckedDokumenteAutomatischVersenden.IsChecked;
                    if (thisFolderNode != null && !lastChecked)
                    {
                        if (!ValreRiaIni.DontShowSendAutomaticallyMsgAgain)
                        {
                            if (DontShowSendMsgAgain(RalviDor.Localization.NewContact.SendAutomaticallyUsageNote_2Params, thisFolderNode.ImageUserName, thisFolderNode.Name))
                            {
                                ValreRiaIni.DontShowSendAutomaticallyMsgAgain = true;
                            }
                        }
                        else
                        {
                            lastChecked = true;
                        }
                        if (lastChecked)
                        {
                            hg = "";
                            ContextMenuIsCheckedDokumenteAutomatischVersenden.IsChecked = true;
                            ContextMenuIsCheckedDokumenteManuellVersenden.IsChecked = false;
                            // Path, NUL and "5" switch automatic sending on; the reload with ""
                            // keeps the base path.
                            hg = thisFolderNode.Path + "\0" + "5";
                            OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AutomatischerAppVersandAktivieren, hg);
                            hg = "";
                            SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref hg);
                        }
                    }

                    break;
                case "DokumenteManuellVersenden":
                    // Mirror of automatic sending: "0" after the NUL switches the folder to manual
                    // sending.
                    lastChecked = (bool)ContextMenuIsCheckedDokumenteManuellVersenden.IsChecked;
                    if (thisFolderNode != null && !lastChecked)
                    {
                        if (!ValreRiaIni.DontShowSendManuallyMsgAgain)
                        {
                            if (DontShowSendMsgAgain(RalviDor.Localization.NewContact.SendManuallyUsageNote_1Param, thisFolderNode.ImageUserName, thisFolderNode.Name))
                            {
                                ValreRiaIni.DontShowSendManuallyMsgAgain = true;
                            }
                        }
                        else
                        {
                            lastChecked = true;
                        }
                        if (lastChecked)
                        {
                            hg = "";
                            ContextMenuIsCheckedDokumenteAutomatischVersenden.IsChecked = false;
                            ContextMenuIsCheckedDokumenteManuellVersenden.IsChecked = true;
                            hg = thisFolderNode.Path + "\0" + "0";
                            OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AutomatischerAppVersandAktivieren, hg);
                            hg = "";
                            SetSpecificFunctions(TreeViewFunctions.RefreshTreeView, ref hg);
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the usage note with "[FolderName]" and "[UserName]" filled in; the folder falls
        /// back to the user name, then to a default, and an empty user name to a default. Example:
        /// user "" and folder "Sales" give the default user name and "Sales".
        /// </summary>
        private bool DontShowSendMsgAgain(string message, string userName, string folderName)
        {
            if (String.IsNullOrEmpty(folderName))
            {
                folderName = userName;
            }
            if (String.IsNullOrEmpty(folderName))
            {
                folderName = RalviDor.Localization.NewContact.SendUsageNoteDefaultFolderName;
            }
            if (String.IsNullOrEmpty(userName))
            {
                userName = RalviDor.Localization.NewContact.SendUsageNoteDefaultUserName;
            }
            message = message.Replace("[FolderName]", folderName)
                           .Replace("[UserName]", userName);
            MessageWindow msg = new MessageWindow(message);
            // The don't-show-again box starts ticked; its state is returned only when the dialog
            // is confirmed, which also sets lastChecked. Cancel returns false and leaves
            // lastChecked unchanged.
            msg.DontShowAgain = true;
            msg.ShowCancelButton = true;
            if (msg.ShowDialog() == true)
            {
                lastChecked = true;
                return msg.DontShowAgain;
            }
            return false;
        }
        #endregion
        #region FOLDEROPTIONS
        internal void OrdnerNamenUmbenennen(Infragistics.Controls.Menus.XamDataTreeNode thisNode, TreeViewList selectedNode)
        {
            #region RENAME_FOLDER
            // Puts the right-clicked node into edit mode; the new name reaches RenameFolder when
            // the edit box loses focus.
            FolderTree.EnterEditMode(thisNode);
            #endregion
        }

        internal void FuerOrdnerUerberwachungFestlegen(TreeViewList selectedNode)
        {
            // Toggles the tick, tells the host to add or remove the folder name in the monitoring
            // list, and sets IsFolderCheck to match.
            if ((bool)ContextMenuIsCheckedFuerOrdnerUeberwachungFestlegen.IsChecked)
            {
                ContextMenuIsCheckedFuerOrdnerUeberwachungFestlegen.IsChecked = false;
                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.RemoveFromFolderCheckList, selectedNode.Name);
                selectedNode.IsFolderCheck = false;
            }
            else
            {
                ContextMenuIsCheckedFuerOrdnerUeberwachungFestlegen.IsChecked = true;
                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AddFolderCheck, selectedNode.Name);
                selectedNode.IsFolderCheck = true;
            }
        }

        /// <summary>
        /// Rebuilds ShowAsStandard without this folder, dropping entries equal to its forward-slash
        /// path or its name (ignoring case), and appends the path again if the photo tick is still
        /// clear. Example: "X:/a\X:/b" for folder X:\b gives "X:/a\X:/b" when unticked and "X:/a"
        /// when ticked.
        /// </summary>
        internal void AlsFavoritFestlegen(TreeViewList selectedNode)
        {
            string workNodePath = (selectedNode.Path).Replace("\\", "/");
            List<string> strMarkedFolders = new List<string>();
            string strFolders = ValreRiaIni.ShowAsStandard;
            if (strFolders != "")
            {
                strMarkedFolders = Regex.Split(strFolders, @"\\").ToList();
                strFolders = "";
                foreach (string item in strMarkedFolders)
                {
                    if ((workNodePath.ToLower() != item.ToLower()) && (item.ToLower() != selectedNode.Name.ToLower()))
                    {
                        if (strFolders.Length > 0)
                        {
                            strFolders += @"\";
                        }
                        strFolders += item;
                    }
                }
            }
            else
            {
                strFolders = "";
            }
            if ((bool)ContextMenuIsCheckedOrdnerFotoStetsAnzeigen.IsChecked == false)
            {
                if (strFolders.Length > 0)
                {
                    if (!strFolders.EndsWith("\\"))
                    {
                        strFolders = strFolders + "\\";
                    }
                }
                strFolders = strFolders + workNodePath.Replace("\\", "/");
            }
            // With NewUserImages the list is saved directly, otherwise the host stores it through
            // AlsFavoritFestlegen.
            if (ValreRiaIni.NewUserImages)
            {
                ValreRiaIni.ShowAsStandard = strFolders;
            }
            else
            {
                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AlsFavoritFestlegen, strFolders);
            }
        }

        #region PROCESSING_KEY
        /// <summary>
        /// Single channel to the host: every request goes through OnProcessingKey, which returns
        /// the handler's answer or null when nobody subscribed; with several subscribers the last
        /// one's return value is used.
        /// </summary>
        public event ProcessingTreeKeyDel ProcessingKey;
        protected object OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys processKey, object keyValue)
        {
            ProcessingTreeKeyDel handler = ProcessingKey;
            if (handler != null)
            {
                return handler(processKey, keyValue);
            }
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Selects the whole name when editing starts and keeps the original text in Tag.
        /// </summary>
        private void EditFolderName_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.SelectAll();
            textBox.Tag = textBox.Text;
        }

        private void EditFolderName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            // Removes characters not allowed in Windows file names. Typing ':' into "ab" after 'a'
            // gives "a:b" with caret 2, which becomes "ab" with caret 1; setting Text raises this
            // handler again, but the second pass finds nothing to remove.
            if (Regex.IsMatch(textBox.Text, @"[?:\\/*""<>|]", RegexOptions.IgnoreCase))
            {
                int caretPosition = textBox.SelectionStart;
                textBox.Text = Regex.Replace(textBox.Text, @"[?:\\/*""<>|]", "", RegexOptions.IgnoreCase);
                textBox.SelectionStart = caretPosition > textBox.Text.Length ? textBox.Text.Length : caretPosition - 1;
            }
        }

        private void EditFolderName_LostFocus(object sender, RoutedEventArgs e)
        {
            #region END_EDIT
            // Commits the edit first, so the row's Name holds the typed text before RenameFolder
            // reads it.
            FolderTree.ExitEditMode(true);
            RenameFolder();
            #endregion
        }



        private void RenameFolder()
        {
            if (FolderTree.ActiveNode != null)
            {
                if (FolderTree.ActiveNode.Data != null)
                {
                    TreeViewList thisRenameFolderNode = (TreeViewList)(object)FolderTree.ActiveNode.Data;

                    #region LOOP_FOLDERS
                    string thisNewFolderName = thisRenameFolderNode.Name;

                    if (thisNewFolderName.Trim() == "")
                    {
                        thisRenameFolderNode.Name = thisRenameFolderNode.OldName;
                        return;
                    }
                    IEnumerable<TreeViewList> allItems = from s in treeViewList where s.OldName.ToLower() == thisNewFolderName.ToLower() select s;
                    if (allItems.ToList().Count == 0)
                    {
                        if (thisNewFolderName.ToLower() != thisRenameFolderNode.OldName.ToLower())
                        {
                            // Looks in the folder itself for .wav or .wav.enc files whose names
                            // contain "2$stop@@" or "2$send@@"; any hit blocks the rename.
                            IEnumerable<String> resultList = from s in Directory.GetFiles(thisRenameFolderNode.Path, "*2$*@@*.*",
                                System.IO.SearchOption.TopDirectoryOnly)
                                                             where (s.ToLower().EndsWith(".wav.enc") || s.ToLower().EndsWith(".wav")) && (s.IndexOf("2$stop@@") > -1 || s.IndexOf("2$send@@") > -1)
                                                             select s;
                            if (resultList.ToList().Count == 0)
                            {
                                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.DiktatordnerUmbennenen, thisRenameFolderNode.OldName + "\u0001" + thisNewFolderName);
                                thisRenameFolderNode.OldName = thisRenameFolderNode.Name;
                            }
                            else
                            {
                                MessageDialog msgError = new MessageDialog();
                                msgError.ShowMessage("Den Diktatordner umzubenennen ist nicht möglich, solange ein Diktat in Bearbeitung ist.", null, false, MessageDialog.MessageIcon.Information);
                                msgError = null;
                            }
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion

        #region FOLDERDROPS
        /// <summary>
        /// Drop on the tree: gathers the dropped files (plain paths, or virtual files saved under
        /// LocalBasePath\_cloud\DragDrop), then routes them by the first file and the target folder
        /// row. Drops already refused by DragOver carry DragDropEffects.None and are ignored.
        /// </summary>
        private void FolderTree_Drop(object sender, DragEventArgs e)
        {
            if ((int)e.Effects == (int)DragDropEffects.None)
                return;
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.StringFormat) || e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                string thisTitleCheck = ValreRiaIni.TitleCheck;
                object filesLast = "";
                FolderTree.Focus();
                List<string> files = new List<string>();
                object tmpData = null;
                List<string> statDropContent = new List<string>();
                if (e.Data.GetDataPresent(DataFormats.StringFormat) == true)
                {
                    tmpData = e.Data.GetData(DataFormats.StringFormat);
                    // Text drops separated by "##" are split and the empty piece after the last
                    // separator is removed.
                    if (tmpData.ToString().IndexOf("##") > -1)
                    {
                        statDropContent = Regex.Split(tmpData.ToString(), "##").ToList();
                        statDropContent.Remove(statDropContent.Last());
                    }
                }
                else if (e.Data.GetDataPresent("FileGroupDescriptor"))
                {
                    try
                    {
                        // Virtual files from the FileGroupDescriptor/FileContents formats are
                        // written to disk: an existing file of the same name is deleted first
                        // unless locked, and each MemoryStream is copied into a new file. Any
                        // exception ends the extraction, keeping the files written so far.
                        OutlookDataObject dataObject = new OutlookDataObject(e.Data);
                        System.Collections.Specialized.StringCollection propFiles = new System.Collections.Specialized.StringCollection();

                        string[] fileNames = (string[])dataObject.GetData("FileGroupDescriptor");
                        if (fileNames.Count() > 0)
                        {
                            string saveFilepath = Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", "DragDrop");
                            if (Directory.Exists(saveFilepath) == false)
                            {
                                Directory.CreateDirectory(saveFilepath);
                            }
                            MemoryStream[] fileContents = (MemoryStream[])dataObject.GetData("FileContents");
                            for (int fileCount = 0; fileCount < fileNames.Length; fileCount++)
                            {
                                string thisSaveFileName = Path.Combine(saveFilepath, fileNames[fileCount]);
                                MemoryStream memStream = fileContents[fileCount];
                                if (File.Exists(thisSaveFileName))
                                {
                                    if (!GridViewHelper.IsFileLocked(thisSaveFileName))
                                    {
                                        File.Delete(thisSaveFileName);
                                    }
                                }
                                using (FileStream outStream = new FileStream(thisSaveFileName, FileMode.Create, FileAccess.Write))
                                {
                                    byte[] bytes = new byte[memStream.Length];
                                    memStream.Read(bytes, 0, (int)memStream.Length);
                                    outStream.Write(bytes, 0, bytes.Length);
                                    memStream.Close();
                                    outStream.Close();
                                    files.Add(thisSaveFileName);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    tmpData = e.Data.GetData(DataFormats.FileDrop);
                    if (tmpData.GetType().IsArray == true)
                    {
                        files = ((string[])tmpData).OfType<string>().ToList();
                    }
                }
                if (files.Count > 0)
                {
                    string isOutlook = "";
                    // The list is replaced by DecryptCipFiles' result before routing.
                    files = ImportHelper.DecryptCipFiles(files);
                    foreach (string oneItem in files)
                    {
                        isOutlook = isOutlook + oneItem + "\u0001";
                    }
                    DependencyObject dep = e.OriginalSource as DependencyObject;
                    if (dep != null)
                    {
                        List<string> formats = e.Data.GetFormats().ToList();
                        var row = Utilities.GetAncestorFromType(dep as DependencyObject, typeof(XamDataTreeNodeControl), true) as XamDataTreeNodeControl;
                        if (row != null)
                        {
                            XamDataTreeNode dNode = row.Node;
                            if (dNode != null)
                            {
                                if (dNode.Data != null)
                                {
                                    string folderSelected = "";
                                    Type itemType = dNode.Data.GetType();
                                    // Only drops onto folder rows are handled; the first file
                                    // decides the route for the whole list.
                                    if (itemType.Equals(typeof(TreeViewList)))
                                    {
                                        TreeViewList thisTreeNode = (TreeViewList)(object)dNode.Data;
                                        folderSelected = thisTreeNode.Path;
                                        string fileFirst = files.First();
                                        TreeViewHelper.DropFilesList thisList = new TreeViewHelper.DropFilesList();
                                        thisList.FolderPath = folderSelected;
                                        thisList.FileList = files;

                                        // For a player whose TitleCheck is empty or the fixed
                                        // value, sclip and .enc drops are refused and PlayerDnDAbo
                                        // is sent to the host.
                                        if (fileFirst.ToLower().IndexOf("\\sclip_") > -1 || fileFirst.ToLower().EndsWith(".enc"))
                                        {
                                            if (thisTitleCheck == "FNDIVAxmJN4Pjr7tYP0kq7G7wXKE9rfqYQLqAYbsxtI=" || thisTitleCheck == "")
                                            {
                                                if (isPlayer)
                                                {
                                                    e.Handled = true;
                                                    e.Effects = DragDropEffects.None;
                                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.PlayerDnDAbo, filesLast);
                                                }
                                            }
                                        }
                                        if ((int)e.Effects != (int)DragDropEffects.None)
                                        {
                                            // Any path containing "\sclip" selects the target node
                                            // and goes to ImportSclipDragDrop.
                                            if (fileFirst.ToLower().IndexOf("\\sclip") > -1)
                                            {
                                                dNode.IsActive = true;
                                                dNode.IsSelected = true;
                                                filesLast = thisList;
                                                OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.ImportSclipDragDrop, filesLast);
                                                return;
                                            }
                                            // The extension is taken after one ".enc" is cut off:
                                            // "letter.pdf.enc" gives ".pdf"; a file without a dot
                                            // gets no extension and nothing is sent.
                                            string strExtension = fileFirst;
                                            if (strExtension.ToLower().EndsWith(".enc"))
                                            {
                                                strExtension = strExtension.Substring(0, strExtension.Length - 4);
                                            }
                                            int dotPosition = strExtension.LastIndexOf('.');
                                            strExtension = dotPosition > -1 ? strExtension.Substring(strExtension.LastIndexOf(".")).ToLower() : "";
                                            if (strExtension != "")
                                            {
                                                // Extensions in strArrAllowedDropExtensions go to
                                                // the document folder; a remaining ".enc" shows a
                                                // message between FolderCheckDisabled and a check on
                                                // the answer; all others go to StandardDragDrop with
                                                // the extension set.
                                                if (TreeViewHelper.strArrAllowedDropExtensions.Contains(strExtension))
                                                {
                                                    filesLast = thisList;
                                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.ToDocumentFolder, filesLast);
                                                    return;
                                                }
                                                if (strExtension == ".enc")
                                                {
                                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.FolderCheckDisabled, filesLast);
                                                    MessageDialog msgError = new MessageDialog();
                                                    msgError.ShowMessage(RalviDor.Localization.ucWFTree.Messages_DragDrop_NoEnc, null, false, MessageDialog.MessageIcon.Information);
                                                    msgError = null;
                                                    if (filesLast.ToString() == "1")
                                                    {
                                                        OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.FolderCheckEnabled, filesLast);
                                                        return;
                                                    }
                                                }
                                                else
                                                {
                                                    thisList.FileExtension = strExtension;
                                                    filesLast = thisList;
                                                    OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.StandardDragDrop, filesLast);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drag over the tree: scrolls near the edges and decides the allowed effect, which Drop
        /// later reads. Only folder rows accept files, never the folder a file already lies in.
        /// </summary>
        private void FolderTree_DragOver(object sender, DragEventArgs e)
        {
            #region DROP SCROLLING
            var tmpScroller = scrollViewer;
            var upTriggerMargin = 25;
            var downTriggerMargin = 25;
            var speed = 8;
            Point p = e.GetPosition(tmpScroller);
            // Within 25 pixels of the top or bottom of scrollViewer, each DragOver event scrolls
            // by 8 pixels.
            if (p.Y < upTriggerMargin)
            {
                tmpScroller.ScrollToVerticalOffset(tmpScroller.VerticalOffset - speed);
            }
            else if (p.Y > (tmpScroller.ActualHeight - downTriggerMargin))
            {
                tmpScroller.ScrollToVerticalOffset(tmpScroller.VerticalOffset + speed);
            }
            #endregion
            if ((int)e.Effects == (int)DragDropEffects.None)
                return;
            // Starts from None and only the accepted case below sets Copy.
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.StringFormat) || e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                FolderTree.Focus();
                List<string> files = new List<string>();
                if (!e.Data.GetDataPresent("FileGroupDescriptor"))
                {
                    object tmpData = e.Data.GetData(DataFormats.FileDrop);
                    if (tmpData != null && tmpData.GetType().IsArray == true)
                    {
                        files = ((string[])tmpData).OfType<string>().ToList();
                    }
                }
                else
                {
                    try
                    {
                        OutlookDataObject dataObject = new OutlookDataObject(e.Data);
                        {
                            System.Collections.Specialized.StringCollection propFiles = new System.Collections.Specialized.StringCollection();
                            string[] fileNames = (string[])dataObject.GetData("FileGroupDescriptor");
                            if (fileNames.Count() > 0)
                            {
                                // Virtual files are not written yet; their future paths in the
                                // DragDrop folder stand in for the file list.
                                foreach (string fileName in fileNames)
                                {
                                    string saveFilepath = Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", "DragDrop");
                                    string thisSaveFileName = Path.Combine(saveFilepath, fileName);
                                    files.Add(thisSaveFileName);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (files.Count > 0)
                {
                    DependencyObject dep = e.OriginalSource as DependencyObject;
                    if (dep != null)
                    {
                        List<string> formats = e.Data.GetFormats().ToList();
                        var row = Utilities.GetAncestorFromType(dep as DependencyObject, typeof(XamDataTreeNodeControl), true) as XamDataTreeNodeControl;
                        if (row != null)
                        {
                            XamDataTreeNode dNode = row.Node;
                            if (dNode != null)
                            {
                                if (dNode.Data != null)
                                {
                                    object tmpData = null;
                                    List<string> statDropContent = new List<string>();
                                    if (e.Data.GetDataPresent(DataFormats.StringFormat) == true)
                                    {
                                        tmpData = e.Data.GetData(DataFormats.StringFormat);
                                        if (tmpData.ToString().IndexOf("##") > -1)
                                        {
                                            statDropContent = Regex.Split(tmpData.ToString(), "##").ToList();
                                            statDropContent.Remove(statDropContent.Last());
                                        }
                                    }
                                    string folderSelected = "";
                                    Type itemType = dNode.Data.GetType();
                                    if (itemType.Equals(typeof(TreeViewList)))
                                    {
                                        TreeViewList thisTreeNode = (TreeViewList)(object)dNode.Data;
                                        folderSelected = thisTreeNode.Path;
                                        string fileFirst = files.First();
                                        string fileToTest = fileFirst;
                                        // For a "##" text drop the first piece is tested, and text
                                        // after "++" is taken as its path.
                                        if (statDropContent.Count > 0)
                                        {
                                            fileToTest = statDropContent.First();
                                        }
                                        string check = fileToTest.IndexOf("++") > -1 ? fileToTest.Substring(fileToTest.IndexOf("++") + "++".Length) : fileToTest;
                                        // The folder part of the tested path (up to its last
                                        // backslash, lowercased) must differ from the target
                                        // folder, so "X:\Base\U1\a.wav" cannot be dropped on
                                        // "X:\Base\U1".
                                        if (check.ToLower().Substring(0, check.LastIndexOf(@"\")) != folderSelected.ToLower())
                                        {
                                            // For a target without a user image, a file with an
                                            // extension and without "@@9$" is refused when its
                                            // extension (after cutting one ".enc") is in the
                                            // allowed list and copied otherwise; every other file
                                            // is copied.
                                            if (fileFirst.IndexOf(".") > -1 && fileFirst.Length > 4 && fileFirst.IndexOf("@@9$") == -1 && thisTreeNode.UserImagePath == null)
                                            {
                                                string strCheckExtension = fileFirst;
                                                if (strCheckExtension.ToLower().EndsWith(".enc"))
                                                {
                                                    strCheckExtension = strCheckExtension.Substring(0, strCheckExtension.Length - 4);
                                                }
                                                strCheckExtension = strCheckExtension.Substring(strCheckExtension.LastIndexOf("."));
                                                if (TreeViewHelper.strArrAllowedDropExtensions.Contains(strCheckExtension))
                                                {
                                                    e.Handled = true;
                                                    e.Effects = DragDropEffects.None;
                                                }
                                                else
                                                {
                                                    e.Effects = DragDropEffects.Copy;
                                                }
                                            }
                                            else
                                            {
                                                e.Effects = DragDropEffects.Copy;
                                            }
                                        }
                                        else
                                        {
                                            e.Handled = true;
                                            e.Effects = DragDropEffects.None;
                                        }
                                    }
                                    else
                                    {
                                        e.Handled = true;
                                        e.Effects = DragDropEffects.None;
                                    }
                                }
                                else
                                {
                                    e.Handled = true;
                                    e.Effects = DragDropEffects.None;
                                }
                            }
                            else
                            {
                                e.Handled = true;
                                e.Effects = DragDropEffects.None;
                            }
                        }
                        else
                        {
                            e.Handled = true;
                            e.Effects = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        e.Handled = true;
                        e.Effects = DragDropEffects.None;
                    }
                }
                else
                {
                    e.Handled = true;
                    e.Effects = DragDropEffects.None;
                }
            }
            else
            {
                e.Handled = true;
                e.Effects = DragDropEffects.None;
            }
        }
        #endregion

        #region START_FLOW_MANAGER
        /// <summary>
        /// Starts the dpb helper executable hidden, without shell execute, when it exists beside
        /// the application, NetBasePath\_routes holds at least one *.rt file and no process with
        /// that name is running.
        /// </summary>
        internal static void StartTorsaLioManager()
        {
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb", "TorsaLio Manager.exe")))
            {
                string stBase = Path.Combine(ValreRiaIni.NetBasePath, "_routes");
                bool hasRoutes = false;
                if (Directory.Exists(stBase))
                {
                    string[] files = Directory.GetFiles(stBase, "*.rt");
                    hasRoutes = files.ToList().Count > 0;
                }
                if (hasRoutes == true)
                {
                    Process[] pname = Process.GetProcessesByName("TorsaLio Manager");
                    if (pname.Length == 0)
                    {
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                        startInfo.CreateNoWindow = false;
                        startInfo.UseShellExecute = false;
                        startInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb", "TorsaLio Manager.exe");
                        startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        Process.Start(startInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes route.flg and RouteEditor.flg under NetBasePath\_routes when present; no process
        /// is ended here.
        /// </summary>
        internal static void KillTorsaLioManager()
        {
            string strFlagFilePath = Path.Combine(ValreRiaIni.NetBasePath, "_routes", "route.flg");
            if (FileSystemHelper.FastFileExists(strFlagFilePath, 2000))
            {
                File.Delete(strFlagFilePath);
            }
            strFlagFilePath = Path.Combine(ValreRiaIni.NetBasePath, "_routes", "RouteEditor.flg");
            if (FileSystemHelper.FastFileExists(strFlagFilePath, 2000))
            {
                File.Delete(strFlagFilePath);
            }
        }
        #endregion
        #endregion
        #endregion

        #region AUTO_PLAYER / AUTO_RECORDER

        private void FolderTree_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Auto-write button: the Tag holds the folder path. When Dragon.DragonInstallation()
        /// returns true, clears the first row flagged "1", then switches the clicked folder to the
        /// opposite of its previous state and updates ValreRiaIni and StatusChangeEvents.
        /// </summary>
        private void BGSRAuto_Click(object sender, RoutedEventArgs e)
        {
            Button thisButton = (Button)sender;
            if (Dragon.DragonInstallation())
            {
                IEnumerable<TreeViewList> result = from s in treeViewList where s.Path.ToLower() == thisButton.Tag.ToString().ToLower() select s;
                if (result.Count() > 0)
                {
                    string isAutoWrite = result.First().IsAutoWrite;
                    foreach (TreeViewList item in treeViewList)
                    {
                        if (item.IsAutoWrite == "1")
                        {
                            item.IsAutoWrite = "0";
                            break;
                        }
                    }
                    // Switching off clears the saved folder and SetAutoDG; switching on stores the
                    // folder, sets SetAutoDG and asks the host to activate via
                    // AutoDragonAktivieren.
                    if (isAutoWrite == "1")
                    {
                        result.First().IsAutoWrite = "0";
                        ValreRiaIni.AutoWriteOneUser = "";
                        ValreRiaIni.SetAutoDG = false;
                        StatusChangeEvents.componentName = "TreeView";
                        StatusChangeEvents.AutoWriteStatus = false;
                    }
                    else
                    {
                        result.First().IsAutoWrite = "1";
                        ValreRiaIni.AutoWriteOneUser = thisButton.Tag.ToString();
                        ValreRiaIni.SetAutoDG = true;
                        StatusChangeEvents.componentName = "TreeView";
                        StatusChangeEvents.AutoWriteStatus = true;
                        OnProcessingKey(TreeViewHelper.ProcessingWFTreeKeys.AutoDragonAktivieren, "");
                    }
                }
            }
        }

        /// <summary>
        /// VMode sync button: the Tag path becomes the favorite and only that row is marked. An
        /// empty Tag makes the first own-user row the favorite, and later rows then compare against
        /// its path.
        /// </summary>
        private void VModeSyncFolder_Click(object sender, RoutedEventArgs e)
        {
            string selectedFolder = (sender as Button).Tag.ToString();
            ValreRiaIni.FavoriteVModeFolder = selectedFolder;
            foreach (TreeViewList item in treeViewList)
            {
                item.SelectedVModeSyncFolder = false;
                if (item.Path.ToLower() == selectedFolder.ToLower() && !string.IsNullOrEmpty(selectedFolder))
                {
                    item.SelectedVModeSyncFolder = true;
                }
                else if (string.IsNullOrEmpty(selectedFolder) && item.IsOwnUser)
                {
                    ValreRiaIni.FavoriteVModeFolder = item.Path;
                    selectedFolder = item.Path;
                    item.SelectedVModeSyncFolder = true;
                }
            }
        }

        /// <summary>
        /// Shows the folder header once a folder row with statistics is initialized while the
        /// header is still collapsed.
        /// </summary>
        private void FolderTree_InitializeNode(object sender, InitializeNodeEventArgs e)
        {
            if (FolderTree.Nodes.Count > 0 && borderHeaderFolderName.Visibility == Visibility.Collapsed && e.Node.Data != null)
            {
                Type itemType = e.Node.Data.GetType();
                if (itemType.Equals(typeof(TreeViewList)))
                {
                    TreeViewList thisData = (TreeViewList)(object)e.Node.Data;
                    if (thisData.FolderStatistics != null)
                    {
                        borderHeaderFolderName.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        #endregion

        #region CONVERTER
        /// <summary>
        /// Turns null or empty text into ""; any other value passes through unchanged.
        /// </summary>
        public class NullConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null || value.ToString() == string.Empty)
                {
                    return "";
                }
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// True unless the value is "stop" in any case; the value must be a string, and converting
        /// back is not allowed.
        /// </summary>
        public class IsStopConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ((string)value).ToLower() != "stop";
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
            }
        }

        /// <summary>
        /// Yields true for null or empty text and false for anything else; converting back yields
        /// null.
        /// </summary>
        public class StringToBool : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                bool isEmpty = true;
                if (value != null && value.ToString() != "")
                {
                    isEmpty = false;
                }
                return isEmpty;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
        }

        /// <summary>
        /// True gives Visible and false Collapsed; back, only Visible gives true, so Hidden also
        /// maps to false.
        /// </summary>
        public class BoolToCollapsedConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (Visibility)value == Visibility.Visible;
            }
        }

        /// <summary>
        /// A PriorityValue is shown as its PriorityName text; any other value passes through
        /// unchanged.
        /// </summary>
        public class MyConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value != null)
                {
                    PriorityValue priority = value as PriorityValue;
                    if (priority != null)
                    {
                        return string.Format("{0}", priority.PriorityName.ToString());
                    }
                }
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
