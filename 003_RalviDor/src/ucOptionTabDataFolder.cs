/*
 * A WPF options tab that shows the local and net data base folders, lets the user pick new ones,
 * and lists the subfolders of each base as checkboxes that decide which folders
 * DontShowFoldersHandler hides. Two root checkboxes switch V-mode (local column) and
 * ShowWithNetPath (net column); turning them on or off rewrites the net path settings in
 * ValreRiaIni through ChangeLocalNetPath. Every change is reported to the host through the
 * ProcessingKey event, and bursts of refresh requests are collapsed by a 3-second DispatcherTimer.
 * The SavingEnabled flag is cleared around programmatic IsChecked changes so the checkbox handlers
 * ignore them, and it reads false until the control is loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace RalviDor {
    public partial class ucOptionTabDataFolder : UserControl, System.ComponentModel.INotifyPropertyChanged {

        #region Anbindung Uste-Funktion

        /// <summary>
        /// Host callback that receives every setting change from this tab; OnProcessingKey invokes
        /// it and returns its result.
        /// </summary>
        public event ProcessingKeyDel ProcessingKey;

        #endregion

        #region Debugging

        private string _debugName = "";

        /// <summary>
        /// The getter ignores the backing field and always yields the fixed class name, which every
        /// DebugFile call uses as its source.
        /// </summary>
        private string debugName {
            get { return "ucOptionTabDataFolder"; }
            set { _debugName = value; }
        }

        #endregion

        #region Variablen

        private bool _savingEnabled = true;
        /// <summary>
        /// Guard checked first by every checkbox handler: false while code sets checkboxes itself
        /// and also before the control is loaded, so IsChecked changes made during XAML setup never
        /// persist anything.
        /// </summary>
        private bool SavingEnabled {
            get { return _savingEnabled && this.IsLoaded; }
            set { _savingEnabled = value; }
        }

        private int? _parentWindowHandle;
        /// <summary>
        /// Fetched from Helper on first read and cached in the nullable field, so later folder
        /// dialogs and message boxes reuse the same owner handle.
        /// </summary>
        private int parentWindowHandle {
            get { return (_parentWindowHandle ?? (_parentWindowHandle = Helper.GetWindowHandle(this))).Value; }
            set { _parentWindowHandle = value; }
        }

        #endregion

        #region Allgemeine und Initialisierungsfunktionen

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Drives deferred refreshes: RefreshControls starts it, and RefreshTimerTick stops it
        /// after one PerformRefresh.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer refreshTimer = new System.Windows.Threading.DispatcherTimer() { Interval = TimeSpan.FromSeconds(3) };

        /// <summary>
        /// Both lists are rebuilt by InitializeSDFFolders; each CheckBox.Tag holds the full path of
        /// its folder, which the hide/show logic relies on.
        /// </summary>
        private List<CheckBox> localCheckboxes = new List<CheckBox>();
        private List<CheckBox> netCheckboxes = new List<CheckBox>();

        public ucOptionTabDataFolder() {
            // The tick handler is attached before InitializeComponent, so the timer is usable as
            // soon as any XAML-wired handler runs.
            refreshTimer.Tick += RefreshTimerTick;
            this.InitializeComponent();
        }

        /// <summary>
        /// Fires once the XAML tree is built; it fills the path texts and both folder lists.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e) {
            InitializeSettings();
        }

        /// <summary>
        /// Reads the folder paths from ValreRiaIni, writes them into the two path text blocks and
        /// rebuilds the folder checkbox lists; the root checkbox handlers call it again after they
        /// change modes.
        /// </summary>
        internal void InitializeSettings() {
            DebugFile.SetDebugText(debugName, 16, "TabDataFolder Initialize", "begin", false);

            string valreRiaLastLocation = ValreRiaIni.NetBasePath;
            string valreRiaNormalLocation = ValreRiaIni.NormalNetBasePath;

            try {
                // Suppresses handler side effects while the checkboxes are rebuilt; the finally
                // block turns saving back on even if a folder step throws.
                SavingEnabled = false;

                this.SetLocalFolderText(ValreRiaIni.LocalBasePath);
                if (string.IsNullOrEmpty(valreRiaNormalLocation) && !DotNetStatic.ArePathsIdentical(valreRiaLastLocation, valreRiaNormalLocation)) {
                    this.SetNetFolderText(valreRiaNormalLocation);
                }
                else {
                    this.SetNetFolderText(valreRiaLastLocation);
                }
                InitializeSDFFolders();
            }
            finally {
                DebugFile.SetDebugText(debugName, 16, "TabDataFolder Initialize", "end finally", false);
                SavingEnabled = true;
            }

            DebugFile.SetDebugText(debugName, 16, "TabDataFolder Initialize", "end", false);

            return;
        }


        /// <summary>
        /// Builds one row per subfolder of the net base (index 0) and the local base (index 1),
        /// then runs the at-least-one rule and the root checkbox sync. A base that does not exist
        /// gets a null entry in paths and an empty column.
        /// </summary>
        private void InitializeSDFFolders() {
            // Subfolders with these names (compared case-insensitively) or starting with an
            // underscore never get a row.
            string[] specialDirs = new string[] { "media", "phrase", "cpw", "de", "de-de", "dpb", "drl", "en", "hilfe", "sound", "backup" };
            // strobjs, paths and the j loop index are parallel arrays: j == 0 is always the net
            // side, j == 1 the local side.
            System.Windows.Controls.UIElementCollection[] strobjs = new[] { stpSDFNet.Children, stpSDFLocal.Children };
            string[] paths = new string[] { ValreRiaIni.NetBasePath, ValreRiaIni.LocalBasePath };
            bool isPlayer = ValreRiaIni.IsPlayer;

            localCheckboxes.Clear();
            netCheckboxes.Clear();

            chkShowAllLocalFolders.ToolTip = Localization.ucOptionTabDataFolder.ToolTipLocalMode;
            chkShowAllNetFolders.ToolTip = Localization.ucOptionTabDataFolder.ToolTipNetMode;

            for (int j = 0; j < paths.Length; j++) {
                var sp = strobjs[j];
                string path = paths[j];

                sp.Clear();

                if (!Directory.Exists(path)) {
                    paths[j] = null;
                    continue;
                }
                // Only the copy in paths gets the trailing backslash, for the root checkbox Tags
                // below; enumeration still uses the original path.
                if (!path.EndsWith("\\", StringComparison.Ordinal)) {
                    paths[j] = path + "\\";
                }

                try {
                    // The hidden-folder entry is read once per base and then checked against every
                    // subfolder.
                    string dontShowToken = DontShowFoldersHandler.Entry;

                    var s = Directory.EnumerateDirectories(path);
                    foreach (var fullpath in s) {
                        // A failure on one subfolder is logged and only that row is skipped; the
                        // outer catch handles errors that stop the whole enumeration.
                        try {
                            string name = Path.GetFileName(fullpath);
                            // The pool folder is left out of the local list only; a net pool
                            // folder still gets a row.
                            if ((j == 0) || ((j == 1) && (name.ToLower() != "pool"))) {
                                if (name.StartsWith("_", StringComparison.Ordinal) || specialDirs.Contains(name, StringComparer.OrdinalIgnoreCase)) {
                                    continue;
                                }

                                bool isVisible = !DontShowFoldersHandler.ContainsIn(fullpath, dontShowToken);

                                // Column 0 is an empty 18-pixel indent, column 1 holds the
                                // checkbox and column 2 the wrapping folder name. The Grid.Tag
                                // "net"/"local" is what ShowDictationFolder_Unchecked uses to find
                                // the side.
                                Grid g = new Grid() { Margin = new Thickness(0, 1.5, 0, 1.5) };
                                g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(18) });
                                g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
                                g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                                g.Tag = j == 0 ? "net" : "local";

                                // When the local root box is off, every local row is shown
                                // unchecked whatever the hidden list says; the mapping step later
                                // adds all of them to the hidden list.
                                if ((chkShowAllLocalFolders.IsChecked == false) && (g.Tag.ToString() == "local")) {
                                    isVisible = false;
                                }

                                // IsChecked is set here before any handler is attached, so
                                // building a row never triggers ShowDictationFolder_Checked.
                                CheckBox check = new CheckBox() {
                                    Margin = new Thickness(0, 0, 5, 0),
                                    Tag = fullpath,
                                    IsChecked = isVisible,
                                    Style = this.FindResource("NewCheckBoxStyle") as Style
                                };
                                Grid.SetColumn(check, 1);
                                // Only net rows and, in local mode, local rows are editable and
                                // wired; otherwise the row is disabled and has no handlers.
                                if (chkShowAllLocalFolders.IsChecked == true || g.Tag.ToString() == "net") {
                                    check.Checked += ShowDictationFolder_Checked;
                                    check.Unchecked += ShowDictationFolder_Unchecked;
                                    check.IsEnabled = true;
                                }
                                else {
                                    check.Checked -= ShowDictationFolder_Checked;
                                    check.Unchecked -= ShowDictationFolder_Unchecked;
                                    check.IsEnabled = false;
                                }

                                TextBlock text = new TextBlock() {
                                    Text = name,
                                    TextWrapping = TextWrapping.Wrap
                                };
                                Grid.SetColumn(text, 2);

                                g.Children.Add(check);
                                g.Children.Add(text);
                                sp.Add(g);

                                if (j == 0) {
                                    netCheckboxes.Add(check);
                                }
                                else {
                                    localCheckboxes.Add(check);
                                }
                            }
                        }
                        catch (Exception exc) {
                            DebugFile.SetDebugText(debugName, 16, "InitializeSDFFolders", exc.GetType().Name + " accessing folder " + path + " (i=" + j + "): " + (exc.HResult != 0 ? "(#" + exc.HResult.ToString("X") + ") " : "") + exc.Message, false);
                        }
                    }
                }
                catch (Exception exc) {
                    DebugFile.SetDebugText(debugName, 16, "InitializeSDFFolders", exc.GetType().Name + " accessing " + path + " (i=" + j + "): " + (exc.HResult != 0 ? "(#" + exc.HResult.ToString("X") + ") " : "") + exc.Message, false);
                }
            }
            // The root checkboxes keep the base paths (with trailing backslash, or null when the
            // folder is missing) in their Tags.
            chkShowAllNetFolders.Tag = paths[0];
            chkShowAllLocalFolders.Tag = paths[1];

            this.SetPathFields();

            // Runs after both lists are complete: SetAtLeastOneCheckboxStatus needs the rows, and
            // ActualizeRootCheckboxes then resets the root boxes from ValreRiaIni with saving off.
            bool atLeastOneSet = SetAtLeastOneCheckboxStatus(true);
            ActualizeRootCheckboxes();
            ActualizeFolderView();

            // Only when a fallback box was checked is the hidden list rewritten from the
            // checkboxes and a refresh requested.
            if (atLeastOneSet) {
                // to be sure
                DontShowFoldersMapFromCheckboxes();
                RefreshControls();
            }
        }

        /// <summary>
        /// In V-mode with a saved net path, the saved path is shown when local and net paths are
        /// identical; otherwise the given path is shown. Trim strips spaces, slashes and whitespace
        /// from both ends, so "D:\Data\" is shown as "D:\Data".
        /// </summary>
        internal void SetNetFolderText(string path) {
            string valreRiaLocalNetLocation = ValreRiaIni.LocalModeNetBasePathSave;

            if (!ValreRiaIni.ShowWithNetPath && ValreRiaIni.VModus && valreRiaLocalNetLocation != "") {
                this.tblNetFolder.Text = DotNetStatic.IsLocalNetPathIdentical ? valreRiaLocalNetLocation.Trim(new char[] { ' ', '\\', '/', '\n', '\r', '\t' }) : path.Trim(new char[] { ' ', '\\', '/', '\n', '\r', '\t' });
            }
            else if (ValreRiaIni.VModus && valreRiaLocalNetLocation != "") {
                this.tblNetFolder.Text = DotNetStatic.IsLocalNetPathIdentical ? valreRiaLocalNetLocation : path.Trim(new char[] { ' ', '\\', '/', '\n', '\r', '\t' });
            }
            else {
                this.tblNetFolder.Text = DotNetStatic.IsLocalNetPathIdentical ? valreRiaLocalNetLocation : path.Trim(new char[] { ' ', '\\', '/', '\n', '\r', '\t' });
            }
        }

        internal void SetLocalFolderText(string path) {
            this.tblLocalFolder.Tag = path.Trim(new char[] { ' ', '\\', '/', '\n', '\r', '\t' });
            if (path.ToLower().IndexOf(Environment.UserName.ToLower()) > -1) {
                this.tblLocalFolder.Text = path.Substring(0, path.ToLower().IndexOf(Environment.UserName.ToLower())).Trim(new char[] { ' ', '\\', '/', '\n', '\r', '\t' });
            }
            else {
                this.tblLocalFolder.Text = path.Trim(new char[] { ' ', '\\', '/', '\n', '\r', '\t' });
            }
        }


        /// <summary>
        /// Fills the column headers and their path tooltips. The net tooltip shows the saved net
        /// path while net paths are hidden, because in that state NetBasePath has been redirected
        /// to the local base.
        /// </summary>
        private void SetPathFields() {
            string localpath = ValreRiaIni.LocalBasePath.Trim(new char[] { '\\' });
            string netpath = ValreRiaIni.NetBasePath.Trim(new char[] { '\\' });

            if (ValreRiaIni.LocalModeNetBasePathSave != "" && !ValreRiaIni.ShowWithNetPath) {
                netpath = ValreRiaIni.LocalModeNetBasePathSave.Trim(new char[] { '\\' });
            }

            LocalText.Text = Localization.ucOptionTabDataFolder.SDFColumnHeaderLocal;
            NetText.Text = Localization.ucOptionTabDataFolder.SDFColumnHeaderNet;

            LocalText.ToolTip = localpath;
            NetText.ToolTip = netpath;

            if (ValreRiaIni.VModus) {
                // In V-mode the net root box can be toggled only when a saved net path exists and
                // DotNetStatic reports it is not identical to the local path; outside V-mode it is
                // always enabled.
                chkShowAllNetFolders.IsEnabled = (!DotNetStatic.IsNetSaveLocalPathIdentical) && ValreRiaIni.LocalModeNetBasePathSave != "";
            }
            else {
                chkShowAllNetFolders.IsEnabled = true;
            }
        }

        /// <summary>
        /// Greys out the net text and hides the net list when local and net base paths are
        /// identical. The empty path passed in that case makes SetNetFolderText show the saved net
        /// path instead.
        /// </summary>
        private void ActualizeFolderView() {
            if (DotNetStatic.IsLocalNetPathIdentical) {
                this.stpSDFNet.Visibility = Visibility.Hidden;
                this.tblNetFolder.IsEnabled = false;
                this.tblNetFolder.Foreground = new SolidColorBrush(Colors.LightGray);
                this.SetNetFolderText(string.Empty);
            }
            else {
                this.stpSDFNet.Visibility = Visibility.Visible;
                this.tblNetFolder.IsEnabled = true;
                this.tblNetFolder.Foreground = new SolidColorBrush(Colors.Blue);
                this.SetNetFolderText(ValreRiaIni.NetBasePath);
            }
        }


        #endregion

        #region Info-Nachrichten

        public string InfoTextDescription { get; set; }
        public string InfoTextHeader { get; set; }

        /// <summary>
        /// Opens the info popup for the clicked info rectangle. An unknown rectangle name leaves
        /// the previous description in place and only updates the header.
        /// </summary>
        private void info_MouseUp(object sender, MouseButtonEventArgs e) {
            e.Handled = true;

            System.Windows.Shapes.Rectangle info = (System.Windows.Shapes.Rectangle)sender;
            this.InfoTextHeader = RalviDor.Localization.OptionViewWPF.TabDirectories;

            switch (info.Name) {
                case "infoLocalFolder":
                    this.InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_LokalerOrdner;
                    break;
                case "infoNetFolder":
                    this.InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_DatenOrdner;
                    break;
                case "infoVMode":
                    this.InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_VMode;
                    break;
            }

            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("InfoTextHeader"));
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("InfoTextDescription"));

            // The control becomes its own DataContext so the popup's bindings read InfoTextHeader
            // and InfoTextDescription from these properties.
            this.DataContext = this;

            this.InfoPoint.IsOpen = true;
        }

        private void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e) {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, e);
            }
        }


        #endregion

        #region Uste call

        /// <summary>
        /// Returns whatever the host handler returns, or null when no handler is attached. The
        /// local copy keeps the null check and the call on the same delegate.
        /// </summary>
        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue) {
            ProcessingKeyDel handler = this.ProcessingKey;
            if (handler != null) {
                return handler(processKey, keyValue);
            }

            return null;
        }

        #endregion

        #region Hilfsfunktionen

        /// <summary>
        /// changes the remote files access path
        /// </summary>
        /// <param name="toLocal">if true, changes to local path, otherwise from local path to remote path</param>
        private void ChangeLocalNetPath(bool toLocal) {
            // Switching to local saves the current net base and typist paths into the
            // LocalMode*Save settings, then points every net-related path at the local base.
            if (toLocal) {
                string localPath = ValreRiaIni.LocalBasePath;
                ValreRiaIni.LocalModeNetBasePathSave = ValreRiaIni.NetBasePath;
                ValreRiaIni.LocalModeNetPathTypistSave = ValreRiaIni.NetTypistPath;
                ValreRiaIni.NormalNetBasePath = localPath;
                ValreRiaIni.DeSyncPath = localPath;
                ValreRiaIni.StandardDNMobilePath = localPath;
                ValreRiaIni.NetBasePath = localPath;
                ValreRiaIni.NetTypistPath = ValreRiaIni.LocalTypistPath;
            }
            else {
                // Restoring happens only when a saved net path exists and differs from the local
                // base, ignoring case; otherwise the paths stay as they are. The saved value is
                // kept after restoring.
                if (ValreRiaIni.LocalModeNetBasePathSave != "" && ValreRiaIni.LocalModeNetBasePathSave.ToLower() != ValreRiaIni.LocalBasePath.ToLower()) {
                    string netPath = ValreRiaIni.LocalModeNetBasePathSave;
                    ValreRiaIni.NetBasePath = netPath;
                    ValreRiaIni.NormalNetBasePath = netPath;
                    ValreRiaIni.DeSyncPath = netPath;
                    ValreRiaIni.StandardDNMobilePath = netPath;
                    ValreRiaIni.NetTypistPath = ValreRiaIni.LocalModeNetPathTypistSave;
                }
            }
        }

        /// <summary>
        /// Set when a refresh has been deferred to the timer; the tick handler runs only while it
        /// is true.
        /// </summary>
        private bool doRefresh = false;
        /// <summary>
        /// Collapses bursts of refresh requests. A call refreshes at once only when nothing is
        /// pending, the timer is off and the previous call was more than 10 s ago. Example: calls
        /// at 0 s (immediate), 2 s (deferred to the timer tick) and 20 s (immediate again).
        /// </summary>
        private void RefreshControls() {
            if (!doRefresh && !refreshTimer.IsEnabled && (DateTime.Now - lastRefreshTrigger) > TimeSpan.FromSeconds(10)) {
                this.PerformRefresh();
            }
            else {
                doRefresh = true;
                refreshTimer.Interval = TimeSpan.FromSeconds(3);
                refreshTimer.Start();
            }
            // Updated on every call, so calls closer than 10 s apart keep going through the timer.
            lastRefreshTrigger = DateTime.Now;
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first RefreshControls call always qualifies for an
        /// immediate refresh.
        /// </summary>
        private DateTime lastRefreshTrigger;

        /// <summary>
        /// Stops the timer before refreshing, so one deferred burst produces a single refresh.
        /// </summary>
        private void RefreshTimerTick(object sender, EventArgs e) {
            if (!doRefresh) {
                return;
            }
            this.doRefresh = false;
            this.refreshTimer.Stop();
            this.PerformRefresh();
        }

        /// <summary>
        /// Asks the host to refresh with no extra value; the root checkbox handlers send their own
        /// markers directly instead.
        /// </summary>
        private void PerformRefresh() {
            this.OnProcessingKey(ProcessingDNWFKeys.RefreshControls, null);
        }

        #endregion

        #region Button Click Eventhandler

        /// <summary>
        /// Handles click on text containing path for local folder
        /// </summary>
        private void tblLocalFolder_MouseUp(object sender, MouseButtonEventArgs e) {
            // Existence is checked on the displayed Text, while Explorer is opened on the full
            // path kept in Tag.
            if (Directory.Exists(tblLocalFolder.Text)) {
                System.Diagnostics.Process.Start("explorer.exe", tblLocalFolder.Tag.ToString());
            }
        }


        /// <summary>
        /// Handles click on text containing path for net folder
        /// </summary>
        private void tblNetFolder_MouseUp(object sender, MouseButtonEventArgs e) {
            if (Directory.Exists(tblNetFolder.Text)) {
                System.Diagnostics.Process.Start("explorer.exe", tblNetFolder.Text);
            }
        }

        private void btnLocalFolder_Click(object sender, RoutedEventArgs e) {
            string newFolder = "";

            // The folder dialog runs inside OptionsHelper.WithoutFolderCheck with the host
            // callback, starting at the current text and owned by the parent window.
            OptionsHelper.WithoutFolderCheck(ProcessingKey, () => newFolder = OptionsHelper.GetDataFolder(tblLocalFolder.Text, Localization.ucOptionTabDataFolder.ChooseLocalFolder, parentWindowHandle));
            // The text is cleared first and refilled only when a valid existing folder was picked.
            this.SetLocalFolderText(string.Empty);

            if (!string.IsNullOrWhiteSpace(newFolder) && Directory.Exists(newFolder)) {
                ValreRiaIni.LocalBasePath = newFolder;
                this.OnProcessingKey(ProcessingDNWFKeys.DataFolderTabChangeLocalFolder, ValreRiaIni.LocalBasePath);
                this.SetLocalFolderText(ValreRiaIni.LocalBasePath);

                // Keeps the net root box consistent with the new layout: checked when local and
                // net paths now differ, unchecked when they are identical.
                if (!DotNetStatic.IsLocalNetPathIdentical && (chkShowAllNetFolders.IsChecked == false)) {
                    this.chkShowAllNetFolders.IsChecked = true;
                    this.SetPathFields();
                }
                else if (DotNetStatic.IsLocalNetPathIdentical && (chkShowAllNetFolders.IsChecked == true)) {
                    this.chkShowAllNetFolders.IsChecked = false;
                    this.SetPathFields();
                }
                else {
                    this.SetPathFields();
                }
                // Rebuilds both folder lists, since the new local base has different subfolders.
                this.InitializeSDFFolders();
            }
        }

        /// <summary>
        /// Handles click to change net data folder
        /// </summary>
        private void btnNetFolder_Click(object sender, RoutedEventArgs e) {
            string newFolder = "";


            // The dialog result is assigned inside the lambda, so newFolder stays empty when the
            // dialog is cancelled.
            OptionsHelper.WithoutFolderCheck(ProcessingKey, () => newFolder = OptionsHelper.GetDataFolder(tblNetFolder.Text, Localization.ucOptionTabDataFolder.ChooseNetFolder, parentWindowHandle));
            this.SetNetFolderText(string.Empty);

            if (!string.IsNullOrWhiteSpace(newFolder) && Directory.Exists(newFolder)) {
                string oldFolder = ValreRiaIni.NetBasePath;
                // SetOffMode is cleared before the new path is stored.
                ValreRiaIni.SetOffMode = "";
                ValreRiaIni.NetBasePath = newFolder;
                // The host gets new and old folder in one string separated by '?', e.g.
                // "N:\New?N:\Old".
                this.OnProcessingKey(ProcessingDNWFKeys.DataFolderTabChangeNetFolder, ValreRiaIni.NetBasePath + "?" + oldFolder);
                this.SetNetFolderText(ValreRiaIni.NetBasePath);

                if (!DotNetStatic.IsLocalNetPathIdentical && (chkShowAllNetFolders.IsChecked == false)) {
                    this.chkShowAllNetFolders.IsChecked = true;
                    // Every branch saves the new folder as LocalModeNetBasePathSave, so
                    // ChangeLocalNetPath(false) can restore it later.
                    ValreRiaIni.LocalModeNetBasePathSave = ValreRiaIni.NetBasePath;
                    this.SetPathFields();
                }
                else if (DotNetStatic.IsLocalNetPathIdentical && (chkShowAllNetFolders.IsChecked == true)) {
                    this.chkShowAllNetFolders.IsChecked = false;
                    ValreRiaIni.LocalModeNetBasePathSave = ValreRiaIni.NetBasePath;
                    this.SetPathFields();
                }
                else {
                    ValreRiaIni.LocalModeNetBasePathSave = ValreRiaIni.NetBasePath;
                    this.SetPathFields();
                }
                this.InitializeSDFFolders();
            }
        }

        #endregion

        #region Sonstige Eventhandler

        /// <summary>
        /// Handels Check for always show net folders
        /// </summary>
        private void ShowAllNetFolders_Checked(object sender, RoutedEventArgs e) {
            // Turning net paths on restores the saved net paths, tells the host the current V-mode
            // ("1" or "0"), sends a refresh marked "#vmodenet#", and reloads the whole tab.
            if (!SavingEnabled) {
                return;
            }
            //Actions needed when show all net folders
            this.ChangeLocalNetPath(false);
            ValreRiaIni.ShowWithNetPath = true;
            if (ValreRiaIni.VModus) {
                this.OnProcessingKey(ProcessingDNWFKeys.RecorderTabVModus, "1");
            }
            else {
                this.OnProcessingKey(ProcessingDNWFKeys.RecorderTabVModus, "0");
            }
            this.OnProcessingKey(ProcessingDNWFKeys.RefreshControls, "#vmodenet#");
            this.stpSDFNet.Visibility = Visibility.Visible;
            this.InitializeSettings();
        }

        /// <summary>
        /// Handels Check for show net folders only in VMode
        /// </summary>
        private void ShowAllNetFolders_Unchecked(object sender, RoutedEventArgs e) {
            if (!SavingEnabled) {
                return;
            }
            // Outside V-mode the net view cannot be turned off: the box is checked again and
            // ShowWithNetPath stays true.
            if (!ValreRiaIni.VModus) {
                this.chkShowAllNetFolders.IsChecked = true;
                ValreRiaIni.ShowWithNetPath = true;
                this.OnProcessingKey(ProcessingDNWFKeys.RecorderTabVModus, "0");
            }
            else {
                // In V-mode hiding the net folders redirects all net paths to the local base
                // through ChangeLocalNetPath(true).
                ValreRiaIni.ShowWithNetPath = false;
                //Actions needed when hide net folders which don't refer to any type
                this.ChangeLocalNetPath(true);
                this.OnProcessingKey(ProcessingDNWFKeys.RecorderTabVModus, "1");
            }
            this.OnProcessingKey(ProcessingDNWFKeys.RefreshControls, "");
            this.stpSDFNet.Visibility = Visibility.Hidden;
            this.InitializeSettings();
        }

        /// <summary>
        /// Handels Check for always show local folders
        /// </summary>
        private void ShowAllLocalFolders_Checked(object sender, RoutedEventArgs e) {
            if (!SavingEnabled) {
                return;
            }
            // Activating local mode always adds the local pool folder to the hidden list first.
            string poolPath = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "pool");
            DontShowFoldersHandler.Add(poolPath);
            if (this.SavingEnabled) {
                bool dictamodus = true;
                string ownerImage = OptionsHelper.SearchForOwnUserPicture();
                // With no existing picture of the own user, CreateUser builds the picture and
                // typist folders; otherwise only the local typist folder is created if it is
                // missing.
                if (string.IsNullOrEmpty(ownerImage) || !System.IO.File.Exists(ownerImage)) {
                    this.CreateUser();
                    if (!ValreRiaIni.IsPlayer) {
                        this.OnProcessingKey(ProcessingDNWFKeys.RefreshControls, "#vmodelocal#");
                    }
                }
                else {
                    string shortcut = ValreRiaIni.TypistShortcut;
                    if (shortcut != "") {
                        string typistDir = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, shortcut);
                        if (!System.IO.Directory.Exists(typistDir)) {
                            System.IO.Directory.CreateDirectory(typistDir);
                            ValreRiaIni.LocalTypistPath = typistDir;
                        }
                    }
                }

                if (!ValreRiaIni.NewTree) {
                    // V-mode needs the new tree. OK switches tree, user images and toolbar and
                    // remembers this in oldTreeBefore; Cancel leaves V-mode off. The box then goes
                    // back to unchecked when InitializeSDFFolders syncs the root boxes from
                    // VModus.
                    if (MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionTabRecorder.MsgAcitvateVModeOldTreeBody, Localization.ucOptionTabRecorder.MsgAcitvateVModeOldTreeHeader, false, MessageWindow.MainButtons.OKCancel, null, TextAlignment.Justify) == "OKButton") {
                        oldTreeBefore = true;
                        ValreRiaIni.NewTree = true;
                        ValreRiaIni.NewUserImages = true;
                        ValreRiaIni.NewToolbar = true;
                        this.OnProcessingKey(ProcessingDNWFKeys.SetNewTree, "");
                    }
                    else {
                        dictamodus = false;
                    }
                }

                // Players never enter V-mode; ShowWithNetPath copies the net root box state at
                // this moment.
                if (dictamodus && !ValreRiaIni.IsPlayer) {
                    ValreRiaIni.VModus = true;
                    ValreRiaIni.ShowWithNetPath = this.chkShowAllNetFolders.IsChecked.Value;
                    this.OnProcessingKey(ProcessingDNWFKeys.RecorderTabVModus, "1");
                }
            }
            InitializeSDFFolders();
            this.PerformRefresh();
        }

        /// <summary>
        /// Runs only when a typist shortcut is set. It gives the user a default picture:
        /// "_dnsclip\silhouette.jpg" in the local base, copied from "dpb" under LocalPath if
        /// missing. It then creates the shortcut folder under the net and local bases and updates
        /// each typist path only when its folder is newly created.
        /// </summary>
        private void CreateUser() {
            ValreRiaIni.NoDropBox = false;
            string shortcut = ValreRiaIni.TypistShortcut;
            if (shortcut != "") {
                string ownerImage = OptionsHelper.SearchForOwnUserPicture();
                if (string.IsNullOrEmpty(ownerImage) || !System.IO.File.Exists(ownerImage)) {
                    ownerImage = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "_dnsclip");
                    System.IO.Directory.CreateDirectory(ownerImage);
                    ownerImage = System.IO.Path.Combine(ownerImage, "silhouette.jpg");
                    if (!System.IO.File.Exists(ownerImage)) {
                        System.IO.File.Copy(System.IO.Path.Combine(ValreRiaIni.LocalPath, "dpb", "silhouette.jpg"), ownerImage);
                    }
                }
                ownerImage = OptionsHelper.SetOwnerImage(ownerImage, shortcut, "", "", "");

                string netTypistDir = System.IO.Path.Combine(ValreRiaIni.NetBasePath, shortcut);
                if (!System.IO.Directory.Exists(netTypistDir)) {
                    System.IO.Directory.CreateDirectory(netTypistDir);
                    ValreRiaIni.NetTypistPath = netTypistDir;
                }
                string localTypistDir = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, shortcut);
                if (!System.IO.Directory.Exists(localTypistDir)) {
                    System.IO.Directory.CreateDirectory(localTypistDir);
                    ValreRiaIni.LocalTypistPath = localTypistDir;
                }
            }
        }

        /// <summary>
        /// Handels Check for show local folders only in VMode
        /// </summary>
        private void ShowAllLocalFolders_Unchecked(object sender, RoutedEventArgs e) {
            // Leaving V-mode also forces the net root box on, since at least one root box must
            // stay checked.
            if (!SavingEnabled) {
                return;
            }

            ValreRiaIni.VModus = false;
            // Saving is off while the net box is checked here, so ShowAllNetFolders_Checked does
            // not run its path restore and reload.
            this.SavingEnabled = false;
            if (this.chkShowAllNetFolders.IsChecked == false) {
                ValreRiaIni.ShowWithNetPath = true;
                this.chkShowAllNetFolders.IsChecked = true;
            }
            this.SavingEnabled = true;
            // Switches back to the old tree only when activating V-mode switched it to the new
            // one.
            if (oldTreeBefore) {
                ValreRiaIni.NewTree = false;
            }
            this.OnProcessingKey(ProcessingDNWFKeys.RecorderTabVModus, "0");

            InitializeSDFFolders();
            this.PerformRefresh();
        }

        /// <summary>
        /// True once V-mode activation switched from the old tree to the new one;
        /// ShowAllLocalFolders_Unchecked reads it to switch back.
        /// </summary>
        private bool oldTreeBefore = false;


        /// <summary>
        /// An SDF folder isn't hidden any longer.
        /// </summary>
        private void ShowDictationFolder_Checked(object sender, RoutedEventArgs e) {
            // Showing a folder again removes its path from the hidden list, then resyncs the root
            // boxes and requests a throttled refresh.
            if (!SavingEnabled) {
                return;
            }

            CheckBox checkbox = sender as CheckBox;
            if (checkbox == null) {
                return;
            }

            string path = checkbox.Tag as string;
            if (path == null) {
                return;
            }

            DontShowFoldersHandler.Remove(path);

            this.ActualizeRootCheckboxes();
            this.RefreshControls();

            return;
        }


        /// <summary>
        /// Hiding a folder is allowed only while another box on the same side stays checked. The
        /// count is taken after this box is already unchecked: with two checked local boxes, hiding
        /// one leaves a count of 1 and is accepted, while hiding the last gives 0.
        /// </summary>
        private void ShowDictationFolder_Unchecked(object sender, RoutedEventArgs e) {
            if (!SavingEnabled) {
                return;
            }

            CheckBox checkbox = sender as CheckBox;
            if (checkbox == null) {
                return;
            }

            string path = checkbox.Tag as string;
            if (path == null) {
                return;
            }

            var parent = checkbox.Parent;
            if (parent == null) {
                return;
            }

            Grid gd = parent as Grid;
            if (gd == null) {
                return;
            }

            // The row Grid's Tag ("local" or "net") tells which side's count applies.
            string tag = gd.Tag as string;

            if ((tag == "local" && CountLocalChecked() > 0) || (tag == "net" && CountNetChecked() > 0)) {
                DontShowFoldersHandler.Add(path);

                // When the hidden folder is the current typist or V-mode folder, both paths move
                // to the shortcut folder in the local base, or to its pool folder when that does
                // not exist.
                if (path == ValreRiaIni.LocalTypistPath || path == ValreRiaIni.VModePath) {
                    string p = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, ValreRiaIni.TypistShortcut);
                    if (!System.IO.Directory.Exists(p)) {
                        p = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "pool");
                    }
                    ValreRiaIni.LocalTypistPath = p;
                    ValreRiaIni.VModePath = p;
                }

                this.ActualizeRootCheckboxes();
                this.RefreshControls();
            }
            else {
                // A rejected uncheck is reversed with saving off, so the re-check does not run
                // ShowDictationFolder_Checked.
                SavingEnabled = false;
                checkbox.IsChecked = true;
                SavingEnabled = true;
            }
            return;
        }

        /// <summary>
        /// Root checkboxes come first only when requested; the local folder boxes always come
        /// before the net ones.
        /// </summary>
        private List<CheckBox> GetAllCheckboxes(bool rootToo = false) {
            List<CheckBox> cb = new List<CheckBox>();
            if (rootToo) {
                cb.Add(this.chkShowAllNetFolders);
                cb.Add(this.chkShowAllLocalFolders);
            }
            cb.AddRange(localCheckboxes);
            cb.AddRange(netCheckboxes);
            return cb;
        }

        private int CountNetChecked() {
            return netCheckboxes.Count(j => (j.IsChecked ?? false));
        }

        private int CountLocalChecked() {
            return localCheckboxes.Count(j => (j.IsChecked ?? false));
        }

        /// <summary>
        /// Checks or unchecks every net box with saving off, then rewrites the hidden list from all
        /// boxes. Unchecking first applies the at-least-one rule, so one net box still ends up
        /// checked.
        /// </summary>
        private void SetAllNetElementsCheck(bool status) {
            if (status) {
                SavingEnabled = false;
                foreach (var j in netCheckboxes) {
                    j.IsChecked = true;
                }
                SavingEnabled = true;
                DontShowFoldersMapFromCheckboxes();
            }
            else {
                SavingEnabled = false;
                foreach (var j in netCheckboxes) {
                    j.IsChecked = false;
                }
                SavingEnabled = true;
                SetAtLeastOneCheckboxStatus(false);
                DontShowFoldersMapFromCheckboxes();
            }
        }

        /// <summary>
        /// The local counterpart of SetAllNetElementsCheck, with the same at-least-one step when
        /// unchecking.
        /// </summary>
        private void SetAllLocalElementsCheck(bool status) {
            if (status) {
                SavingEnabled = false;
                foreach (var j in localCheckboxes) {
                    j.IsChecked = true;
                }
                SavingEnabled = true;
                DontShowFoldersMapFromCheckboxes();
            }
            else {
                SavingEnabled = false;
                foreach (var j in localCheckboxes) {
                    j.IsChecked = false;
                }
                SavingEnabled = true;
                SetAtLeastOneCheckboxStatus(false);
                DontShowFoldersMapFromCheckboxes();
            }
        }

        /// <summary>
        /// Makes sure a side with no checked box gets one checked. The order tried is the typist
        /// shortcut folder, then "Pool", then the first row. For net base "N:\Data\" and shortcut
        /// "AB" it tries "N:\Data\AB", then "N:\Data\Pool". The local side is handled only while
        /// local mode is on. Returns true if any box was changed.
        /// </summary>
        private bool SetAtLeastOneCheckboxStatus(bool actualize) {
            bool foundNet = false;
            bool foundLocal = false;

            if (netCheckboxes.Count(j => (j.IsChecked ?? false)) == 0) {
                string basePath = ValreRiaIni.NetBasePath;

                foundNet = SetCheckboxStatus(basePath.Trim(new[] { '\\' }) + "\\" + ValreRiaIni.TypistShortcut, false, true);
                if (!foundNet) {
                    foundNet = SetCheckboxStatus(basePath.Trim(new[] { '\\' }) + "\\" + "Pool", false, true);
                }
                if (!foundNet) {
                    foundNet = SetFirstCheckboxStatus(false, true);
                }
                // The non-short-circuit & is fine here, as both operands are plain bools.
                if (actualize & foundNet) {
                    DontShowFoldersMapFromCheckboxes();
                }
            }
            if (localCheckboxes.Count(j => (j.IsChecked ?? false)) == 0) {
                if (chkShowAllLocalFolders.IsChecked ?? false) {
                    string basePath = ValreRiaIni.LocalBasePath;


                    foundLocal = SetCheckboxStatus(basePath.Trim(new[] { '\\' }) + "\\" + ValreRiaIni.TypistShortcut, true, true);
                    if (!foundLocal) {
                        foundLocal = SetCheckboxStatus(basePath.Trim(new[] { '\\' }) + "\\" + "Pool", true, true);
                    }
                    if (!foundLocal) {
                        foundLocal = SetFirstCheckboxStatus(true, true);
                    }
                    if (actualize & foundLocal) {
                        DontShowFoldersMapFromCheckboxes();
                    }
                }
            }
            return foundNet || foundLocal;
        }

        /// <summary>
        /// Checks the row whose Tag equals the path, ignoring case; a folder missing on disk or
        /// without a row returns false. Saving is off meanwhile, so no hide/show handler runs.
        /// </summary>
        private bool SetCheckboxStatus(string path, bool isLocal, bool setTo) {
            if (!Directory.Exists(path)) {
                return false;
            }

            bool set = false;
            SavingEnabled = false;

            if (isLocal) {
                var check = localCheckboxes.Find(j => (j.Tag is string) && ((string)(j.Tag)).Equals(path, StringComparison.OrdinalIgnoreCase));
                if (check != null) {
                    check.IsChecked = setTo;
                    set = true;
                }
            }
            else {
                var check = netCheckboxes.Find(j => (j.Tag is string) && ((string)(j.Tag)).Equals(path, StringComparison.OrdinalIgnoreCase));
                if (check != null) {
                    check.IsChecked = setTo;
                    set = true;
                }
            }

            SavingEnabled = true;

            return set;
        }

        /// <summary>
        /// Sets the first row of the chosen side. A local row counts only if its Tag is a string;
        /// any first net row is accepted.
        /// </summary>
        private bool SetFirstCheckboxStatus(bool isLocal, bool setTo) {
            bool set = false;

            SavingEnabled = false;


            if (isLocal) {
                var check = localCheckboxes.FirstOrDefault();
                if ((check != null) && (check.Tag is string)) {
                    check.IsChecked = setTo;
                    set = true;
                }
            }
            else {
                var check = netCheckboxes.FirstOrDefault();
                if ((check != null)) {
                    check.IsChecked = setTo;
                    set = true;
                }
            }
            SavingEnabled = true;

            return set;
        }

        /// <summary>
        /// Makes the root boxes mirror VModus and ShowWithNetPath with saving off, and hides the
        /// local column for players. Both off is not allowed: the net box is forced on and
        /// ShowWithNetPath is stored as true.
        /// </summary>
        private void ActualizeRootCheckboxes() {
            SavingEnabled = false;
            this.LocalColumn.Visibility = ValreRiaIni.IsPlayer ? Visibility.Hidden : Visibility.Visible;
            this.chkShowAllLocalFolders.IsChecked = ValreRiaIni.VModus;
            this.chkShowAllNetFolders.IsChecked = ValreRiaIni.ShowWithNetPath;
            if ((this.chkShowAllLocalFolders.IsChecked == false) && (this.chkShowAllNetFolders.IsChecked == false)) {
                this.chkShowAllNetFolders.IsChecked = true;
                ValreRiaIni.ShowWithNetPath = true;
            }
            SavingEnabled = true;
        }

        /// <summary>
        /// Replaces the hidden list with the Tag path of every folder box that is unchecked or
        /// indeterminate, on both sides. Root checkboxes are left out.
        /// </summary>
        private void DontShowFoldersMapFromCheckboxes() {
            string dontMap = string.Empty;

            var cbs = GetAllCheckboxes(false);

            List<string> values = new List<string>();

            foreach (var cb in cbs) {
                if (cb.IsChecked.HasValue) {
                    if (cb.IsChecked.Value) {
                        continue;
                    }
                }
                if (cb.Tag is string) {
                    values.Add((string)(cb.Tag));
                }
            }

            DontShowFoldersHandler.Set(values);
        }
        #endregion
    }
}
