/*
 * Code-behind for the administrator tab of the options view. InitializeSettings and FillComboBoxes
 * copy values from ValreRiaIni and the registry into checkboxes and combo boxes. While they run,
 * SavingEnabled is off, so most Checked/Unchecked handlers do not write those values straight
 * back. After that, each handler writes the user's change back to ValreRiaIni or the registry.
 * Actions the tab cannot do itself, such as changing folders, refreshing options or switching
 * tabs, go to the host through the ProcessingKey event via OnProcessingKey. The admin settings
 * rows start collapsed and are expanded by a matching PIN in CheckPinCode. Further handlers cover
 * license and device de-registration, external tools and an info popup bound to this control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;

using ValreRia.Core;
using ValreRia.Core.Device;
using ValreRia.Core.Device.RDP;
using Microsoft.Win32;
using ValreRia.Core.Utilities;
using RalviDor.Localization;
using Path = System.IO.Path;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für ucOptionTabAdministrator.xaml
    /// </summary>
    public partial class ucOptionTabAdministrator : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised through OnProcessingKey to ask the hosting view to act on a ProcessingDNWFKeys
        /// command; the return value of the handler is passed back to the caller.
        /// </summary>
        public event ProcessingKeyDel ProcessingKey;

        /// <summary>
        /// Holds the exchanger started when the RDP option is switched on; it is set to null again
        /// by DisposeInfoExchanger, so at most one instance is alive at a time.
        /// </summary>
        InfoExchanger RdpInfoExchanger;

        #region own functions


        /// <summary>
        /// Backing store written by the debugName setter; the getter below does not read it.
        /// </summary>
        private string _debugName = "";

        /// <summary>
        /// Source label passed as the first argument of every DebugFile.SetDebugText call in this
        /// control; the getter returns a fixed literal.
        /// </summary>
        private string debugName
        {
            get
            {
                return "ucOptionTabAdministrator";
            }
            set
            {
                _debugName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether changes to controls are applied to the registry.
        /// </summary>
        private bool SavingEnabled
        {
            // Both the flag and IsLoaded must be true, so handlers fired before the control is
            // loaded never write settings, even while the flag is true.
            get { return _savingEnabled && IsLoaded; }
            set { _savingEnabled = value; }
        }

        /// <summary>
        /// Null until first read; caches the native handle of the hosting window after the first
        /// lookup.
        /// </summary>
        private int? _parentWindowHandle;

        /// <summary>
        /// Gets the window handle of the window containing this UserControl.
        /// </summary>
        private int parentWindowHandle
        {
            // On first access the handle is looked up and stored in the nullable field; later
            // reads return the cached value without calling Helper again.
            get { return _parentWindowHandle ?? (_parentWindowHandle = Helper.GetWindowHandle(this)).Value; }
            set { _parentWindowHandle = value; }
        }

        /// <summary>
        /// Interpretiert den Registrierungswert \HKCU\Control Panel\Desktop\ForegroundLockTimeout
        /// als int. Im Gegensatz zu OptionsHelper.ForegroundLockTimeout enthält der Setter weder
        /// eine Multiplikation mit 1000, noch wird ein Messagebox angezeigt.
        /// </summary>
        private int ForegroundLockTimeout
        {
            // Reads the timeout from the current user's hive; any missing key, non-integer value
            // or exception yields the default constant instead.
            get
            {
                // Exceptions from opening or reading the key are swallowed, so the getter never
                // throws.
                try {
                    var key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop");
                    if (key != null) {
                        // Asking GetValue for the default means a missing value name already
                        // yields the fallback constant.
                        var value = key.GetValue("ForegroundLockTimeout", DefaultForegroundLockTimeoutInMicroseconds);
                        // Only a boxed int, as returned for a DWORD value, is accepted; a string
                        // or other registry type falls through to the default.
                        if (value is int) return (int)value;
                    }
                } catch {}
                // Reached when the key is missing, the value is not an int or an exception was
                // caught.
                return DefaultForegroundLockTimeoutInMicroseconds;
            }
            // Writes the given number unchanged; the key is opened writable, and a missing key or
            // any failure leaves the registry untouched without an error.
            set
            {
                // Errors such as missing write permission are swallowed, so callers cannot tell
                // whether the write succeeded.
                try {
                    var key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true);
                    // Passing an int makes SetValue store the value as a DWORD.
                    if (key != null) key.SetValue("ForegroundLockTimeout", value);
                } catch {}
            }
        }

        #endregion own functions

        #region own members

        /// <summary>
        /// Fallback for the foreground-lock timeout, also written back when cbForceEOLFileFocus is
        /// unchecked.
        /// </summary>
        private const int DefaultForegroundLockTimeoutInMicroseconds = 200000;

        /// <summary>
        /// Read once when the control is constructed; later changes to ValreRiaIni.IsPlayer do not
        /// affect the rows this flag hides.
        /// </summary>
        private bool isPlayer = ValreRiaIni.IsPlayer;
        /// <summary>
        /// Default true, so handlers can save as soon as the control is loaded, unless an
        /// initialization pass has switched this off.
        /// </summary>
        private bool _savingEnabled = true;

        #endregion own members

        /// <summary>
        /// Replaced by the process returned from Process.Start in btnLeistungsnachweise_Click.
        /// </summary>
        Process thisLNProcess = new Process();

        #region own methodes
         
        #region constructors

        public ucOptionTabAdministrator()
        {
            InitializeComponent();
        }

        #endregion constructors

        /// <summary>
        /// Runs on the Initialized event: settings are loaded first, then the combo boxes are
        /// filled. Both steps disable saving while they set control values.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin UserControl_Initialized", "Begin", false);

            // Sets the checkboxes and row heights and seeds a default PIN if none is stored.
            InitializeSettings();
            DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin UserControl_Initialized", "Middle", false);
            // Fills the two clean-up combo boxes and selects the entries that match the stored day
            // and month values.
            FillComboBoxes();
            DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin UserControl_Initialized", "End", false);
        }

        /// <summary>
        /// Loads every checkbox from its stored value. Saving is turned off for the whole pass, so
        /// the Checked/Unchecked events raised by these assignments do not write the same values
        /// back. The finally block turns saving back on even if a read throws.
        /// </summary>
        internal void InitializeSettings()
        {
            

            try
            {
                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin", false);

                // Player installations collapse the row holding the own-and-free file filter; all
                // others show it at 50 pixels.
                if (isPlayer)
                {
                    OwnAndFreeRow.Height = new GridLength(0, GridUnitType.Pixel);
                }
                else
                {
                    OwnAndFreeRow.Height = new GridLength(50, GridUnitType.Pixel);
                }

                // Must come before the first IsChecked assignment below; otherwise each assignment
                // would fire a handler that writes into ValreRiaIni.
                SavingEnabled = false;

                cbSameView.IsChecked = ValreRiaIni.LayoutSave;
                cbDontShowLockedFolder.IsChecked = ValreRiaIni.DontViewLockedDir;
                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin 1", false);

                cbAuthorTypistListperFolder.IsChecked = ValreRiaIni.SaveListperFolder;

                cbCorrectionWay.IsChecked = ValreRiaIni.CorrectionWay;
                cbPoolClerkCirculation.IsChecked = ValreRiaIni.WithCirculate;

                cbSaveSettingsperWindowsUser.IsChecked = ValreRiaIni.UserProfile;

                // The RDP box is checked only when both DNFrameworkDevices and RDPRemoteDevices
                // read true; RDPRemoteDevices is read only if the first flag is true.
                chkValreRiaRDP.IsChecked = ValreRiaIni.DNFrameworkDevices && (ValreRiaIni.RDPRemoteDevices = ValreRiaIni.RDPRemoteDevices);
                
                // The row hide that follows needs both conditions: the RDP box is unchecked and
                // the session is local. An option that is switched on therefore stays visible in a
                // local session.
                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin 2", false);


                // Wenn die Sitzung nicht remote ist, dann brauchen wir den Regler nicht
                // anzuzeigen.
                if (chkValreRiaRDP.IsChecked != true
                    && !ValreRia.Core.Device.RDP.RDS.IsSessionRemote())
                    OptionsAdministratorSub.RowDefinitions[Grid.GetRow(chkValreRiaRDP)].Height = new GridLength(0);

                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin 3", false);
                cbForceFileNoteInsert.IsChecked = ValreRiaIni.EolRemarkFileLock;

                cbShowWorklistatStart.IsChecked = ValreRiaIni.DictationWorkList;

                // The box state comes from the registry timeout, not from ValreRiaIni: any
                // non-zero value, including the default, checks it.
                cbForceEOLFileFocus.IsChecked = (ForegroundLockTimeout != 0);

                cbAlternateTabStepsEOL.IsChecked = ValreRiaIni.AlternativeTabEOL;

                // Stored LockStatistic is inverted: 0 means locked (checked), any other value
                // unchecked; the handlers write 0 and 1 accordingly.
                cbLockStatistic.IsChecked = (ValreRiaIni.LockStatistic == 0 ? true : false);

                cbEventProtocol.IsChecked = ValreRiaIni.Protocol;

                #region filter attributes

                cbShowOwnandFreeFiles.IsChecked = ValreRiaIni.ShowOnlyShortCut;

                cbDontShowLockedFiles.IsChecked = ValreRiaIni.DontViewStop;

                #endregion filter attributes

                // The PIN is stored encrypted in ValreRiaIni.pca; an empty value means none has
                // been set yet.
                string thisPinCode = ValreRiaIni.pca;
                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin 4", false);
                // When no PIN is stored, a fixed default is encrypted and saved, so CheckPinCode
                // later finds a stored value to compare against.
                if (thisPinCode == "")
                {
                    thisPinCode = Encryption.ValreRiaIniEncryption.Encrypt("4711");
                    ValreRiaIni.pca = thisPinCode;
                }

                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin 5", false);

                // The subscribed products are stored as an integer and cast to the flags enum so
                // single products can be tested with HasFlag.
                CentralFENBETECStoreProducts iPS = (CentralFENBETECStoreProducts)ValreRiaIni.SubscribedCentralProducts;
                if (iPS.HasFlag(CentralFENBETECStoreProducts.DNOffice) || iPS.HasFlag(CentralFENBETECStoreProducts.DNOfficeBasis)
                    || OptionsHelper.GetAboProducts() != Localization.ucOptionTabFENBETECUser.AboTypeNoAbonnement)
                {
                    btnChangeLicense.Visibility = Visibility.Hidden;
                    infoChangeLicense.Visibility = Visibility.Hidden;
                }

                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin 6", false);

                // This test is the negation of the one above. Provided GetAboProducts returns the
                // same value both times, exactly one of the two button pairs is hidden:
                // change-license when an office product or subscription exists, delete-device when
                // none exists.
                if (!iPS.HasFlag(CentralFENBETECStoreProducts.DNOffice) && !iPS.HasFlag(CentralFENBETECStoreProducts.DNOfficeBasis)
                    && OptionsHelper.GetAboProducts() == Localization.ucOptionTabFENBETECUser.AboTypeNoAbonnement)
                {
                    btnDeleteRegisteredDevice.Visibility = Visibility.Hidden;
                    infoDeleteRegisteredDevice.Visibility = Visibility.Hidden;
                }

                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin 7", false);

                // Decides whether the Dragon seat row is shown and, if so, queries the seat count;
                // a failed query only changes the button text.
                SetDragonSeatsCount();

                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "Begin 8", false);
                
            }
            finally { SavingEnabled = true;
                    // Saving is re-enabled here rather than after the try, so an exception while
                    // loading cannot leave the handlers permanently unable to save.
                    DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "end finally", false); }


            DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin Initialize", "end", false);

        }

        /// <summary>
        /// Rebuilds both clean-up combo boxes from scratch and selects the stored values, with
        /// saving disabled for the duration. Clearing the items first means calling this again does
        /// not duplicate the entries.
        /// </summary>
        internal void FillComboBoxes()
        {
            DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin FillComboBox", "Begin", false);
            try
            {
                SavingEnabled = false;
                cbDeleteRowFinishedFiles.Items.Clear();
                string strOff = Localization.ucOptionTabAdministrator.ComboBoxStateOff;

                cbDeleteRowFinishedFiles.Items.Add(strOff);
                // Items 1 to 30 hold the day counts "1" to "30", so for these the item index
                // equals the number of days.
                for (int i = 1; i < 31; i++)
                {
                    cbDeleteRowFinishedFiles.Items.Add(i.ToString());
                }
                // Appended after the 30 day entries, these land at indexes 31 and 32, which the
                // switch below maps from 60 and 90.
                cbDeleteRowFinishedFiles.Items.Add("60");
                cbDeleteRowFinishedFiles.Items.Add("90");
                // When deletion is switched off, the stored day count is ignored and -1 is used as
                // the "off" marker for both the selection and the label.
                int iDelFinishedDelInDays = ValreRiaIni.DelFinishedDicInDays;
                if (!ValreRiaIni.DelFinishedDic)
                {
                    iDelFinishedDelInDays = -1;
                }
                // 0 Aus
                // 31 = 60 Tage
                // 32 = 90 Tage

                int iIndex = 0;
                // Mapping of the stored days to an index: -1 gives 0 (off), 1–30 give the same
                // index, 60 gives 31, 90 gives 32; any other value, such as 0 or 45, selects index
                // 10, the "10" entry.
                if (iDelFinishedDelInDays > -1)
                {
                    switch (iDelFinishedDelInDays)
                    {
                        case 60:
                            iIndex = 31;
                            break;
                        case 90:
                            iIndex = 32;
                            break;
                        default:
                            // Day counts from 1 to 30 fall on the matching "1"–"30" entry;
                            // everything else uses the fixed fallback below.
                            if (iDelFinishedDelInDays > 0 && iDelFinishedDelInDays < 31)
                            {
                                iIndex = iDelFinishedDelInDays;
                            }
                            else
                            {
                                // Out-of-range counts such as 0 or 45 select the "10" entry, while
                                // the label below still shows the stored number.
                                iIndex = 10;
                            }
                            break;
                    }
                }
                // Setting the selected item raises SelectionChanged, so
                // cbDeleteRowFinishedFiles_SelectionChanged runs here with the chosen entry.
                cbDeleteRowFinishedFiles.SelectedItem = cbDeleteRowFinishedFiles.Items.GetItemAt(iIndex);
                // The "##" placeholder in the localized label is replaced by "--" when deletion is
                // off, otherwise by the stored day count.
                tblDeleteRowFinishedFiles.Text = Localization.ucOptionTabAdministrator.DeleteRowFinishedFiles.Replace("##", (iDelFinishedDelInDays == -1) ? "--" : iDelFinishedDelInDays.ToString());

                cbDeleteRowSendedFiles.Items.Clear();
                cbDeleteRowSendedFiles.Items.Add(strOff);
                for (int i1 = 1; i1 < 7; i1++)
                {
                    cbDeleteRowSendedFiles.Items.Add(i1.ToString());
                }
                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin FillComboBox 2", "Begin", false);

                // Month values 1–6 select the entry at the same index; 0, negatives and anything
                // above 6 select index 0, the "off" entry.
                int iDelSendedDelInMonths = ValreRiaIni.DelSendedDicInMonths;
                // 0 Aus
                // 1-6 Monat
                if (iDelSendedDelInMonths > -1)
                {
                    if (iDelSendedDelInMonths > 0 && iDelSendedDelInMonths < 7)
                    {
                        iIndex = iDelSendedDelInMonths;
                    }
                    else
                    {
                        iIndex = 0;
                    }
                }
                else
                {
                    iIndex = 0;
                }
                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin FillComboBox 2.1", "Select Index", false);
                // As with the first combo box, this assignment raises SelectionChanged and runs
                // cbDeleteRowSendedFiles_SelectionChanged.
                cbDeleteRowSendedFiles.SelectedItem = cbDeleteRowSendedFiles.Items.GetItemAt(iIndex);
                tblDeleteRowSendedFiles.Text = Localization.ucOptionTabAdministrator.DeleteRowSendedFiles.Replace("##", (iDelSendedDelInMonths == -1) ? "--" : iDelSendedDelInMonths.ToString());

                DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin FillComboBox 3", "", false);
            }
            finally { SavingEnabled = true; }

            DebugFile.SetDebugText(debugName, (int)DebugFile.Levels.TabUserControl, "TabAdmin FillComboBox", "End", false);
        }

        #endregion own methodes

        #region CorrectionWay
        private void cbCorrectionWay_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the correction way collapses the grid row holding the pool-clerk
            // circulation option and stores true; no SavingEnabled check is made here.
            int iRow = Grid.GetRow(PoolClerkCirculation);
            OptionsAdministratorSub.RowDefinitions[iRow].Height = new GridLength(0, GridUnitType.Pixel);
            ValreRiaIni.CorrectionWay = true;
        }

        private void cbCorrectionWay_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking also collapses that row and hides the control itself before storing
            // false.
            PoolClerkCirculation.Visibility = Visibility.Hidden;
            int iRow = Grid.GetRow(PoolClerkCirculation);
            OptionsAdministratorSub.RowDefinitions[iRow].Height = new GridLength(0, GridUnitType.Pixel);
            ValreRiaIni.CorrectionWay = false;
        }
        #endregion CorrectionWay 

        /// <summary>
        /// Updates the label and both deletion settings from the chosen entry: "off" stores
        /// DelFinishedDic false and days -1; e.g. "60" stores true and 60.
        /// </summary>
        private void cbDeleteRowFinishedFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbDeleteRowFinishedFiles.SelectedIndex > -1)
            {
                // The entry text is read instead of the index because the index does not equal the
                // day count for the 60 and 90 entries.
                string thisSelected = cbDeleteRowFinishedFiles.Items[cbDeleteRowFinishedFiles.SelectedIndex].ToString();
                tblDeleteRowFinishedFiles.Text = Localization.ucOptionTabAdministrator.DeleteRowFinishedFiles.Replace("##", (thisSelected == Localization.ucOptionTabAdministrator.ComboBoxStateOff) ? "--" : thisSelected);
                ValreRiaIni.DelFinishedDic = ((thisSelected == Localization.ucOptionTabAdministrator.ComboBoxStateOff) ? false : true);
                // Convert.ToInt32 would throw on a non-numeric entry; every entry added by
                // FillComboBoxes other than "off" is a number.
                ValreRiaIni.DelFinishedDicInDays = (thisSelected == Localization.ucOptionTabAdministrator.ComboBoxStateOff) ? -1 : Convert.ToInt32(thisSelected);
            }
        }

        /// <summary>
        /// Like the other checkbox handler pairs below, this writes one ValreRiaIni flag and only
        /// while SavingEnabled is true, so values set by InitializeSettings are not written back.
        /// </summary>
        private void cbSameView_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.LayoutSave = true;
            }
        }

        private void cbSameView_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.LayoutSave = false;
            }
        }

        private void cbDontShowLockedFolder_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.DontViewLockedDir = true;
            }
        }

        private void cbDontShowLockedFolder_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.DontViewLockedDir = false;
            }
        }

        private void cbAuthorTypistListperFolder_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.SaveListperFolder = true;
            }
        }

        private void cbAuthorTypistListperFolder_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.SaveListperFolder = false;
            }
        }

        private void cbPoolClerkCirculation_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.WithCirculate = true;
            }
        }

        private void cbPoolClerkCirculation_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.WithCirculate = false;
            }
        }

        #region cbSaveSettingsperWindowsUser
        /// <summary>
        /// Switches to per-Windows-user settings. If the stored base path lacks %username%, the
        /// segment is appended and the owner picture files are moved into the new per-user clip
        /// folder. The user ini is then set up and the host is told about the new folder and asked
        /// to refresh all options.
        /// </summary>
        private void cbSaveSettingsperWindowsUser_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                // The unaltered path keeps the literal %username% placeholder, so the containment
                // check below can see whether the path is already per user.
                string dataPath = ValreRiaIni.LocalBasePath_unaltered;

                // A path that already contains %username%, in any casing, is left as it is and no
                // clip files are moved.
                if (!Helper.Contains(dataPath, "%username%", StringComparison.OrdinalIgnoreCase))
                {
                    // move all dnsclip files of the single-user version to the %username% folder.
                    string sourceClipDir = Path.Combine(ValreRiaIni.LocalBasePath, "_dnsclip");

                    // Example: "D:\Data" becomes "D:\Data\%username%"; the stored value keeps the
                    // placeholder text.
                    dataPath = Path.Combine(dataPath, "%username%");
                    ValreRiaIni.LocalBasePath_unaltered = dataPath;

                    try
                    {
                        // LocalBasePath is read once before the stored path changes, for the
                        // source, and once after, for the target. Any exception from the move is
                        // swallowed, so the option is still switched on.
                        MoveOrDeleteDnsclipOwnerFiles(sourceClipDir, Path.Combine(ValreRiaIni.LocalBasePath, "_dnsclip"));
                    }
                    catch (Exception ex1)
                    {
                    }
                }
                // These steps run after the path update, so the user ini and refreshed
                // infrastructure use the new per-user base path.
                ValreRiaIni.EstablishUserIniFile();
                ValreRiaIni.PurgeOwnerRelatedData();
                ValreRiaIni.UserProfile = true;
                ValreRiaIni.RefreshCachedInfrastructure();
                // The path sent to the host is the unaltered one, still containing the
                // placeholder.
                OnProcessingKey(ProcessingDNWFKeys.DataFolderTabChangeLocalFolder, dataPath);
                OnProcessingKey(ProcessingDNWFKeys.RefreshAllOptions, null);
            }
        }

        /// <summary>
        /// Moves (if the new folder does not already have an image) or deletes a var amount of files if an image has been found.
        /// varAmount beinhaltet alle Dateien die zum Picture die Extension setzen können.
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <param name="targetDir"></param>
        private void MoveOrDeleteDnsclipOwnerFiles(string sourceDir, string targetDir)
        {
            // Looks for the owner picture in the source folder; without one there is nothing to
            // move or delete and the method returns at once.
            string oldPicture = OptionsHelper.SearchForOwnUserPicture(sourceDir);
            if (string.IsNullOrEmpty(oldPicture))
                return;
            // Collects every file in the source folder that shares the picture's base name,
            // whatever its extension; e.g. a picture "me.png" yields the pattern "me.*", matching
            // "me.png" and "me.txt".
            var varAmount = Directory.GetFiles(sourceDir, Path.ChangeExtension(Path.GetFileName(oldPicture), "*"));
            
            // CreateDirectory does nothing if the folder already exists, so the target exists
            // before it is searched or moved into.
            Directory.CreateDirectory(targetDir);

            // move only if there isn't a file with the same name in the new picture.
            string newPicture = OptionsHelper.SearchForOwnUserPicture(targetDir);
            // With no picture in the target yet, the source files are moved there, each under its
            // own file name.
            if (string.IsNullOrEmpty(newPicture))
            {
                // Each file is moved in its own try block, so one failing move does not stop the
                // others.
                foreach (string filePath in varAmount)
                {
                    try
                    {
                        FileSystemHelper.LoggedFileMove(
                            filePath, 
                            Path.Combine(targetDir, Path.GetFileName(filePath)), 
                            "DTSL.ucOptionTabAdministrator.MoveOrDeleteDnsclipOwnerFiles",
                            "");
                    }
                    catch (Exception ex) { }
                }
            }
                // The delete pass runs only when targetDir already had a picture. The source
                // copies are then removed, so the existing target picture stays.
                if (!string.IsNullOrEmpty(newPicture))
                foreach (string filePath in varAmount)
                {
                    try
                    {
                        FileSystemHelper.LoggedFileDelete(
                            filePath,
                            "DTSL.ucOptionTabAdministrator.MoveOrDeleteDnsclipOwnerFiles",
                            "");
                    }
                    catch (Exception ex) { }
                }
        }

        /// <summary>
        /// Switches back to shared settings. The trailing %username% segment is stripped from the
        /// stored base path and the host is told about the folder and asked to refresh. Unlike the
        /// checked path, no files are moved.
        /// </summary>
        private void cbSaveSettingsperWindowsUser_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.UserProfile = false;
                ValreRiaIni.RefreshCachedInfrastructure();

                // Read after UserProfile is set to false and the cached infrastructure is
                // refreshed.
                string dataPath = ValreRiaIni.LocalBasePath_unaltered;
                
                // Both forms, with and without a trailing backslash, are recognised, ignoring
                // case.
                if (dataPath.EndsWith("\\%username%\\", StringComparison.OrdinalIgnoreCase)
                    || dataPath.EndsWith("\\%username%", StringComparison.OrdinalIgnoreCase))
                    dataPath = dataPath.Remove(dataPath.Length - 11);
                OnProcessingKey(ProcessingDNWFKeys.DataFolderTabChangeLocalFolder, dataPath);
                OnProcessingKey(ProcessingDNWFKeys.RefreshAllOptions, null);
            }
        }
        #endregion cbSaveSettingsperWindowsUser
        #region chkValreRiaRDP
        /// <summary>
        /// Turns on both device flags, restarts the RDP info exchange and tells the user to restart
        /// the program. The message is shown through WithoutFolderCheck with the ProcessingKey
        /// delegate.
        /// </summary>
        private void chkValreRiaRDP_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.DNFrameworkDevices = true;
                ValreRiaIni.RDPRemoteDevices = true;

                // Any exchanger still running from an earlier toggle is unsubscribed and disposed
                // before a new one is created.
                DisposeInfoExchanger();
                RdpInfoExchanger = new InfoExchanger();
                // The handler is attached before Start so a Finished event raised during the run
                // is not missed.
                RdpInfoExchanger.Finished += RdpInfoExchange_Finished;
                RdpInfoExchanger.Start();

                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, 
                    Localization.ucOptionsBridge.MsgHeaderRestartProgram, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify));
            }
        }

        /// <summary>
        /// Clears only RDPRemoteDevices; DNFrameworkDevices stays as it is. Stops any running
        /// exchange and shows the same restart message.
        /// </summary>
        private void chkValreRiaRDP_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.RDPRemoteDevices = false;

                DisposeInfoExchanger();

                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, 
                    Localization.ucOptionsBridge.MsgHeaderRestartProgram, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify));
            }
        }

        /// <summary>
        /// Called when the exchanger finishes. The add-in-missing message appears only for the Rdp
        /// result and only while the tab is visible. The exchanger is disposed in every case.
        /// </summary>
        void RdpInfoExchange_Finished(object sender, InfoExchanger.Progress e)
        {
            // The message is queued on the control's Dispatcher with BeginInvoke instead of being
            // shown directly from the event handler.
            if (e == InfoExchanger.Progress.Rdp
                && IsVisible)
                Dispatcher.BeginInvoke(new Action<ProcessingKeyDel, Action>(OptionsHelper.WithoutFolderCheck),
                    ProcessingKey, (Action)(() => DNFrameworkDevice.ShowRdpAddinMissingMessage(parentWindowHandle)));

            // Disposes after queuing the message; the queued action does not use the exchanger.
            DisposeInfoExchanger();
        }

        /// <summary>
        /// Safe to call repeatedly: once the field is null, later calls do nothing.
        /// </summary>
        void DisposeInfoExchanger()
        {
            if (RdpInfoExchanger != null)
            {
                // Unsubscribing first means the disposed instance can no longer call back into
                // this control.
                RdpInfoExchanger.Finished -= RdpInfoExchange_Finished;
                RdpInfoExchanger.Dispose();
                RdpInfoExchanger = null;
            }
        }
        #endregion chkValreRiaRDP

        private void cbForceFileNoteInsert_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.EolRemarkFileLock = true;
            }
        }

        private void cbForceFileNoteInsert_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.EolRemarkFileLock = false;
            }
        }

        private void cbShowWorklistatStart_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.DictationWorkList = true;
            }
        }

        private void cbShowWorklistatStart_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.DictationWorkList = false;
            }
        }


        #region ForceEOLFileFocus
        /// <summary>
        /// Writes 0 as the foreground-lock timeout to the registry and asks for a computer restart;
        /// the registry setter swallows errors, so the message also appears when the write failed.
        /// </summary>
        private void cbForceEOLFileFocus_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ForegroundLockTimeout = 0;
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartComputer, 
                    Localization.ucOptionsBridge.MsgHeaderRestartProgram, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify));
            }
        }

        /// <summary>
        /// Restores the default timeout constant in the registry and shows the same restart
        /// request.
        /// </summary>
        private void cbForceEOLFileFocus_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ForegroundLockTimeout = DefaultForegroundLockTimeoutInMicroseconds;
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartComputer, 
                    Localization.ucOptionsBridge.MsgHeaderRestartProgram, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify));
            }
        }
        #endregion
        #region AlternateTabStepsEOL

        private void cbAlternateTabStepsEOL_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.AlternativeTabEOL = true;
            }
        }

        private void cbAlternateTabStepsEOL_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.AlternativeTabEOL = false;
            }
        }
        #endregion

        #region LockStatistic
        /// <summary>
        /// Writes 0 for locked, matching the inverted reading in InitializeSettings.
        /// </summary>
        private void cbLockStatistic_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.LockStatistic = 0;
            }
        }

        /// <summary>
        /// Writes 1 for unlocked; InitializeSettings reads any non-zero value as unchecked.
        /// </summary>
        private void cbLockStatistic_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.LockStatistic = 1;
            }
        }

        #endregion LockStatistic
        #region EventProtocol
        private void cbEventProtocol_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.Protocol = true;
            }
        }

        private void cbEventProtocol_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.Protocol = false;
            }
        }
        #endregion EventProtocol

        #region filter attributes

        private void cbShowOwnandFreeFiles_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.ShowOnlyShortCut = true;
            }
        }

        private void cbShowOwnandFreeFiles_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.ShowOnlyShortCut = false;
            }
        }

        private void cbDontShowLockedFiles_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.DontViewStop = true;
            }
        }

        private void cbDontShowLockedFiles_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.DontViewStop = false;
            }
        }
        #endregion filter attributes           

        /// <summary>
        /// Opens the ini file in Notepad: the copy in the roaming application data folder when
        /// settings are per user, otherwise the one in the Windows folder.
        /// </summary>
        private void btnShowValreRiaIni_Click(object sender, RoutedEventArgs e)
        {
            // Both paths are built up front; only the one matching UserProfile is passed to
            // Notepad, and whether the file exists is not checked here.
            string valreRiaIniPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "valreria.ini");
            string appDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "valreria.ini");

            if (ValreRiaIni.UserProfile)
            {
                Process.Start("notepad.exe", appDataFolderPath);
            }
            else
            {
                Process.Start("notepad.exe", valreRiaIniPath);
            }
        }

        /// <summary>
        /// Starts the longfile.exe tool from the application's base directory if it is there,
        /// otherwise shows an error message through WithoutFolderCheck.
        /// </summary>
        private void btnTestFileSystem_Click(object sender, RoutedEventArgs e)
        {
            string longFileLittlePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "longfile.exe");
            if (File.Exists(longFileLittlePath))
            {
                Process.Start(longFileLittlePath, "");
            }
            else
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionTabAdministrator.ErrMsgFileDoesntExistLongFileExe,
                    Localization.ucOptionTabAdministrator.ErrMsgFileDoesntExistLongFileExeHeader, false, MessageWindow.MainButtons.OK, null, TextAlignment.Left));
                
            }
        }

        private void btnChangeLicense_Click(object sender, RoutedEventArgs e)
        {            
             
             // The license change itself is done by the host; this control only sends the command
             // key with an empty value.
             OnProcessingKey(ProcessingDNWFKeys.AdministratorChangeChiffre, "");
              
        }

       

        private void btnEditLists_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.AdministratorOpenEditLists, "");
        }


        #region pinCode

        /// <summary>
        /// Return submits the PIN; the box is also checked on losing focus and when the fourth
        /// character is typed.
        /// </summary>
        private void AdminPinCode_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                CheckPinCode(AdminPinCode.Password);
            }

        }

        private void AdminPinCode_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckPinCode(AdminPinCode.Password);
        }

        /// <summary>
        /// Compares the entered text with the decrypted stored PIN. On a match it expands the admin
        /// settings row to Auto height and shows the lock and set-new-PIN rows at 50 pixels. Empty
        /// input does nothing, and a wrong PIN changes nothing on screen.
        /// </summary>
        private bool CheckPinCode(string thisPinCode)
        {
            bool bAllow = false;
            if (thisPinCode != "")
            {
                string storedPinCode = ValreRiaIni.pca;
                // If no PIN is stored yet, the default is saved in encrypted form and the
                // comparison uses the plain default directly, without decrypting.
                if (storedPinCode == "")
                {
                    ValreRiaIni.pca = Encryption.ValreRiaIniEncryption.Encrypt("4711");
                    storedPinCode = "4711";
                }
                else
                {
                    storedPinCode = Encryption.ValreRiaIniEncryption.Decrypt(storedPinCode);
                }
                if (storedPinCode == thisPinCode)
                {
                    int iRow = Grid.GetRow(OptionsAdministratorSub);
                    // Auto height lets the admin settings row size to its content instead of a
                    // fixed pixel value.
                    OptionsAdministrator.RowDefinitions[iRow].Height = new GridLength(1, GridUnitType.Auto); //for autoHeight we need Auto
                    iRow = Grid.GetRow(btnLockAdmin);
                    PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(50, GridUnitType.Pixel);
                    iRow = Grid.GetRow(btnSetNewPincode);
                    PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(50, GridUnitType.Pixel);
                }
            }
            return bAllow;

        }


        /// <summary>
        /// Locks the admin area again: collapses the settings row, the lock and set-new-PIN rows
        /// and the PIN change panel, then clears the PIN box.
        /// </summary>
        private void btnLockAdmin_Click(object sender, RoutedEventArgs e)
        {
            int iRow = Grid.GetRow(OptionsAdministratorSub);
            OptionsAdministrator.RowDefinitions[iRow].Height = new GridLength(0, GridUnitType.Pixel);
            iRow = Grid.GetRow(btnLockAdmin);
            PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(0, GridUnitType.Pixel);
            iRow = Grid.GetRow(btnSetNewPincode);
            PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(0, GridUnitType.Pixel);
            iRow = Grid.GetRow(ChangeAdminPin);
            PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(0, GridUnitType.Pixel);
            // Clearing the box raises PasswordChanged with length 0, which does not reach the
            // 4-character check, so no re-unlock happens.
            AdminPinCode.Password = ""; // empty passwort box

        }

        /// <summary>
        /// Checks the PIN as soon as exactly four characters are typed; longer PINs are checked
        /// only on Return or lost focus.
        /// </summary>
        private void AdminPinCode_PasswordChanged(object sender, TextChangedEventArgs e)
        {
            if (AdminPinCode.Password.Length == 4)
            {
                CheckPinCode(AdminPinCode.Password);
            }
        }

        /// <summary>
        /// Return in the repeat field moves focus to the change button; it does not click it.
        /// </summary>
        private void pwNewUserPinCodeRepeat_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnChangePincode.Focus();
            }
        }

        private void pwNewUserPinCode_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                pwNewUserPinCodeRepeat.Focus();
            }
        }


        /// <summary>
        /// Saves a new PIN only when both fields are non-empty and equal; otherwise it shows an
        /// error and leaves the panel open. On success it collapses the change panel and shows the
        /// set-new-PIN button again.
        /// </summary>
        private void btnChangePincode_Click(object sender, RoutedEventArgs e)
        {
            bool bValid = false;
            // No length or character rules apply: any non-empty matching pair is accepted.
            if (pwNewUserPinCode.Password != "" && pwNewUserPinCodeRepeat.Password != "" && pwNewUserPinCode.Password == pwNewUserPinCodeRepeat.Password)
            {
                // Encrypted before storing, matching the Decrypt call in CheckPinCode.
                ValreRiaIni.pca = Encryption.ValreRiaIniEncryption.Encrypt(pwNewUserPinCode.Password);
                // Putting the new PIN into the login box raises PasswordChanged; a 4-character PIN
                // is then checked against the value just stored and matches, so the admin area
                // stays open.
                AdminPinCode.Password = pwNewUserPinCode.Password;
                bValid = true;
            }

            if (!bValid)
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionTabAdministrator.ErrMsgInValidPincode,
                    Localization.ucOptionTabAdministrator.ErrMsgInValidPincodeHeader, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify));
                return;
            }

            int iRow = Grid.GetRow(btnSetNewPincode);
            PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(50, GridUnitType.Pixel);
            iRow = Grid.GetRow(ChangeAdminPin);
            PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(0, GridUnitType.Pixel);
        }

        /// <summary>
        /// Hides the set-new-PIN button row and expands the change panel to Auto height;
        /// btnChangePincode_Click reverses this.
        /// </summary>
        private void btnSetNewPincode_Click(object sender, RoutedEventArgs e)
        {
            int iRow = Grid.GetRow(btnSetNewPincode);
            PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(0, GridUnitType.Pixel);
            iRow = Grid.GetRow(ChangeAdminPin);
            PinCodeGrid.RowDefinitions[iRow].Height = new GridLength(1, GridUnitType.Auto);
        }

        #endregion pinCode
        #region events

        /// <summary>
        /// Two commands are sent in order: first the support tab is made available, then it is
        /// selected.
        /// </summary>
        private void btnShowSupportKK_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.AdministratorShowSupportTab, "");
            OnProcessingKey(ProcessingDNWFKeys.TabSelectedSupport, "");
        }
        #endregion events
        #region helper functions


        /// <summary>
        /// Fires the <see cref="ProcessingKey"/> event.
        /// </summary>
        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            // Copying the delegate into a local means the null check and the call use the same
            // instance, even if a subscriber detaches in between.
            var handler = ProcessingKey;
            // With several subscribers, a multicast delegate call returns the result of the last
            // one; with none, null is returned.
            return handler == null ? (object)null : handler(processKey, keyValue);
        }
        #endregion helper functions


        #region Upgrade

        /// <summary>
        /// Asks the host to delete the owner, then to refresh the user, in that order.
        /// </summary>
        private void tblUserDelete_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.SupportTabDeleteOwner, "");
            OnProcessingKey(ProcessingDNWFKeys.RoutineRefreshUser, "");
        }
        #endregion

        #region Info Popup variables

        // value bindend to the Textblock on the popup
        public string InfoTextDescription { get; set; }
        // value bindend to the header on the popup
        public string InfoTextHeader { get; set; }

        #endregion Info Popup variables

      
        #region Dragon Trail

        private bool isDragonTrailVersion = false;
        /// <summary>
        /// Setting true shows the Dragon seat and upgrade rows at 50 pixels unless this is a player
        /// installation; false or a player hides both. SetDragonSeatsCount also sets the seat row,
        /// so whichever of the two runs last decides its height.
        /// </summary>
        public bool IsDragonTrailVersion
        {
            get
            {
                return isDragonTrailVersion;
            }
            set
            {
                isDragonTrailVersion = value;

                if (value && !isPlayer)
                {
                    DragonSeatsCountRow.Height = new GridLength(50, GridUnitType.Pixel);
                    DragonUpgradeRow.Height = new GridLength(50, GridUnitType.Pixel);
                }
                else
                {
                    DragonSeatsCountRow.Height = new GridLength(0, GridUnitType.Pixel);
                    DragonUpgradeRow.Height = new GridLength(0, GridUnitType.Pixel);
                }
            }
        }
        #endregion 

        #region info popup 
        /// <summary>
        /// This method is triggered when clicking on an info button. 
        /// Depending on the button a text will be generated which will be shown later in the popup. Also a header will be generated.
        /// In the end the popup will be opened.
        /// </summary>
        private void info_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //Info Button listing
            e.Handled = true;
            // The cast assumes every info button is a Rectangle; any other sender type throws
            // InvalidCastException.
            Rectangle thisRec = (Rectangle)(sender);
            // information button header value
            InfoTextHeader = Localization.OptionViewWPF.TabAdmin;
            // Selects the description by the element's XAML name; a name with no case leaves the
            // previous description in place while the header is still reset.
            switch (thisRec.Name)
            {
                case "infoLeistungsnachweise":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_Leistungsnachweise;
                    break;
                   

                case "infoDeleteRegisteredDevice":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_GeraeteRegistrierungLoeschen;
                    break;    
                case "infoDragonUpgrade":                    
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_DragonUpgrade;                    
                break;
                    
                    // Infos der Startseite der Optionen
                    case "infoUserPinCode":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_PIN;
                        break;
                   
                    case "infoSetNewPincode":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_PincodeÄndern;
                        break;
                   
                    case "infoSameView":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_AnsichtDiktatverwaltungEinheitlich;
                        break;
                    case "infoDontShowLockedFolder":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_GesperrteOrdnerAusblenden;
                        break;
                   
                    case "infoAuthorTypistListperFolder":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_AutorenlisteProDiktatordner;
                        break;
                   
                    case "infoCorrectionWay":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_KorrekturwegAktivieren;
                        break;
                   
                    case "infoSaveSettingsperWindowsUser":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_EinstellungenProWindowsBenutzer;
                        break;
                    
                    case "infoValreRiaRDP":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_ValreRiaRDP;
                        break;
                   
                    case "infoForceFileNoteInsert":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_EingabepflichtAkte;
                        break;
                   
                    case "infoShowWorklistatStart":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_DiktatArbeitslisteProgrammstart;
                        break;
                   
                    case "infoForceEOLFileFocus":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_ErzwingeEOLAktennummer;
                        break;

                    case "infoAlternateTabStepsEOL":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_AlternativeTabReihenfolge;
                        break;
                   
                    case "infoLockStatistic":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_StatistikGesperrt;
                        break;
                   
                    case "infoEventProtocol":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_VorgängeProtokollieren;
                        break;

                    case "infoShowOwnandFreeFiles":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_FilterEinstellungen;
                        break;
                    // Both filter options share one description text.
                    case "infoDontShowLockedFiles":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_FilterEinstellungen;
                        break;

                    case "infoDeleteRowFinishedFiles":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_ErledigteDiktateLöschen;
                        break;
                   

                    case "infoShowValreRiaIni":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_ValreriaIniAnzeigen;
                        break;
                   
                    case "infoTestFileSystem":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_DateisystemTesten;
                        break;
                   
                    case "infoChangeLicense":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_LizenzÄndern;
                        break;
                   
                    case "infoEditLists":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_ListenBearbeiten;
                        break;
                   
                    case "infoShowSupportKK":
                        InfoTextDescription = OptionViewInfoMessages.OptionInfo_SupportKKAnzeigen;
                        break;
            }

            // Change notifications are raised before DataContext is set and the popup opened, so
            // the bindings read the new header and description.
            OnPropertyChanged(new PropertyChangedEventArgs("InfoTextHeader"));
            OnPropertyChanged(new PropertyChangedEventArgs("InfoTextDescription"));
            // Binding to this control makes the popup's bindings use InfoTextHeader and
            // InfoTextDescription.
            this.DataContext = this;
            InfoPoint.IsOpen = true;
        }

        // fires the property changed event 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given arguments when at least one listener is attached.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        #endregion info popup

        #region ComboBoxes

        /// <summary>
        /// Writes -1 for "off", otherwise the chosen month count, and fills the "##" placeholder in
        /// the label with "--" or that number.
        /// </summary>
        private void cbDeleteRowSendedFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbDeleteRowSendedFiles.SelectedIndex > -1)
            {
                string thisSelected = cbDeleteRowSendedFiles.Items[cbDeleteRowSendedFiles.SelectedIndex].ToString();
                tblDeleteRowSendedFiles.Text = Localization.ucOptionTabAdministrator.DeleteRowSendedFiles.Replace("##", (thisSelected == Localization.ucOptionTabAdministrator.ComboBoxStateOff) ? "--" : thisSelected);
                ValreRiaIni.DelSendedDicInMonths = (thisSelected == Localization.ucOptionTabAdministrator.ComboBoxStateOff) ? -1 : Convert.ToInt32(thisSelected);
            }
        }

        #endregion ComboBoxes

        #region Dragon Upgrade

        /// <summary>
        /// Decides whether the Dragon seat row is shown and fills its button text. Short license
        /// IDs, the two excluded prefixes, or the basis product with AboLizenzModell 1 hide the
        /// row. Otherwise the seat count is fetched with either the registration data (office
        /// product) or the stored user number and password.
        /// </summary>
        private void SetDragonSeatsCount()
        {
            var currentLizenz = ValreRiaIni.ChiffreID;
            CentralFENBETECStoreProducts licensedProducts = (CentralFENBETECStoreProducts)ValreRiaIni.SubscribedCentralProducts;
            int DragonSeatsCount = 0;
            // The length test comes first, so Substring(0, 5) only runs on IDs with at least 5
            // characters; the prefix test ignores case through ToLower.
            if ((currentLizenz.Length < 5)
                || (currentLizenz.Substring(0, 5).ToLower() == "fv000") || (currentLizenz.Substring(0, 5).ToLower() == "cv000") 
                || ((licensedProducts.HasFlag(CentralFENBETECStoreProducts.DNOfficeBasis)) && (ValreRiaIni.AboLizenzModell == 1)))            
            {
                DragonSeatsCountRow.Height = new GridLength(0, GridUnitType.Pixel);
                return;
            }
            else
            {
                DragonSeatsCountRow.Height = new GridLength(50, GridUnitType.Pixel);
                // With the office product, credentials come from the parsed registration data;
                // otherwise from the user and password stored in ValreRiaIni.
                if (licensedProducts.HasFlag(CentralFENBETECStoreProducts.DNOffice))
                {

                    // The as-cast yields null if the parsed data is not the V0 type; the member
                    // access that follows is inside the try, so that case also shows the
                    // no-connection text.
                    var fenbetecRegistrationDataV0 = FENBETECRegistrationData.ParseIniValue(null) as FENBETECRegistrationDataV0;
                    try
                    {

                        // Any exception from the service call or the data access is caught and
                        // shown as the no-connection message instead of a count.
                        DragonSeatsCount = FENBETECAboServices.CountDragonSeats(fenbetecRegistrationDataV0.FENBETECUserNumber, fenbetecRegistrationDataV0.FENBETECPassword);
                        btnDragonSeatsCount.Content = Localization.ucOptionTabAdministrator.RowDragonSeatsCount + DragonSeatsCount;
                    }
                    catch
                    {
                        btnDragonSeatsCount.Content = Localization.ucOptionTabAdministrator.MessageDragonSeatsNoConnection;

                    }
                }
                else
                {
                    try
                    {
                        string fenbetecUser = ValreRiaIni.FENBETECUser;
                        // An empty or non-numeric stored user skips the service call and shows a
                        // count of 0.
                        if ((fenbetecUser != "") && (Common.IsNumeric(fenbetecUser)))
                        {
                            int fenbetecNumber = Convert.ToInt32(fenbetecUser);
                            DragonSeatsCount = FENBETECAboServices.CountDragonSeats(fenbetecNumber, ValreRiaIni.FENBETECPassword);
                        }
                        else { DragonSeatsCount = 0; }

                        btnDragonSeatsCount.Content = Localization.ucOptionTabAdministrator.RowDragonSeatsCount + DragonSeatsCount;

                    }
                    catch
                    {
                        btnDragonSeatsCount.Content = Localization.ucOptionTabAdministrator.MessageDragonSeatsNoConnection;

                    }
                }

            }
        }
        /// <summary>
        /// Uses the same license test as SetDragonSeatsCount. Excluded licenses get the license
        /// message; the office product opens the web portal with the user number; all others get
        /// the player message.
        /// </summary>
        private void btnDragonUpgrade_Click(object sender, RoutedEventArgs e)
        {
            var currentLizenz = ValreRiaIni.ChiffreID;
            CentralFENBETECStoreProducts licensedProducts = (CentralFENBETECStoreProducts)ValreRiaIni.SubscribedCentralProducts;
            if ((currentLizenz.Length < 5)
                || (currentLizenz.Substring(0, 5).ToLower() == "fv000") || (currentLizenz.Substring(0, 5).ToLower() == "cv000") 
                || ((licensedProducts.HasFlag(CentralFENBETECStoreProducts.DNOfficeBasis)) && (ValreRiaIni.AboLizenzModell == 1)))                             
            {   
                var infoHereInDnTrailOrDNPlayer = Localization.ucOptionTabAdministrator.MessageChiffre;
                var info2 = Localization.ucOptionTabAdministrator.MessageLinkVorOrtPartner;
                ShowMessageDNDragonUpgrade(infoHereInDnTrailOrDNPlayer, info2);
                return;
            }
            // Reached only for licenses that passed the test above.
            if(licensedProducts.HasFlag(CentralFENBETECStoreProducts.DNOffice))
            {
                var fenbetecRegistrationDataV0 = FENBETECRegistrationData.ParseIniValue(null) as FENBETECRegistrationDataV0;
                if (fenbetecRegistrationDataV0 != null)
                {
                    // Opens a web portal address in the default handler, passing the registration
                    // user number as a query value; nothing happens if the registration data could
                    // not be parsed.
                    Process.Start("https://portal.vendor.example/research/login.asp?m=" + fenbetecRegistrationDataV0.FENBETECUserNumber.ToString());                     
                }
            }  
            else
            {
                var inDnTrailOrDNPlayer = Localization.ucOptionTabAdministrator.MessagePCRecorderPlayer;
                var info2 = Localization.ucOptionTabAdministrator.MessageLinkVorOrtPartner;
                ShowMessageDNDragonUpgrade(inDnTrailOrDNPlayer, info2);
            }
        }
        /// <summary>
        /// Builds a dialog from the message text: plain text parts are appended normally and parts
        /// enclosed in link tags are appended as web links to the given address. The dialog is
        /// shown modally.
        /// </summary>
        private void ShowMessageDNDragonUpgrade(string messageBody, string linkOfPartner)
        {
            var message = new MessageWindow() {ShowDontShowAgain = false};
            var messageText = messageBody;
            message.Title = Localization.ucOptionTabAdministrator.MessageTitleDragonUpgrade;            
                
            // Scans the text from startpos. Example: "A ###LINK###B###/LINK### C" appends "A " as
            // text, "B" as a link, then " C" as text once no further start tag is found.
            int startpos = 0;
            while (true)
            {
                //searching for paired "###LINK###" "###/LINK###"
                int iStartTag1W1 = messageText.IndexOf("###LINK###", startpos);
                if (iStartTag1W1 == -1)
                {
                    message.Append(messageText.Substring(startpos), MessageWindow.TextFontStyle.Normal);
                    break;
                }
                message.Append(messageText.Substring(startpos, iStartTag1W1 - startpos), MessageWindow.TextFontStyle.Normal);
                // 10 is the length of the start tag, so startpos lands on the first character of
                // the link text.
                startpos = iStartTag1W1 + 10;
                int iStartTag2W1 = messageText.IndexOf("###/LINK###", startpos);
                if (iStartTag2W1 == -1)
                {
                    // A start tag with no closing tag turns the rest of the text into a link and
                    // ends the loop.
                    message.AppendWebLink(messageText.Substring(startpos), linkOfPartner);
                    break; //es muss auch die letzte sein                                                                 
                }
                message.AppendWebLink(messageText.Substring(startpos, iStartTag2W1 - startpos), linkOfPartner);
                // 11 is the length of the closing tag, so scanning resumes right after it.
                startpos = iStartTag2W1 + 11;
            }            
            message.ShowDialog(); 
        }
        #endregion Dragon Upgrade

        #region De-Registration Single Device

        /// <summary>
        /// De-registers this device at most once per day. The DMU registration is removed with the
        /// stored user credentials, and then the four product registrations are removed with the
        /// parsed registration data. Each call has its own try, so one failure does not stop the
        /// others, and only the last exception is reported.
        /// </summary>
        private void btnDeleteRegisteredDevice_Click(object sender, RoutedEventArgs e)
        {
            bool bNext = false;
            string lastUnRegisterDate = ValreRiaIni.DRDate;
             var dateFormatProvider = System.Globalization.CultureInfo.InvariantCulture;
            // An empty stored date means no earlier de-registration, so the action is allowed at
            // once.
            if (lastUnRegisterDate == "")
            {
                bNext = true;
            }
            else
            {
                // The stored date must match yyyyMMdd exactly; a value in any other format makes
                // ParseExact throw, which is not caught here.
                var tmpOldDate = DateTime.ParseExact(lastUnRegisterDate, "yyyyMMdd", dateFormatProvider);
                // The parsed date is midnight of the stored day, so a date stored yesterday allows
                // a new run at 09:00 today (33 hours), while a date stored today is always under
                // one day and blocks.
                if((DateTime.Now - tmpOldDate).TotalDays >= 1)
                {
                    bNext = true;
                }
                else
                {
                    MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionTabAdministrator.MessageGeraetDeRegistriertProTag, 
                        Localization.ucOptionTabAdministrator.MessageHeaderGeraetDeRegistriertProTag, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify);
                }
            }

            if(bNext)
            {
                // Today's date is stored before any de-registration is attempted, so the day
                // counts as used even if every call below fails.
                lastUnRegisterDate = DateTime.Now.ToString("yyyyMMdd");
                ValreRiaIni.DRDate = lastUnRegisterDate;
                // Holds the most recent failure; a later failure overwrites an earlier one.
                Exception unregisterError = null;
                int fenbetecUserIdent = -1;
                // The "##" placeholder is replaced by the computer name, so the success message
                // names this machine.
                string messageInfo = Localization.ucOptionTabAdministrator.MessageGeraetDerigistriert.Replace("##", System.Windows.Forms.SystemInformation.ComputerName.ToString());
                // The DMU registration is removed only for a positive numeric user. The stored
                // password is used, falling back to GtSim, and the call is skipped when both are
                // empty. The message is shown only when the call did not fail.
                if(Int32.TryParse(ValreRiaIni.FENBETECUser, out fenbetecUserIdent) && fenbetecUserIdent > 0)
                {
                    string sPassword = ValreRiaIni.FENBETECPassword;
                    if(string.IsNullOrEmpty(sPassword))
                    {
                        sPassword = ValreRiaIni.GtSim;
                    }
                    if(!string.IsNullOrEmpty(sPassword))
                    {
                        try
                        {
                            DevicesRegistry.UnregisterDevice("DMU", fenbetecUserIdent, sPassword, false);
                        }
                        catch (Exception ex )
                        {
                            // Fehler bei der De-Registrierung werden gemerkt.
                            unregisterError = ex;
                        }
                    }
                    if (unregisterError == null)
                        MessageWindow.ShowMessage(parentWindowHandle, messageInfo, Localization.ucOptionTabAdministrator.MessageHeaderGeraetDeregistriert, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify);
                }
                
                // Product registrations are removed only if the stored registration data parses as
                // the V0 type; otherwise this block is skipped.
                var fenbetecRegistrationDataV0 = FENBETECRegistrationData.ParseIniValue(null) as FENBETECRegistrationDataV0;

                if (fenbetecRegistrationDataV0 != null)
                {
                    // Registrierung in der Datenbank löschen


                    try
                    {
                        // Each product is unregistered in its own try, so a failure for one
                        // product does not stop the following ones.
                        DevicesRegistry.UnregisterDevice("DNGOUPGRADE",
                            fenbetecRegistrationDataV0.FENBETECUserNumber, fenbetecRegistrationDataV0.FENBETECPassword, false);

                    }
                    catch (Exception ex) 
                    {// Fehler bei der De-Registrierung werden gemerkt.
                        unregisterError = ex;
                    }

                    try
                    {
                        DevicesRegistry.UnregisterDevice("DNSPRACHERKENNUNG", 
                            fenbetecRegistrationDataV0.FENBETECUserNumber, fenbetecRegistrationDataV0.FENBETECPassword, false);

                    }
                    catch (Exception ex) { unregisterError = ex; }

                    try {
                        DevicesRegistry.UnregisterDevice("DNOFFICE",
                        fenbetecRegistrationDataV0.FENBETECUserNumber, fenbetecRegistrationDataV0.FENBETECPassword, false);
                    }
                    catch (Exception ex) { unregisterError = ex; }


                    try {
                        DevicesRegistry.UnregisterDevice("DNOFFICEBASIS",
                        fenbetecRegistrationDataV0.FENBETECUserNumber, fenbetecRegistrationDataV0.FENBETECPassword, false);
                    }
                    catch (Exception ex) { unregisterError = ex; }

                    

                    // Meldung ausgeben, dass die De-Registrierung erfolgreich war
                    if (unregisterError == null)
                        MessageWindow.ShowMessage(parentWindowHandle, messageInfo, 
                            Localization.ucOptionTabAdministrator.MessageHeaderGeraetDeregistriert, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify);
                }
                // Shown once for the last recorded failure, under the admin tab title; a success
                // message from the DMU step may already have appeared before this.
                if (unregisterError != null)
                    MessageWindow.ShowMessage(parentWindowHandle, unregisterError.Message,
                        Localization.OptionViewWPF.TabAdmin, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify);
            }
        }
        #endregion De-Registration Single Device

        #region Leistungsnachweise

        /// <summary>
        /// Starts the service-record tool. If event logging is off, the user is first asked whether
        /// to turn it on; No cancels. The tool is started only if its executable exists in the dpb
        /// subfolder and no process of that name is already running.
        /// </summary>
        private void btnLeistungsnachweise_Click(object sender, RoutedEventArgs e)
        {
            bool bExec = false;
            // Service records depend on event logging, so the tool is only started when logging is
            // on or the user agrees to switch it on.
            if (ValreRiaIni.Protocol == false)
            {
                if (MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionTabAdministrator.MessageLeistungsnachweise, 
                    Localization.ucOptionTabAdministrator.MessageHeaderLeistungsnachweise, false, MessageWindow.MainButtons.YesNo, null, TextAlignment.Justify) == "YesButton")
                {
                    // Checking the box runs cbEventProtocol_Checked, which stores Protocol true
                    // while SavingEnabled is true.
                    cbEventProtocol.IsChecked = true;
                    bExec = true;
                }
            }
            else
            {
                bExec = true;
            }

            if (bExec)
            {
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb", "ValreRiaLeistungsnachweis.exe")))
                {
                    string exeName = "ValreRiaLeistungsnachweis";
                    string exeFullName = "ValreRiaLeistungsnachweis.exe";

                    // check if exeName is still running (from now!)
                    Process[] byName = Process.GetProcessesByName(exeName);
                    // GetProcessesByName takes the name without ".exe"; any running instance, even
                    // one started elsewhere, stops a second start.
                    if (byName.Length == 0)
                    {
                        var info = new ProcessStartInfo();
                        info.CreateNoWindow = false;
                        // Shell execution is off, so FileName must be the full path built from the
                        // base directory.
                        info.UseShellExecute = false;
                        info.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb", exeFullName);
                        info.WindowStyle = ProcessWindowStyle.Hidden;
                        // The returned process replaces the object stored in thisLNProcess.
                        thisLNProcess = Process.Start(info);
                    }
                }
            }
        }
        #endregion Leistungsnachweise
    }
}
