/*
 * A WPF control that runs a folder synchronisation mode, either automatically on a timer or
 * manually on a click. The host sends commands through SetSpecificFunctions, and InitializeVMode
 * must run first because it creates both timers and loads the storyboards that the later handlers
 * use. StartSyncProcess works out a source folder and a destination folder and passes them to
 * VModeHelper. VModeHelper answers through its static ProcessingKey event, which starts a
 * one-second poll; when no VModeSync process remains, the poll stops the animations and may ask
 * the host to refresh its views. A document-return option writes or removes a route file, and
 * ShutDownAll detaches the event and stops both timers.
 */
using Infragistics.Controls.Menus;
using Infragistics.Windows.Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ucWFVMode.xaml
    /// </summary>
    public partial class ucWFVMode : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Passed as the first argument of every DebugFile.SetDebugText call in this control.
        /// </summary>
        private string debugName { get; set; } = "ucWFVmode";
        /// <summary>
        /// Auto-mode timer whose ticks call StartSyncProcess as an auto import; its interval is the
        /// setting in minutes times 60000, so 5 gives 300000 ms.
        /// </summary>
        private System.Timers.Timer vModeTimer;
        /// <summary>
        /// One-second poll that runs only while VModeHelper reports the sync executable as running.
        /// </summary>
        private System.Timers.Timer vModeSyncExeRunning;
        private Storyboard manualSynchronisationAnimation;
        private Storyboard autoSynchronisationAnimation;
        int processIDVModeSyncEXE = 0;
        /// <summary>
        /// Elapsed on a System.Timers.Timer runs on thread-pool threads, so this flag makes a tick
        /// that arrives while a check is still running do nothing.
        /// </summary>
        bool isRunningCheck = false;
        /// <summary>
        /// Set while StartSyncProcess resolves paths, so a timer tick and a manual click that
        /// overlap do not both start a sync.
        /// </summary>
        private bool isStarting = false;

        /// <summary>
        /// The values match the integers stored in ValreRiaIni.VModusTyp: 0 is automatic, 1 is
        /// manual.
        /// </summary>
        private enum VModeType
        {
            AutoMode = 0,
            ManualMode,
        }
        public ucWFVMode()
        {
            this.InitializeComponent();
        }

        #region Methods
        /// <summary>
        /// Dispatches one host command by key; optionValue is only read here, never reassigned.
        /// Keys other than the six handled ones do nothing apart from the debug lines.
        /// </summary>
        public void SetSpecificFunctions(VModeFunctions keyOption, ref object optionValue)
        {
            string value = "";
            DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "KeyOption: " + keyOption.ToString(), false);
            switch (keyOption)
            {
                case VModeFunctions.DocumentReturn:
                    value = optionValue.ToString();
                    // Only the exact text "1" turns document return on; any other text, such as
                    // "0" or "True", turns it off.
                    if (value == "1")
                    {
                        DocumentRecturnActive();
                    }
                    else
                    {
                        DocumentReturnInActive();
                    }
                    break;
                case VModeFunctions.RepaintView:
                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RePaintView 1", false);
                    Visibility = Visibility.Visible;
                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RePaintView 2", false);
                    break;
                case VModeFunctions.InitializeVMode:
                    InitializeVMode();
                    break;
                case VModeFunctions.AutoTransfer:
                    if (optionValue != null)
                    {
                        value = optionValue.ToString();
                        if (value.IndexOf((char)1) > -1)
                        {
                            List<string> paths = value.Split((char)1).ToList();
                            VModeHelper.TransferFilesToNetFolder(paths[0], paths[1]);
                        }
                    }
                    break;
                case VModeFunctions.StartTimer:
                    // IsChecked is a nullable bool, so comparing with true treats an unset state
                    // as unchecked.
                    if (cAutoMode.IsChecked == true)
                    {
                        vModeTimer.Enabled = true;
                        vModeTimer.Start();
                    }
                    break;
                case VModeFunctions.RefreshNetConnect:
                    // A non-empty SetOffMode is treated as having no network. The tree is
                    // disabled, the sync button is hidden, the auto timer is stopped, and the
                    // no-connection border for the current mode is shown; the else branch reverses
                    // all of this.
                    if (ValreRiaIni.SetOffMode != "")
                    {
                        TreeGrid.IsEnabled = false;
                        borderSync.Visibility = Visibility.Hidden;
                        if (cAutoMode.IsChecked == true)
                        {
                            vModeTimer.Stop();
                            vModeTimer.Enabled = false;
                            brdNoNetConnectionAuto.Visibility = Visibility.Visible;
                            AutoRemoteInActive.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            brdNoNetConnection.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        TreeGrid.IsEnabled = true;
                        brdNoNetConnection.Visibility = Visibility.Hidden;
                        brdNoNetConnectionAuto.Visibility = Visibility.Hidden;
                        borderSync.Visibility = Visibility.Visible;
                        if (cAutoMode.IsChecked == true)
                        {
                            vModeTimer.Enabled = true;
                            vModeTimer.Start();
                            AutoRemoteInActive.Visibility = Visibility.Visible;
                        }
                    }
                    break;
            }
            DebugFile.SetDebugText(debugName, 16, "SpecificFunctions: ", "KeyOption end: " + keyOption.ToString(), false);
        }
        private void InitializeVMode()
        {
            DebugFile.SetDebugText(debugName, 16, "InitializeVMode: ", "Step 1", false);
            // With "as", a missing resource key leaves the field null instead of throwing here.
            manualSynchronisationAnimation = this.Resources["manualSynchronisationAnimation"] as Storyboard;
            autoSynchronisationAnimation = this.Resources["autoSynchronisationAnimation"] as Storyboard;
            DebugFile.SetDebugText(debugName, 16, "InitializeVMode: ", "Step 2", false);

            // The event is static, so it keeps this control reachable until ShutDownAll removes
            // the handler.
            VModeHelper.ProcessingKey += new VModeHelper.ProcessingVModeDel(VModeHelper_ProcessingKey);
            vModeTimer = new System.Timers.Timer();
            vModeTimer.Elapsed += new System.Timers.ElapsedEventHandler(vModeTimer_Elapsed);
            // System.Timers.Timer rejects an Interval of zero or less, so a sync interval setting
            // of 0 makes this line throw.
            vModeTimer.Interval = ValreRiaIni.VModeSyncIntervall * 60000;
            DebugFile.SetDebugText(debugName, 16, "InitializeVMode: ", "Step 3", false);

            vModeSyncExeRunning = new System.Timers.Timer();
            vModeSyncExeRunning.Elapsed += new System.Timers.ElapsedEventHandler(vModeSyncExeRunning_Elapsed);
            vModeSyncExeRunning.Interval = 1000;

            // One ContextMenu instance from the tree's resources is shared by both remote-inactive
            // elements.
            var syncNodeResource = this.TreeGrid.FindResource("SyncNode");
            var contextMenu = (ContextMenu)syncNodeResource;
            AutoRemoteInActive.ContextMenu = contextMenu;
            RemoteInActive.ContextMenu = contextMenu;
            DebugFile.SetDebugText(debugName, 16, "InitializeVMode: ", "Step 4", false);
            // If VModus is off, the control is forced into manual mode. Otherwise VModusTyp 0
            // means auto, 1 means manual, and any other value falls back to auto.
            if (ValreRiaIni.VModus)
            {
                switch (ValreRiaIni.VModusTyp)
                {
                    case (int)VModeType.AutoMode:
                        cAutoMode.IsChecked = true;
                        // Setting Enabled to true starts the timer, just as Start does.
                        vModeTimer.Enabled = true;
                        break;
                    case (int)VModeType.ManualMode:
                        rbManualMode.IsChecked= true;
                        vModeTimer.Enabled = false;
                        break;
                    default:
                        cAutoMode.IsChecked = true;
                        vModeTimer.Enabled = true;
                        break;
                }
            }
            else
            {
                rbManualMode.IsChecked = true;
                vModeTimer.Enabled = false;
            }
            DebugFile.SetDebugText(debugName, 16, "InitializeVMode: ", "Step 5", false);
        }

        /// <summary>
        /// Handles feedback from VModeHelper. A "running" key carries the sync process id as an int
        /// and starts the poll. A "stop" key halts both animations and shows the sync button again
        /// on the UI thread.
        /// </summary>
        private void VModeHelper_ProcessingKey(VModeHelper.ProcessingVModeKeys processKey, object keyValue)
        {
            switch (processKey)
            {
                case VModeHelper.ProcessingVModeKeys.VModeSyncExeRunning:
                    processIDVModeSyncEXE = (int)keyValue;
                    vModeSyncExeRunning.Start();
                    break;
                case VModeHelper.ProcessingVModeKeys.VModeSyncStopRunnung:
                    manualSynchronisationAnimation.Stop(this);
                    autoSynchronisationAnimation.Stop(this);
                    this.Dispatcher.Invoke(() =>
                    {
                        borderSync.Visibility = Visibility.Visible;
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread once a second. As soon as no process named VModeSync is
        /// found, it stops polling, then on the UI thread optionally asks the host to refresh all
        /// views, stops both animations and shows the sync button. While the process still exists,
        /// the tick only resets the guard flag.
        /// </summary>
        private void vModeSyncExeRunning_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!isRunningCheck)
            {
                isRunningCheck = true;
                if (!VModeHelper.ProcessExeExistByName("VModeSync"))
                {
                    vModeSyncExeRunning.Stop();
                    this.Dispatcher.Invoke(() =>
                    {
                        if (ValreRiaIni.VModeRefreshFolder)
                        {
                            OnProcessingKey(VModeHelper.ProcessingWFVModeKeys.RefreshAllViews, "");
                        }
                        manualSynchronisationAnimation.Stop(this);
                        autoSynchronisationAnimation.Stop(this);
                        borderSync.Visibility = Visibility.Visible;
                    });
                    isRunningCheck = false;
                }
                isRunningCheck = false;
            }            
        }

        /// <summary>
        /// An empty source makes StartSyncProcess use LocalTypistPath, and autoImport selects the
        /// automatic animation and hides the sync button.
        /// </summary>
        private void vModeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            StartSyncProcess("", true);
        }

        /// <summary>
        /// Does nothing while another start is in progress or while NoNetWork is set.
        /// Dispatcher.Invoke blocks until the animation has started on the UI thread, which lets
        /// timer threads call this method as well. The animations keep running after this returns;
        /// the poll or the helper's stop key ends them.
        /// </summary>
        internal void StartSyncProcess(string sourcePath = "", bool autoImport = false)
        {
            if (!isStarting && !ValreRiaIni.NoNetWork)
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (autoImport)
                    {
                        borderSync.Visibility = Visibility.Hidden;
                        autoSynchronisationAnimation.Begin(this, true);
                    }
                    else
                    {
                        manualSynchronisationAnimation.Begin(this, true);
                    }
                });
                isStarting = true;
                try
                {
                if (sourcePath == "")
                {
                    sourcePath = ValreRiaIni.LocalTypistPath;
                }
                // Removing one trailing backslash keeps the last-segment lookup below working:
                // "C:\Data\Typist\" becomes "C:\Data\Typist", whose last folder is "Typist".
                if (sourcePath.EndsWith("\\"))
                {
                    sourcePath = sourcePath.Substring(0, sourcePath.Length - 1);
                }

                string destinationPath = ValreRiaIni.FavoriteVModeFolder;
				// A remembered destination is kept only if it contains NetBasePath, compared
				// without regard to case. With base "\\srv\share", "\\srv\share\Typist" is kept,
				// while "D:\Other" is cleared both here and in the settings.
				if (destinationPath != "" && destinationPath.ToLower().IndexOf(ValreRiaIni.NetBasePath.ToLower()) == -1)
				{
					destinationPath = "";
					ValreRiaIni.FavoriteVModeFolder = "";
				}

				// With no usable destination, one is built from a base folder plus the source's
				// last folder name. The local-mode save base replaces NetBasePath when it is set
				// and the two DotNetStatic flags allow it. The result is saved as
				// FavoriteVModeFolder, so later calls reuse it for as long as it exists.
				if (Directory.Exists(destinationPath) == false || destinationPath == "")
                {
                    string firstFolder;
                    firstFolder = sourcePath;
                    firstFolder = firstFolder.Substring(firstFolder.LastIndexOf("\\") + 1);
                    destinationPath = System.IO.Path.Combine(ValreRiaIni.NetBasePath, firstFolder);
                    if (ValreRiaIni.LocalModeNetBasePathSave != "" && !DotNetStatic.IsNetSaveLocalPathIdentical && DotNetStatic.IsLocalNetPathIdentical)
                    {
                        destinationPath = System.IO.Path.Combine(ValreRiaIni.LocalModeNetBasePathSave, firstFolder);
                    }
                    if (FileSystemHelper.FastFolderExists(destinationPath, 2000) == false)
                    {
                        // If the derived folder is reported missing, a "pool" folder under the
                        // local-mode save base is used instead and created when it is absent.
                        destinationPath = System.IO.Path.Combine(ValreRiaIni.LocalModeNetBasePathSave, "pool");
                        if (FileSystemHelper.FastFolderExists(destinationPath, 2000) == false)
                        {
                            Directory.CreateDirectory(destinationPath);
                        }
                    }
                    if (destinationPath.EndsWith("\\"))
                    {
                        destinationPath = destinationPath.Substring(0, destinationPath.Length - 1);
                    }
                    ValreRiaIni.FavoriteVModeFolder = destinationPath;
                }
                // The case-insensitive comparison stops a folder from being synchronised onto
                // itself.
                if (sourcePath.ToLower() != destinationPath.ToLower())
                {
                    VModeHelper.StartSyncProcess(sourcePath, destinationPath);
                }
                }
                finally
                {
                    // This runs even when a directory call throws, so later ticks and clicks are
                    // not blocked forever.
                    isStarting = false;
                }
            }
        }

        /// <summary>
        /// Derives the same default target as StartSyncProcess but skips the favourite and
        /// existence checks. It keeps the source's trailing-backslash form: "C:\T\Typist\" yields
        /// NetBasePath\Typist\ with a backslash added.
        /// </summary>
        private void GetFolders(ref string sourcePath, ref string targetPath)
        {
            if (sourcePath == "")
            {
                sourcePath = ValreRiaIni.LocalTypistPath;
            }
            string firstFolder = sourcePath;
            if (firstFolder.EndsWith("\\"))
            {
                firstFolder = firstFolder.Substring(0, firstFolder.Length - 1);
            }
            firstFolder = firstFolder.Substring(firstFolder.LastIndexOf("\\") + 1);
            targetPath = System.IO.Path.Combine(ValreRiaIni.NetBasePath, firstFolder);
            if (ValreRiaIni.LocalModeNetBasePathSave != "" && !DotNetStatic.IsNetSaveLocalPathIdentical && DotNetStatic.IsLocalNetPathIdentical)
            {
                targetPath = System.IO.Path.Combine(ValreRiaIni.LocalModeNetBasePathSave, firstFolder);
            }
            if (sourcePath.EndsWith("\\"))
            {
                targetPath = targetPath + "\\";
            }
        }

        #endregion

        #region Delegates

        public event ProcessingVModeKeyDel ProcessingKey;
        /// <summary>
        /// Returns the handler's result, or null when nobody is subscribed; with several
        /// subscribers, the last one's return value wins.
        /// </summary>
        protected object OnProcessingKey(VModeHelper.ProcessingWFVModeKeys processKey, object keyValue)
        {
            ProcessingVModeKeyDel handler = ProcessingKey;
            if (handler != null)
            {
                return handler(processKey, keyValue);
            }
            else
            {
                return (null);
            }
        }
        #endregion

        #region INotifyPropery interface implementation
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion
        /// <summary>
        /// The sender's Name decides the mode: rbAutoMode stores 0 and starts the timer,
        /// rbManualMode stores 1 and stops it. Any other name is ignored.
        /// </summary>
        private void rbMode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            switch (radioButton.Name)
            {
                case "rbAutoMode":
                    ValreRiaIni.VModusTyp = 0;
                    vModeTimer.Enabled = true;
                    vModeTimer.Start();
                    break;
                case "rbManualMode":
                    ValreRiaIni.VModusTyp = 1;
                    vModeTimer.Enabled = false;
                    vModeTimer.Stop();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With empty inputs, GetFolders takes LocalTypistPath as the source and the derived
        /// network folder as the target. The route file is written before the manager is started.
        /// </summary>
        internal void DocumentRecturnActive()
        {
            ValreRiaIni.VModusReturnDocument = true;
            string sourcePath = "";
            string destinationPath = "";
            GetFolders(ref sourcePath, ref destinationPath);
            VModeHelper.CreateDNWorkflowManagerRTFile(destinationPath, sourcePath, ValreRiaIni.TypistShortcut);
            VModeHelper.StartTorsaLioManager();
        }
        /// <summary>
        /// Removes this typist's route file and clears the flag before looking at the shared
        /// _routes folder, so the file just deleted is not counted.
        /// </summary>
        internal void DocumentReturnInActive()
        {
            VModeHelper.DeleteDNWorkflowManagerRTFile(ValreRiaIni.TypistShortcut);
            ValreRiaIni.VModusReturnDocument = false;
            string netDictationRoutePath = System.IO.Path.Combine(ValreRiaIni.NetBasePath, "_routes");
            if (ValreRiaIni.LocalModeNetBasePathSave != "" && !DotNetStatic.IsNetSaveLocalPathIdentical && DotNetStatic.IsLocalNetPathIdentical)
            {
                netDictationRoutePath = System.IO.Path.Combine(ValreRiaIni.LocalModeNetBasePathSave, "_routes");
            }
            // A missing _routes folder counts as holding no .rt file. route.flg is deleted only when
            // no .rt file is left.
            string[] routeFiles = System.IO.Directory.Exists(netDictationRoutePath) ? System.IO.Directory.GetFiles(netDictationRoutePath, "*.rt") : new string[0];
            List<string> routeFileNames = routeFiles.ToList<string>();
            if (routeFileNames.Count == 0)
            {
                // The flag file sits under the same base folder that was chosen for the route
                // folder above.
                string routeFlagFile = System.IO.Path.Combine(ValreRiaIni.NetBasePath, "_routes", "route.flg");
                if (ValreRiaIni.LocalModeNetBasePathSave != "" && !DotNetStatic.IsNetSaveLocalPathIdentical && DotNetStatic.IsLocalNetPathIdentical)
                {
                    routeFlagFile = System.IO.Path.Combine(ValreRiaIni.LocalModeNetBasePathSave, "_routes", "route.flg");
                }
                if (FileSystemHelper.FastFileExists(routeFlagFile, 2000) == true)
                {
                    File.Delete(routeFlagFile);
                }
            }
        }
        private void imgManualSync_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StartSyncProcess("");
        }
        /// <summary>
        /// Expects InitializeVMode to have run, because both timers are created there. An Elapsed
        /// call already handed to a thread-pool thread can still run after Stop.
        /// </summary>
        internal void ShutDownAll()
        {
            VModeHelper.ProcessingKey -= VModeHelper_ProcessingKey;
            vModeTimer.Stop();
            vModeTimer.Enabled = false;
            vModeTimer.Elapsed -= vModeTimer_Elapsed;
            vModeSyncExeRunning.Stop();
            vModeSyncExeRunning.Enabled = false;
            vModeSyncExeRunning.Elapsed -= vModeSyncExeRunning_Elapsed;
        }
        #region Menu Actions
        /// <summary>
        /// The clicked item's Name picks 1, 3, 5 or 10 minutes; for example, 3 gives an interval of
        /// 180000 ms. An unknown name leaves the setting as it was and reapplies it. Setting
        /// Interval on a running System.Timers.Timer restarts its countdown.
        /// </summary>
        private void SyncIn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            switch (menuItem.Name)
            {
                case "SyncIn_1_Minute":
                    ValreRiaIni.VModeSyncIntervall = 1;
                    menuItem.IsChecked = true;
                    break;
                case "SyncIn_3_Minute":
                    ValreRiaIni.VModeSyncIntervall = 3;
                    menuItem.IsChecked = true;
                    break;
                case "SyncIn_5_Minute":
                    ValreRiaIni.VModeSyncIntervall = 5;
                    menuItem.IsChecked = true;
                    break;
                case "SyncIn_10_Minute":
                    ValreRiaIni.VModeSyncIntervall = 10;
                    menuItem.IsChecked = true;
                    break;
                default:
                    break;
            }
            vModeTimer.Interval = ValreRiaIni.VModeSyncIntervall * 60000;
        }

        /// <summary>
        /// Before the menu opens, ticks the item whose Tag text equals the current interval, so 10
        /// matches Tag "10". Only the first match is checked, and other items keep whatever state
        /// they had.
        /// </summary>
        private void borderSync_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            string time = ValreRiaIni.VModeSyncIntervall.ToString();
            var syncNodeResource = this.TreeGrid.FindResource("SyncNode");
            var contextMenu = (ContextMenu)syncNodeResource;
            for (int i = 0; i < contextMenu.Items.Count; i++)
            {
                MenuItem item = contextMenu.Items[i] as MenuItem;
                if (item.Tag != null && item.Tag.ToString() == time)
                {
                    item.IsChecked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors the rbAutoMode branch: stores mode 0 and starts the auto timer.
        /// </summary>
        private void cAutoMode_Checked(object sender, RoutedEventArgs e)
        {
            ValreRiaIni.VModusTyp = 0;
            vModeTimer.Enabled = true;
            vModeTimer.Start();
        }

        /// <summary>
        /// Mirrors the rbManualMode branch: stores mode 1 and stops the auto timer.
        /// </summary>
        private void cAutoMode_Unchecked(object sender, RoutedEventArgs e)
        {
            ValreRiaIni.VModusTyp = 1;
            vModeTimer.Enabled = false;
            vModeTimer.Stop();
        }
        #endregion
    }

    /// <summary>
    /// A bindable holder for the sync-interval menu state. Every setter raises PropertyChanged with
    /// its own property name, even when the new value equals the old one. ContextMenuSyncTime
    /// starts at 5.
    /// </summary>
    public class ContextMenuSyncNodeIsChecked : INotifyPropertyChanged
    {
        public int ContextMenuSyncTime { get { return _contextMenuSyncTime; } set { _contextMenuSyncTime = value; NotifyPropertyChanged("ContextMenuSyncTime"); } }
        int _contextMenuSyncTime = 5;
        private bool _contextMenuSyncNach_1_Minute;
        private bool _contextMenuSyncNach_3_Minute;
        private bool _contextMenuSyncNach_5_Minute;
        private bool _contextMenuSyncNach_10_Minute;

        public bool ContextMenuSyncNach_1_Minute 
        { 
            get
            { 
                return _contextMenuSyncNach_1_Minute; 
            } 
            set
            { 
                _contextMenuSyncNach_1_Minute = value; 
                NotifyPropertyChanged("ContextMenuSyncNach_1_Minute"); 
            } 
        }

        public bool ContextMenuSyncNach_3_Minute
        {
            get
            {
                return _contextMenuSyncNach_3_Minute;
            }
            set
            {
                _contextMenuSyncNach_3_Minute = value;
                NotifyPropertyChanged("ContextMenuSyncNach_3_Minute");
            }
        }

        public bool ContextMenuSyncNach_5_Minute
        {
            get
            {
                return _contextMenuSyncNach_5_Minute;
            }
            set
            {
                _contextMenuSyncNach_5_Minute = value;
                NotifyPropertyChanged("ContextMenuSyncNach_5_Minute");
            }
        }
        public bool ContextMenuSyncNach_10_Minute
        {
            get
            {
                return _contextMenuSyncNach_10_Minute;
            }
            set
            {
                _contextMenuSyncNach_10_Minute = value;
                NotifyPropertyChanged("ContextMenuSyncNach_10_Minute");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given property name, or does nothing when there are no
        /// subscribers.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
