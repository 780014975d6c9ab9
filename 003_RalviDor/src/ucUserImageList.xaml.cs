/*
 * A WPF user control that shows cards for the entries of the shared collection
 * UserImageListing.userImageListing and reports user actions on them to its host through the
 * ProcessingKey event. Entries are filtered according to the VModus setting and narrowed to a
 * single tree key by ReArrangeImages. After any change to the collection, the list reloads through
 * a 100 ms debounce timer whose callback returns to the UI thread. A 0.2 s dispatcher timer tells
 * single clicks from double clicks, and a card is matched to its entry by comparing the card's Tag
 * with the entry's FolderPath. Drag-over decides whether a drop is allowed, and drop gathers file
 * paths from text, virtual-file (FileGroupDescriptor) or file-drop data before raising DropFiles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static RalviDor.UserImageListHelper;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.IO;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ucUserImageList.xaml
    /// </summary>
    public partial class ucUserImageList : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Debounce delay in milliseconds. Each ListChanged restarts a one-shot wait, so a burst of
        /// changes less than 100 ms apart leads to a single refresh 100 ms after the last change.
        /// </summary>
        private static int VALIDATION_DELAY = 100;
        /// <summary>
        /// The threading timer for that debounce. It fires on a thread-pool thread and is null
        /// whenever no refresh is pending.
        /// </summary>
        private Timer? timer;
        /// <summary>
        /// The last item enumerated from userImages.SelectedItems, which GetSelectedImage hands
        /// back to the host.
        /// </summary>
        private UserImageList selectedImage;

        private string debugName
        {
            get { return "ucUserImageList"; }
            set { _debugName = value; }
        }
        private string _debugName = "";
        /// <summary>
        /// Separates single clicks from double clicks. A first click starts this timer, and
        /// Timer_Tick reports a single click only if no second click arrives within the 0.2 s
        /// interval.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private string thisStackPanelTag;
        /// <summary>
        /// The entry from the latest left click, read by Timer_Tick when it reports the delayed
        /// single click.
        /// </summary>
        private UserImageList? oneUserGlobale = null;

        #region Constructor, Functions
        public ucUserImageList()
        {
            // InitializeComponent must run first, because the refresh writes to the named elements
            // userImages and IsCheckedOnlyOneTree.
            InitializeComponent();
            RefreshUserImageList();

            _timer.Interval = TimeSpan.FromSeconds(0.2);
            _timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Creates the shared collection on first use, subscribes to its changes, and loads the
        /// filtered, tree-narrowed entries into userImages.
        /// </summary>
        internal void RefreshUserImageList()
        {
            if (UserImageListing.userImageListing == null)
            {
                UserImageListing.userImageListing = new BindingList<UserImageList>();
            }
            UserImageListing.userImageListing.ListChanged += UserImageListing_ListChanged;
            IEnumerable<UserImageList>? thisList = null;
            // In VModus, the user's own entries pass only under the localbasepath tree, other
            // users' entries need IsShowImage, and selected entries always pass. Outside VModus,
            // any entry that is own, selected or shown passes.
            if (ValreRiaIni.VModus)
            {
                thisList = UserImageListing.userImageListing.Where(s => (s.IsOwnUser && s.TreeKey == "localbasepath") || s.IsSelected || (s.IsShowImage && !s.IsOwnUser));
            }
            else
            {
                thisList = UserImageListing.userImageListing.Where(s => s.IsOwnUser || s.IsSelected || s.IsShowImage);
            }
            // The filter is lazy, but ReArrangeImages returns a built List, so the bound source
            // does not re-run the query against the live collection.
            thisList = ReArrangeImages(thisList);
            userImages.ItemsSource = thisList;
        }

        /// <summary>
        /// Keeps entries of only one tree key. It picks localbasepath when VModus is on, at least
        /// one such entry exists and the two base paths differ; otherwise netbasepath; otherwise
        /// nothing, which gives an empty list. IsCheckedOnlyOneTree stays checked unless the local
        /// tree was chosen.
        /// </summary>
        private IEnumerable<UserImageList> ReArrangeImages(IEnumerable<UserImageList>? thisList)
        {
            IsCheckedOnlyOneTree.IsChecked = true;
            string lBP = ValreRiaIni.LocalBasePath;
            string nBP = ValreRiaIni.NetBasePath;
            // One trailing backslash is cut before the comparison, so C:\data\ and C:\data count
            // as the same base path, which leads to the netbasepath branch.
            lBP = lBP.EndsWith("\\") ? lBP.Substring(0, lBP.Length - 1) : lBP;
            nBP = nBP.EndsWith("\\") ? nBP.Substring(0, nBP.Length - 1) : nBP;
            List<UserImageList> shownTreeImages = new List<UserImageList>();
            if ((thisList.ToList().Find(s => s.TreeKey == "localbasepath") != null) && ValreRiaIni.VModus && lBP != nBP)
            {
                shownTreeImages.AddRange(thisList.Where(s => s.TreeKey == "localbasepath").ToList());
                IsCheckedOnlyOneTree.IsChecked = false;
            }
            else if (thisList.ToList().Find(s => s.TreeKey == "netbasepath") != null)
            {
                shownTreeImages.AddRange(thisList.Where(s => s.TreeKey == "netbasepath").ToList());
            }
            return shownTreeImages;
        }

        /// <summary>
        /// Each change disposes any pending timer and starts a new one, and this restart is what
        /// debounces the refresh.
        /// </summary>
        private void UserImageListing_ListChanged(object? sender, ListChangedEventArgs e)
        {
            DisposeTimer();
            timer = new Timer(TimerElapsed, null, VALIDATION_DELAY, VALIDATION_DELAY);
        }
        /// <summary>
        /// Runs on a thread-pool thread. Dispatcher.Invoke waits until the refresh has run on the
        /// UI thread, which setting ItemsSource requires. Disposing afterwards stops the periodic
        /// timer from firing again every 100 ms.
        /// </summary>
        private void TimerElapsed(object? obj)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                RefreshSourceItems();
            }));
            DisposeTimer();
        }

        private void DisposeTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Applies the same filter and narrowing as RefreshUserImageList but neither creates the
        /// collection nor subscribes again, so repeated change notifications add no further
        /// handlers.
        /// </summary>
        private void RefreshSourceItems()
        {
            IEnumerable<UserImageList>? thisList = null;
            if (ValreRiaIni.VModus)
            {
                thisList = UserImageListing.userImageListing.Where(s => (s.IsOwnUser && s.TreeKey == "localbasepath") || s.IsSelected || (s.IsShowImage && !s.IsOwnUser));
            }
            else
            {
                thisList = UserImageListing.userImageListing.Where(s => s.IsOwnUser || s.IsSelected || s.IsShowImage);
            }
            thisList = ReArrangeImages(thisList);
            userImages.ItemsSource = thisList;
        }

        /// <summary>
        /// Entry point for the host: keyOption chooses the action. For the Get options, optionValue
        /// carries the result back; other options leave it unchanged, and unknown options do
        /// nothing.
        /// </summary>
        public void SetSpecificFunctions(UserImageListFunctions keyOption, ref object? optionValue)
        {
            switch (keyOption)
            {
                case UserImageListFunctions.RepaintView:
                    {
                        // RepaintView only makes the control visible; it does not reload the list.
                        this.Visibility = Visibility.Visible;
                        break;
                    }
                case UserImageListFunctions.RefreshUserImageList:
                    {
                        RefreshUserImageList();
                        break;
                    }
                case UserImageListFunctions.GetSelectedImage:
                    {
                        optionValue = selectedImage;
                        break;
                    }
                case UserImageListFunctions.GetAllImagesData:
                    {
                        // Blocks the calling thread, polling every 100 ms, until
                        // UserImageListing.waitRefresh is false. It then hands back the shared
                        // collection itself rather than the filtered view.
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificFunctions: GetAllImagesData", "Wait", false);
                        while (UserImageListing.waitRefresh) Thread.Sleep(100);
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificFunctions: GetAllImagesData", "Read Count: " + UserImageListing.userImageListing.Count().ToString(), false);
                        optionValue = UserImageListing.userImageListing;
                        break;
                    }
                case UserImageListFunctions.GetDocumentPath:
                    {
                        string documentAllPath = "";
                        foreach (UserImageList x in UserImageListing.userImageListing)
                        {
                            documentAllPath = documentAllPath + "#+#" + x.UserName + "#@#" + Path.Combine(x.FolderPath, "dokumente");
                        }
                        optionValue = documentAllPath;
                        break;
                    }
                default: break;
            }
        }
        #endregion

        #region formevents
        public event ProcessingUserImageListKeyDel? ProcessingKey;
        /// <summary>
        /// Returns the handler's result, or null when nobody has subscribed. With several
        /// subscribers, only the last one's result comes back.
        /// </summary>
        protected object? OnProcessingKey(ProcessingUserImageListKeys processKey, object? keyValue)
        {
            return ProcessingKey?.Invoke(processKey, keyValue);
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
        #endregion

        #region Graph Events
        /// <summary>
        /// Marks every currently selected item as selected, which also keeps it in the display
        /// filter, and leaves selectedImage at the last item enumerated.
        /// </summary>
        private void userImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (UserImageList item in userImages.SelectedItems)
            {
                item.IsSelected = true;
                selectedImage = item;
            }
        }


        /// <summary>
        /// Reached only when no double click stopped the timer within 0.2 s. Stopping the timer
        /// first makes each tick a one-shot report.
        /// </summary>
        private void Timer_Tick(object? sender, EventArgs e)
        {
            _timer.Stop();
            OnProcessingKey(ProcessingUserImageListKeys.MouseLeftButtonClick, oneUserGlobale);
        }

        /// <summary>
        /// Finds the card's entry by comparing the StackPanel's Tag with FolderPath, ignoring case,
        /// and takes the first match.
        /// </summary>
        private void userCard_MouseLeftButtonDown(object? sender, MouseButtonEventArgs e)
        {
            var thisStackPanel = sender as StackPanel;
            if (thisStackPanel != null && thisStackPanel.Tag != null)
            {
                thisStackPanelTag = thisStackPanel.Tag.ToString();
                var thisUser = UserImageListing.userImageListing.Where(s => thisStackPanel.Tag.ToString().ToLower() == s.FolderPath.ToLower());
                if (thisUser != null)
                {
                    var sO = thisUser.First();
                    oneUserGlobale = sO;
                    // A double click cancels the pending single click. Own entries are reported as
                    // MouseButtonDoubleClick, while other users' entries are reported as a plain
                    // left click.
                    if (e.ClickCount == 2)
                    {
                        _timer.Stop();
                        if (sO.IsOwnUser)
                        {
                            OnProcessingKey(ProcessingUserImageListKeys.MouseButtonDoubleClick, sO);
                        }
                        else
                        {
                            OnProcessingKey(ProcessingUserImageListKeys.MouseLeftButtonClick, sO);
                        }
                    }
                    else
                    {
                        // On a first click, the report waits for Timer_Tick, so a following second
                        // click can replace it.
                        _timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// A right-button press is reported at once, with no single/double-click delay, and the
        /// card's Tag is stored in thisStackPanelTag.
        /// </summary>
        private void userCard_MouseRightButtonDown(object? sender, MouseButtonEventArgs e)
        {
            var thisStackPanel = sender as StackPanel;
            if (thisStackPanel != null && thisStackPanel.Tag != null)
            {
                thisStackPanelTag = thisStackPanel.Tag.ToString();
                var thisUser = UserImageListing.userImageListing.Where(s => thisStackPanel.Tag.ToString().ToLower() == s.FolderPath.ToLower());
                if (thisUser != null)
                {
                    var sO = thisUser.First();
                    OnProcessingKey(ProcessingUserImageListKeys.MouseRightButtonClick, sO);
                }
            }
        }

        /// <summary>
        /// The button-up handlers find the card's entry the same way as the press handlers but do
        /// not store its Tag in thisStackPanelTag.
        /// </summary>
        private void userCard_MouseRightButtonUp(object? sender, MouseButtonEventArgs e)
        {
            var thisStackPanel = sender as StackPanel;
            if (thisStackPanel != null && thisStackPanel.Tag != null)
            {
                var thisUser = UserImageListing.userImageListing.Where(s => thisStackPanel.Tag.ToString().ToLower() == s.FolderPath.ToLower());
                if (thisUser != null)
                {
                    var sO = thisUser.First();
                    OnProcessingKey(ProcessingUserImageListKeys.MouseRightButtonUp, sO);
                }
            }
        }

        /// <summary>
        /// Reports the left-button release right away, independent of the click timer that the
        /// press may have started.
        /// </summary>
        private void userCard_MouseLeftButtonUp(object? sender, MouseButtonEventArgs e)
        {
            var thisStackPanel = sender as StackPanel;
            if (thisStackPanel != null && thisStackPanel.Tag != null)
            {
                var thisUser = UserImageListing.userImageListing.Where(s => thisStackPanel.Tag.ToString().ToLower() == s.FolderPath.ToLower());
                if (thisUser != null)
                {
                    var sO = thisUser.First();
                    OnProcessingKey(ProcessingUserImageListKeys.MouseLeftButtonUp, sO);
                }
            }
        }

        /// <summary>
        /// Decides the drop effect while dragging over a card. It starts from None and switches to
        /// Copy only when at least one file path is found and the dragged file is not already in
        /// the card's folder. Every other outcome marks the event handled and leaves the effect at
        /// None.
        /// </summary>
        private void userCard_DragOver(object? sender, DragEventArgs e)
        {
            // If the effect is already None, the event is left untouched.
            if (e.Effects != DragDropEffects.None)
            {
                e.Effects = DragDropEffects.None;
                if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.StringFormat) || e.Data.GetDataPresent("FileGroupDescriptor"))
                {
                    List<string> myFiles = new List<string>();
                    // Without virtual files, the paths come from FileDrop. A drag that carries
                    // only text gets null here, leaves myFiles empty and is refused.
                    if (!e.Data.GetDataPresent("FileGroupDescriptor"))
                    {
                        var myObject = e.Data.GetData(DataFormats.FileDrop);
                        var type = myObject?.GetType();
                        if (type != null && type.IsArray)
                        {
                            myFiles = ((string[])myObject).ToList();
                        }
                    }
                    else
                    {
                        // Here virtual files are only mapped to target paths under
                        // LocalBasePath\_cloud\DragDrop; nothing is written until the drop. Names
                        // that GetDragDropFilePath rejects are skipped, and any exception leaves
                        // the list as collected so far.
                        try
                        {
                            OutlookDataObject dataObject = new OutlookDataObject(e.Data);
                            StringCollection attachments = new StringCollection();
                            string[] FileGroupDescriptor = ((string[])dataObject.GetData("FileGroupDescriptor"));
                            if (FileGroupDescriptor.Count() > 0)
                            {
                                foreach (string fileDecriptor in FileGroupDescriptor)
                                {
                                    string myTempPath = Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", "DragDrop");
                                    string? path = GetDragDropFilePath(myTempPath, fileDecriptor);
                                    if (path == null)
                                    {
                                        continue;
                                    }
                                    myFiles.Add(path);
                                }
                            }
                        }
                        catch (Exception)
                        { }
                    }
                    if (myFiles.Count > 0)
                    {
                        DependencyObject parent = e.OriginalSource as DependencyObject;
                        if (parent != null)
                        {
                            var myFormats = e.Data.GetFormats().ToList();
                            var parentasStack = parent as StackPanel;
                            if (parentasStack != null)
                            {
                                if (parentasStack.Tag != null)
                                {
                                    object myObject2 = null;
                                    List<string> strDragSourceFiles = new List<string>();
                                    if (e.Data.GetDataPresent(DataFormats.StringFormat))
                                    {
                                        myObject2 = e.Data.GetData(DataFormats.StringFormat);
                                        // Text containing ## is read as a list of source paths,
                                        // each ended by ##. For a##b## the split gives a, b and an
                                        // empty tail, and the tail is removed.
                                        if (myObject2.ToString().IndexOf("##") > -1)
                                        {
                                            strDragSourceFiles = Regex.Split(myObject2.ToString(), "##").ToList();
                                            strDragSourceFiles.Remove(strDragSourceFiles.Last());
                                        }
                                    }
                                    string target = "";
                                    target = parentasStack.Tag.ToString();
                                    string file = myFiles.First();
                                    string sf = file;
                                    if (strDragSourceFiles.Count > 0)
                                    {
                                        sf = strDragSourceFiles.First();
                                    }
                                    string inDesktop = sf.IndexOf("++") > -1 ? sf.Substring(sf.IndexOf("++") + 2) : sf;
                                    if (inDesktop.ToLower().Substring(0, inDesktop.LastIndexOf("\\")) != target.ToLower())
                                    {
                                        e.Effects = DragDropEffects.Copy;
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
            }
        }

        /// <summary>
        /// Collects the dropped paths. When the drop lands on a StackPanel that has a Tag, it
        /// raises DropFiles with a DropFilesList holding those paths, the Tag as the target folder
        /// and the ToolTip text as the user name. Sources are tried in a fixed order: ##-separated
        /// text, then virtual files, then FileDrop.
        /// </summary>
        private void userCard_Drop(object? sender, DragEventArgs e)
        {
            if (e.Effects != DragDropEffects.None)
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.StringFormat) || e.Data.GetDataPresent("FileGroupDescriptor"))
                {
                    string SystemTitle = ValreRiaIni.TitleCheck;
                    object? myObject3 = "";
                    object myObject = null;
                    List<string> myFiles = new List<string>();
                    // Text takes priority. Because of the else-if chain, plain text without ##
                    // leaves myFiles empty and no other format is read, so such a drop does
                    // nothing.
                    if (e.Data.GetDataPresent(DataFormats.StringFormat))
                    {
                        myObject = e.Data.GetData(DataFormats.StringFormat);
                        if (myObject.ToString().IndexOf("##") > -1)
                        {
                            myFiles = Regex.Split(myObject.ToString(), "##").ToList();
                            myFiles.Remove(myFiles.Last());
                        }
                    }
                    else if (e.Data.GetDataPresent("FileGroupDescriptor"))
                    {
                        try
                        {
                            OutlookDataObject dataObject = new OutlookDataObject(e.Data);
                            StringCollection attachments = new StringCollection();
                            string[] FileGroupDescriptor = ((string[])dataObject.GetData("FileGroupDescriptor"));
                            if (FileGroupDescriptor.Count() > 0)
                            {
                                // Virtual files are actually written here, into the same folder
                                // and under the same names that DragOver computed.
                                string myTempPath = Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", "DragDrop");
                                if (!Directory.Exists(myTempPath))
                                {
                                    Directory.CreateDirectory(myTempPath);
                                }
                                // FileContents streams are paired with descriptors by index, so
                                // the i-th name receives the i-th stream.
                                MemoryStream[] Filecontent = ((MemoryStream[])dataObject.GetData("FileContents"));
                                for (int fileCount = 0; FileGroupDescriptor.Length > fileCount; fileCount++)
                                {
                                    string? path = GetDragDropFilePath(myTempPath, FileGroupDescriptor[fileCount]);
                                    if (path == null)
                                    {
                                        continue;
                                    }
                                    MemoryStream fileStream = Filecontent[fileCount];
                                    // An existing file is deleted only when it is not locked, and
                                    // FileMode.Create then overwrites it. Any exception ends the
                                    // loop quietly, and files written before it are still passed
                                    // on.
                                    if (File.Exists(path) && !GridViewHelper.IsFileLocked(path))
                                    {
                                        File.Delete(path);
                                    }
                                    using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                                    {
                                        byte[] fileBytes = new byte[fileStream.Length];
                                        fileStream.Read(fileBytes, 0, (int)fileStream.Length);
                                        fs.Write(fileBytes, 0, fileBytes.Length);
                                        fileStream.Close();
                                        fs.Close();
                                        myFiles.Add(path);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        { }
                    }
                    else
                    {
                        myObject = e.Data.GetData(DataFormats.FileDrop);
                        var type = myObject.GetType();
                        if (type.IsArray)
                        {
                            myFiles = ((string[])myObject).ToList();
                        }
                    }
                    if (myFiles.Count > 0)
                    {
                        string filesTemp = "";
                        // The paths pass through ImportHelper.DecryptCipFiles, so the host
                        // receives that helper's result rather than the raw dropped paths.
                        myFiles = ImportHelper.DecryptCipFiles(myFiles);
                        foreach (string z in myFiles) { filesTemp = filesTemp + z + "\u0001"; }
                        DependencyObject parent = e.OriginalSource as DependencyObject;
                        if (parent != null)
                        {
                            var myFormats = e.Data.GetFormats().ToList();
                            var parentasStack = parent as StackPanel;
                            if (parentasStack != null)
                            {
                                if (parentasStack.Tag != null)
                                {
                                    string target = "";
                                    string userName = "";
                                    // The card's ToolTip text serves as the user name; without a
                                    // ToolTip, the name stays empty.
                                    if (parentasStack.ToolTip != null)
                                    {
                                        userName = parentasStack.ToolTip.ToString();
                                    }
                                    target = parentasStack.Tag.ToString();
                                    string file = myFiles.First();
                                    var dropFilesList = new DropFilesList();
                                    dropFilesList.FolderPath = target;
                                    dropFilesList.FileList = myFiles;
                                    dropFilesList.UserName = userName;
                                    myObject3 = dropFilesList;
                                    OnProcessingKey(ProcessingUserImageListKeys.DropFiles, myObject3);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// A Preview event tunnels down to the list before the cards' bubbling mouse handlers run,
        /// so the host receives GotFocus ahead of any click report.
        /// </summary>
        private void userImages_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _ = OnProcessingKey(ProcessingUserImageListKeys.GotFocus, null);
        }

        /// <summary>
        /// Maps a virtual-file name to a path inside folder, or returns null when the name cannot
        /// stay there. Path.GetFileName drops directory parts, so ..\..\x.txt becomes x.txt, and
        /// names that are null, empty, . or .. are rejected. The full path must start with the
        /// folder plus a separator, so a name never reaches a sibling folder such as DragDrop2.
        /// </summary>
        private static string? GetDragDropFilePath(string folder, string fileName)
        {
            string name = Path.GetFileName(fileName ?? "");
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
            {
                return null;
            }
            string path = Path.Combine(folder, name);
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return path;
        }
    }
}
