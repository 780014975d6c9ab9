using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalviDor
{
    /// <summary>
    /// The import view: the device tree (ImportHelper's folder nodes, kept in ImportDeviceInfo.xml), the
    /// dictation files of the chosen folder, and the mobile device types to import from (ini flags of
    /// GetExternMobileDevice). Commands go to the host through ProcessingKey (ucImportViewWFBridge).
    /// </summary>
    public partial class ucWFImport : UserControl
    {
        private const string RemovableDriveID = "DeviceImportRemovableDrive";
        private const string ManuellDeviceID = "DeviceImportManuell";
        /// <summary>
        /// Pseudo path of the node that opens the device type list instead of a file list.
        /// </summary>
        private const string DeviceListPath = "#opendevicelist#";
        /// <summary>
        /// Passed to every node that is scanned for import files.
        /// </summary>
        private static readonly List<string> importExtensions = new List<string>() { ".wav", ".dss", ".ds2", ".amr", ".vmo", ".dvr", ".df", ".msv", ".mp3" };
        private ObservableCollection<ImportHelper.FolderNode> folderNodes;

        public event ProcessingImportKeyDel ProcessingKey;

        public ucWFImport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the saved device tree and adds the removable drives present now.
        /// </summary>
        public void InitializeImport()
        {
            // Load and refresh come before AddRemovableDrives, which changes folderNodes.
            folderNodes = ImportHelper.LoadImportDeviceInfo();
            RefreshDeviceChoice();
            AddRemovableDrives();
        }

        /// <summary>
        /// Brings the removable drives up to date and reads the chosen folder's files again.
        /// </summary>
        public void RefreshView()
        {
            // Before the first load, InitializeImport does the whole job, drives included.
            if (folderNodes == null)
            {
                InitializeImport();
                return;
            }
            AddRemovableDrives();
            ShowNode(deviceTree.SelectedItem as ImportHelper.SystemNodeBase);
        }

        public void RefreshDeviceChoice()
        {
            // One DeviceChoice per enum value, built anew on each call so Active is read from the
            // ini again.
            deviceChoiceList.ItemsSource = Enum.GetValues(typeof(ImportDevices)).Cast<ImportDevices>().Select(d => new DeviceChoice(d)).ToList();
        }

        private void AddRemovableDrives()
        {
            // Drive letters of all ready removable drives, e.g. "EF"; AddImportDeviceInfo adds one node per letter.
            string letters = string.Concat(DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady && d.Name.Length > 1 && d.Name[1] == ':').Select(d => d.Name.Substring(0, 1)));
            // The old removable drive node goes first, so drives that are gone vanish and repeated
            // refreshes add no duplicates.
            ImportHelper.RemoveImportDeviceInfo(folderNodes, RemovableDriveID);
            // Added only when a drive is ready and the four fixed entries are in the list.
            if (letters != "" && folderNodes.Count >= 4)
                folderNodes = ImportHelper.AddImportDeviceInfo(folderNodes, Localization.ImportHelper.DeviceImportExternalDevices, RemovableDriveID, letters, false, importExtensions);
            // Set again because AddImportDeviceInfo hands back the collection to show.
            deviceTree.ItemsSource = folderNodes;
        }

        private void deviceTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ShowNode(e.NewValue as ImportHelper.SystemNodeBase);
        }

        private void ShowNode(ImportHelper.SystemNodeBase node)
        {
            // With no node the file list stays visible but empty, and the header is "".
            bool deviceList = node != null && node.FolderPath == DeviceListPath;
            deviceChoiceList.Visibility = deviceList ? Visibility.Visible : Visibility.Collapsed;
            fileList.Visibility = deviceList ? Visibility.Collapsed : Visibility.Visible;
            headerText.Text = node == null ? "" : (deviceList ? Localization.ucWFImport.LabelHeaderAddDevices : node.FolderPath);
            ImportHelper.FolderNode folder = node as ImportHelper.FolderNode;
            fileList.ItemsSource = (folder != null && !deviceList) ? ImportHelper.ReadAllImportFiles(folder) : null;
        }

        private void buttonAddFolder_Click(object sender, RoutedEventArgs e)
        {
            // The host lets the user pick the folder and answers its path.
            string path = Convert.ToString(OnProcessingKey(TreeImportViewList.ProcessingDNImportKeys.ChooseImportFolder, "", ""));
            // Nothing is added before the tree is loaded or when no existing folder was chosen.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path) || folderNodes == null)
                return;
            // Trailing separators are trimmed, so "D:\Dict\" is named "Dict"; a drive root gives
            // "" and the full path is used as the name.
            string name = Path.GetFileName(path.TrimEnd('\\', '/'));
            // Manual devices go before the four fixed entries at the end, which AddImportDeviceInfo expects there.
            folderNodes.Insert(Math.Max(0, folderNodes.Count - 4), ImportHelper.ScanFolder(name == "" ? path : name, ManuellDeviceID, path, path, importExtensions, true, true));
            // Saved at once, so the new folder is there on the next load.
            ImportHelper.SaveImportDeviceInfo(folderNodes);
        }

        private void fileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlaySelectedFile();
        }

        private void buttonPlay_Click(object sender, RoutedEventArgs e)
        {
            PlaySelectedFile();
        }

        private void PlaySelectedFile()
        {
            ImportFileList file = fileList.SelectedItem as ImportFileList;
            if (file != null)
                OnProcessingKey(TreeImportViewList.ProcessingDNImportKeys.PlayConvertedFiles, "", file.FileFullPath);
        }

        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            // The selected files, or all files of the folder when none is selected.
            IEnumerable<ImportFileList> files = fileList.SelectedItems.Count > 0 ? fileList.SelectedItems.Cast<ImportFileList>() : (fileList.ItemsSource as IEnumerable<ImportFileList>) ?? Enumerable.Empty<ImportFileList>();
            List<string> fileNames = files.Select(f => f.FileFullPath).ToList();
            ImportHelper.SystemNodeBase node = deviceTree.SelectedItem as ImportHelper.SystemNodeBase;
            if (fileNames.Count > 0)
                OnProcessingKey(TreeImportViewList.ProcessingDNImportKeys.ImportFilesToWF, node != null ? node.FolderPath : "", fileNames);
        }

        private object OnProcessingKey(TreeImportViewList.ProcessingDNImportKeys processKey, object subKey, object keyValue)
        {
            ProcessingImportKeyDel handler = ProcessingKey;
            // Null without a handler; ChooseImportFolder then gives "", so no folder is added.
            return handler != null ? handler(processKey, subKey, keyValue) : null;
        }

        /// <summary>
        /// One mobile device type of the list; Active reads and writes its flag in the ini.
        /// </summary>
        public class DeviceChoice
        {
            public DeviceChoice(ImportDevices device)
            {
                Device = device;
            }

            public ImportDevices Device { get; private set; }

            /// <summary>
            /// Underscores of the enum name show as spaces.
            /// </summary>
            public string Name { get { return Device.ToString().Replace('_', ' '); } }

            /// <summary>
            /// Not cached: every read asks ImportHelper, and every set writes the flag at once.
            /// </summary>
            public bool Active
            {
                get { return ImportHelper.GetExternMobileDevice(Device); }
                set { ImportHelper.SetExternMobileDevice(Device, value); }
            }
        }
    }
}
