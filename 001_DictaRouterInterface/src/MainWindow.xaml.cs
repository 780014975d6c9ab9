/*
 * Edits routing rule files kept in one routes folder. Files ending in .rt count as active and .rtp
 * as paused; the list view shows one entry per file, and opening an entry turns the file's lines
 * into editable condition rows in lvRTData. Each row is a DataManager holding a placeholder, a
 * keyword and a value: PopulateRuleFileContent maps stored German tokens to display names for the
 * language value 0 or 1, and ProceedToSaveRule maps them back and writes source, target and
 * condition lines. Edit state lives in shared flags such as _isCreateNewConditionActive,
 * _isRuleNewOrModified and _previouslySelectedRule, which the load, save, navigation and close
 * paths all read. The editor grid is built to end with an add-row that the validation and save
 * loops skip. A RouteEditor.flg file is created in the routes folder at start, a FileSystemWatcher
 * reloads the list when rule files change, and an outside deletion of that flag file starts the
 * save-or-close path.
 */
using DictaRouterInterface.Data;
using DictaRouterInterface.Lib;
using DictaRouterInterface.QRcode;
using DictaRouterInterface.Slider;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DictaRouterInterface
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Read once when the window is created; it is the start folder of the folder browser and
        /// appears in the startup error message when an exception carries no text.
        /// </summary>
        private string _basePathFromRegistry = Global.GetKeyValueFromRegistry("ValreRiaPath");
        /// <summary>
        /// Set when the info tooltip opens; Window_PreviewMouseDown then closes the tooltip on the
        /// next click anywhere and clears the flag, and the info image opens the tooltip only while
        /// the flag is false.
        /// </summary>
        private bool _isInfoToolTipActive;
        private bool _isListContainerHitTestVisible;
        /// <summary>
        /// Set to true by cbx_src_MouseLeave when the source text is a valid email and no recipient
        /// is chosen yet; while true, the save and add-row paths skip some of their incomplete-data
        /// warnings.
        /// </summary>
        private bool _isSourceAnEmail { get; set; }
        /// <summary>
        /// Set by cbx_src_SelectionChanged and used up by cbx_src_MouseLeave, which resets the
        /// first row to the folder layout once and then clears it again.
        /// </summary>
        private bool _isSourceModified { get; set; }
        /// <summary>
        /// True once a recipient row exists; while set, UpdateFirstRowItems leaves row 0 alone and,
        /// for a new rule, SelectSourceFolder keeps the folder browser closed. Going back, source
        /// selection and saving reset it.
        /// </summary>
        private bool _isRecipientSelected { get; set; }
        /// <summary>
        /// Chooses the paused form: PopulateRuleFileContent sets it from the .rtp extension, the
        /// status icons toggle it, and the save path uses it to pick .rtp or .rt for an existing
        /// rule.
        /// </summary>
        private bool _isRulePaused { get; set; }
        /// <summary>
        /// Set when the user goes back to the rule list. While it is true and the flag file was not
        /// reported deleted, DeleteRouteEditorFlagFileAndTerminateProgram neither deletes the flag
        /// file nor shuts down.
        /// </summary>
        private bool _isDefaultViewActive { get; set; }
        /// <summary>
        /// Edit mode flag, true while a rule is being created or edited. The combobox, row, folder
        /// and radio-button handlers act only while it is set, EnableEditMode reads it to make
        /// source and target editable, and DisableEditMode clears it.
        /// </summary>
        private bool _isCreateNewConditionActive { get; set; }
        /// <summary>
        /// Set by most edit handlers; when true, going back to the list or closing the window runs
        /// ConfirmationToSaveEditedContents. Loading a rule resets it to false.
        /// </summary>
        private bool _isRuleNewOrModified { get; set; }
        /// <summary>
        /// True from the New button until an existing rule is opened; while set,
        /// ConfirmationToSaveEditedContents skips its save prompt.
        /// </summary>
        private bool _isCreateNewRule { get; set; }
        /// <summary>
        /// Set when an existing rule is opened; SelectSourceFolder then lets the user pick a new
        /// source folder even after a recipient row was loaded.
        /// </summary>
        private bool _isModifyRule { get; set; }
        /// <summary>
        /// Set by the close command before ConfirmationToSaveEditedContents runs, so that method
        /// skips the normal save prompt during shutdown.
        /// </summary>
        private bool _isEventAppClose { get; set; }
        /// <summary>
        /// Source paths gathered from the existing rules and offered in cbx_src; rebuilt by the New
        /// button and by each click into the source combobox.
        /// </summary>
        private List<string> _availbleSourcesPathFromExistingRules;
        /// <summary>
        /// Target paths gathered from the existing rules and offered in cbx_target; rebuilt the
        /// same way as the source suggestions.
        /// </summary>
        private List<string> _availableTargetsPathFromExistingRules;
        private RuleMetaData _ruleDataCollection;
        /// <summary>
        /// Lines of the rule file opened last, as returned by util.GetRuleData. ProceedToSaveRule
        /// compares the rebuilt lines with this list to decide whether an existing rule changed, so
        /// it must be filled before an existing rule is saved.
        /// </summary>
        private List<string> lastopenedrtdata;
        /// <summary>
        /// Recipient values of the current rule; replaced by a new empty list on each value
        /// dropdown close and emptied by ClearRecipientsList.
        /// </summary>
        private List<string> _selectedRecipients = new List<string>();
        /// <summary>
        /// Sorted rule file paths of the routes folder; feeds the rule list and the source and
        /// target suggestions.
        /// </summary>
        private List<string> _listOfRules { get; set; }
        private bool isListContainerHitTestVisible
        {
            get { return _isListContainerHitTestVisible; }
            set { _isListContainerHitTestVisible = value; }
        }
        /// <summary>
        /// Folder holding the rule files and the flag files; file lookups, the watcher and new rule
        /// names are all rooted here.
        /// </summary>
        private string _routesFolder { get; set; }
        /// <summary>
        /// Full path of RouteEditor.flg, kept so Watcher_Deleted can tell the deletion of this file
        /// apart from other deletions.
        /// </summary>
        private string _editorFlagPath { get; set; }
        private Utils util = new Utils();
        /// <summary>
        /// Name without extension of the rule opened for editing, or empty for a new rule.
        /// ProceedToSaveRule uses it to find the existing file and to choose between updating that
        /// file and creating a new one.
        /// </summary>
        private string _previouslySelectedRule { get; set; }
        /// <summary>
        /// Held in a field so the Save handler attached inside ConfirmationPopup closes the same
        /// dialog instance that the caller shows.
        /// </summary>
        private DialogWindow confirmationdialog;
        /// <summary>
        /// Called in the constructor before InitializeComponent, so the language choice is made
        /// before the window markup is loaded.
        /// </summary>
        private void SetLanguage()
        {
            util.setCurrentLang(this);
        }
        /// <summary>
        /// Prefers the path held by the App object and falls back to util.GetRoutesBasePath when
        /// that is null or empty; the result is logged and copied to Global.RoutesFolderPath for
        /// other code. The constructor runs this first because the flag file, the watcher and the
        /// rule list all need the folder.
        /// </summary>
        private void SetRoutesFolder()
        {
            _routesFolder = (System.Windows.Application.Current as App).RoutesFolderPath;
            if (string.IsNullOrEmpty(_routesFolder)) { _routesFolder = util.GetRoutesBasePath(); }
            Logger.Log(Logger.SeverityLevel.Info, $"Route files path is {_routesFolder}.");
            Global.RoutesFolderPath = _routesFolder;
        }
        /// <summary>
        /// Runs through the dispatcher. The service menu is enabled at full opacity only when
        /// Global.IsAdministrator returns true, otherwise it is disabled and drawn at half opacity;
        /// the title and the file version in the version menu are set here too.
        /// </summary>
        private void SetUIControls()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                bool isAdmin = Global.IsAdministrator();
                mnu_servicestatus.Opacity = isAdmin ? 1 : 0.5;
                mnu_servicestatus.IsEnabled = isAdmin;
                Title = Constant.APP_TITLE;
                mnu_version.Header = "v. " + Utils.GetFileVersion;
            }));
        }
        /// <summary>
        /// Creates the subscription window, loads its data from the config file and starts its
        /// status check; the window's Closed event is wired to Sw_Closed, which shows this window
        /// when the status allows it.
        /// </summary>
        private void CheckFENBETECSubscription()
        {
            Dispatcher.Invoke((Action)(() =>
        {
            var subsWindow = new SubscriptionWin();
            subsWindow.ReadFenbetecDataFromConfigFile();
            subsWindow.CheckSubscriptionStatusFromFenbetecWebService(true);
            subsWindow.Closed += Sw_Closed;
        }));
        }

        /// <summary>
        /// Shows the main window only when Global.ABO_STATUS equals "true" ignoring case; the
        /// constructor hides the window in the opposite case.
        /// </summary>
        private void Sw_Closed(object sender, EventArgs e)
        {
            if (Global.ABO_STATUS.ToLower() == "true")
            {
                this.Show();
            }
        }

        /// <summary>
        /// The order of steps matters: the routes folder is set before the flag file, the watcher
        /// and the rule list that depend on it, and InitializeComponent runs before any step that
        /// touches controls. When the subscription status is not "true", the window hides and
        /// returns before loading the rule list. Any exception ends in an error dialog whose OK
        /// button shuts the application down.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // First, because every later step reads _routesFolder.
                SetRoutesFolder();
                SetLanguage();
                // Loads the window markup; the named controls exist only after this call.
                InitializeComponent();
                SetUIControls();
                Global.MoveConfigFileFromProgramData();
                CheckFENBETECSubscription();
                ToggleSettingsVisibility();
                // The flag file is written before InitFileWatcher starts watching, so its own
                // creation never reaches the watcher; only its later deletion does.
                CreateRouteFlagFile();
                InitFileWatcher();
                // Compared ignoring case; any other value leaves the window hidden and skips
                // PopulateRoutesFiles.
                if (Global.ABO_STATUS.ToLower() != "true")
                {
                    this.Hide();
                    return;
                }
                PopulateRoutesFiles();
            }
            catch (Exception ex)
            {
                DialogWindow dw = new DialogWindow(false);
                string message = string.Empty;
                // An exception with an empty or blank message gets a fixed text built from two
                // resource strings around the registry path instead.
                if (!string.IsNullOrWhiteSpace(ex.Message)) { message = ex.Message; }
                else
                {
                    message = (string)TryFindResource("no_access_networkpath") +
                           "\n\r" + _basePathFromRegistry + "\n\r" + (string)TryFindResource("no_access_networkpath_1"); ;
                }
                // The error dialog shows only its OK button, left aligned; the same text is logged
                // at Info level.
                dw.tb_message.TextAlignment = TextAlignment.Left;
                ActivatePopUp(dw, message, "TorsaLio Editor",
                   Brushes.Black, Brushes.Black, Visibility.Collapsed,
                   Visibility.Collapsed, Visibility.Visible);

                Logger.Log(Logger.SeverityLevel.Info, message ?? "");
                // OK shuts the application down, so a failed start does not leave a
                // half-initialized window running.
                dw.btnInfoOK.Click += (sender, e) =>
                {
                    System.Windows.Application.Current.Shutdown();
                };
                dw.ShowDialog();

            }
        }

        /// <summary>
        /// Starts a new rule: sets the edit flags for a new rule, switches to edit mode, fills the
        /// source and target suggestions from the existing rules, and adds a first row preset to
        /// the author placeholder with keyword "ist" (or "Author" and "is") and the author list as
        /// values, followed by the add-row.
        /// </summary>
        private void btnNewFile_Click(object sender, RoutedEventArgs e)
        {
            // Switches the editor list to the scrolling row style used while editing.
            lvRTData.ItemContainerStyle = (Style)TryFindResource("enabledListViewWithScroll");
            _isCreateNewConditionActive = true;
            // A new rule starts active and without recipient; _isCreateNewRule also stops
            // ConfirmationToSaveEditedContents from prompting.
            _isCreateNewRule = true; _isModifyRule = false;
            _isRecipientSelected = false; _isRulePaused = false;
            EnableEditMode();
            // An empty previous name makes ProceedToSaveRule create a new file instead of updating
            // one.
            _previouslySelectedRule = string.Empty;
            isListContainerHitTestVisible = true;
            btnNewFile.IsEnabled = false;
            // Suggestions are rebuilt from the current rule list so a new rule can reuse the paths
            // of existing rules.
            _availbleSourcesPathFromExistingRules = util.GetSourceNTargetPaths(_listOfRules, true);
            _availableTargetsPathFromExistingRules = util.GetSourceNTargetPaths(_listOfRules, false);
            cbx_src.ItemsSource = _availbleSourcesPathFromExistingRules;
            cbx_target.ItemsSource = _availableTargetsPathFromExistingRules;
            ClearRecipientsList();
            // Sort works in place on the shared constant list, so every later user of that list
            // sees the sorted order. A language value other than 0 or 1 adds no first row, only
            // the add-row below.
            switch (Global.LanguageFromValreRiaIniFile)
            {
                case 0:
                    Constant.DE_DICTAINFO_PLACEHOLDERS.Sort();
                    lvRTData.Items.Add(new DataManager
                    {
                        Keywords = Constant.DE_ALL_CONDITIONAL_KEYPAIR_VALUES,
                        Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS,
                        SelectedPlaceholder = "Autor",
                        SelectedKeyword = "ist",
                        IsAssociatedUserParamVisible = "Visible",
                        IsUserParamTxtVisible = "Collapsed",
                        IsDatePickerVisible = "Collapsed",
                        IsComboboxAssociateUserParamReadonly = false,
                        AssociatedPlaceholders = GetAuthorsList()
                    });

                    break;
                case 1:
                    Constant.EN_DICTAINFO_PLACEHOLDERS.Sort();
                    lvRTData.Items.Add(new DataManager
                    {
                        Keywords = Constant.EN_ALL_CONDITIONAL_KEYPAIR_VALUES,
                        Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS,
                        SelectedPlaceholder = "Author",
                        SelectedKeyword = "is",
                        IsAssociatedUserParamVisible = "Visible",
                        IsUserParamTxtVisible = "Collapsed",
                        IsDatePickerVisible = "Collapsed",
                        IsComboboxAssociateUserParamReadonly = false,
                        AssociatedPlaceholders = GetAuthorsList()
                    });
                    break;
            }
            // Lays out the columns for the current source text; for a folder source the QR column
            // gets width 0.
            ToggleListViewControlsWidth(cbx_src.Text);
            AppendEmptyRow();
        }
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            // The recipient list is cleared after the save attempt whether the save succeeded or
            // stopped at a warning.
            ProceedToSaveRule();
            ClearRecipientsList();
        }
        /// <summary>
        /// Reads and sorts the rule files of the routes folder. When the folder path is empty, an
        /// information dialog appears and _listOfRules keeps its earlier value.
        /// </summary>
        private void Set_rtfiles_ItemSource()
        {
            if (!string.IsNullOrEmpty(_routesFolder))
            {
                _listOfRules = util.GetRTFiles(_routesFolder);
                _listOfRules.Sort();
            }
            else
            {
                DialogWindow dw = new DialogWindow(false);
                ActivatePopUp(dw, (string)TryFindResource("msg_routespath_not_found"),
                                  (string)TryFindResource("information"),
                       Brushes.Black, Brushes.Black, Visibility.Collapsed,
                       Visibility.Collapsed, Visibility.Visible);
                dw.ShowDialog();
            }
        }
        /// <summary>
        /// Turns the lines of a rule file into condition rows. The file needs at least two lines;
        /// util.ExtractPlaceholders, ExtractKeywords and ExtractUserParams return lists that the
        /// loop reads with the same index, so they must have equal length. Each entry is checked
        /// with isValidRule and mapped to a DataManager whose visible controls and value list
        /// depend on the placeholder. An invalid entry calls InvalidRule and returns, leaving the
        /// rows added so far; on success the column widths are set and the add-row appended.
        /// </summary>
        private void PopulateRuleFileContent(string filepath, List<string> rtdata)
        {
            lvRTData.Items.Clear();
            // Loading starts with a clean modified flag; _isCreateNewConditionActive must be true
            // before EnableEditMode below so source, target and the status icons become editable.
            bool isbackup = false, ismagnet = false, hasallrecipientproperty = false;
            _isRecipientSelected = false;
            _isRuleNewOrModified = false;
            _isCreateNewConditionActive = true;
            isListContainerHitTestVisible = true;
            // Fewer than two lines cannot hold both a source and a target, so such a file is
            // reported as invalid.
            if (rtdata.Count > 1)
            {
                // The three lists are taken from the same lines and are indexed together in the
                // loops below.
                List<string> placeholders = util.ExtractPlaceholders(rtdata);
                List<string> keywords = util.ExtractKeywords(rtdata);
                List<string> userparams = util.ExtractUserParams(rtdata);
                String fetchedPlaceholder = String.Empty, fetchedKeyword = String.Empty, fetchedUserparam = String.Empty; ;

                if (placeholders.Count > 0)
                {
                    // The second line (index 1) carries the backup or magnet marker, so both flags
                    // are read from it.
                    isbackup = util.IsBackup(rtdata[1]);
                    ismagnet = util.IsMagnet(rtdata[1]);
                    cbx_src.Text = Utils.GetSourcePath(filepath);
                    cbx_target.Text = Utils.GetTargetPath(filepath);
                    // The .rtp extension marks a paused rule; EnableEditMode reads _isRulePaused
                    // to pick the status icon.
                    if (Path.GetExtension(filepath) == ".rtp")
                    {
                        _isRulePaused = true;
                    }
                    else
                    {
                        _isRulePaused = false;
                    }
                    // EnableEditMode checks the no-backup button, so SetRadioButtonsStatus must
                    // run after it to restore the stored marker. With _isCreateNewConditionActive
                    // set, SetRadioButtonsStatus here checks backup or magnet or leaves no-backup
                    // as set.
                    EnableEditMode();
                    SetRadioButtonsStatus(isbackup, ismagnet);
                    // Rule files keep German tokens; the German branch shows them almost as
                    // stored, while the English branch translates each placeholder and most
                    // keywords through the EN tables.
                    switch (Global.LanguageFromValreRiaIniFile)
                    {
                        case 0:
                            // x is 1-based, so placeholders[x - 1] is the current entry and
                            // userparams[x] the following one, which the audio status branch
                            // inspects.
                            for (int x = 1; x <= placeholders.Count; x++)
                            {
                                DataManager dm = new DataManager();
                                dm.Keywords = new List<string>();
                                dm.Placeholders = new List<string>();
                                dm.AssociatedPlaceholders = new List<string>();
                                // Values are trimmed before comparison, so spaces around the
                                // stored tokens do not break the matches below.
                                fetchedPlaceholder = placeholders[x - 1].Trim();
                                fetchedKeyword = keywords[x - 1].Trim();
                                fetchedUserparam = userparams[x - 1].Trim();

                                if (!isValidRule(fetchedPlaceholder,
                                                 fetchedKeyword))
                                {
                                    InvalidRule(filepath);
                                    return;
                                }

                                dm.Placeholders.Add(fetchedPlaceholder);

                                // A placeholder from the special checklist without keyword forms a
                                // row of its own: only the placeholder combobox stays visible.
                                if (string.IsNullOrWhiteSpace(fetchedKeyword) &&
                                    Constant.DE_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(lv => lv.Contains(fetchedPlaceholder)))
                                {
                                    dm.IsComboboxPlaceholdersVisible = "Visible";
                                    dm.IsComboboxKeywordsVisible = "Collapsed";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsAssociatedUserParamVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                }
                                else if (string.IsNullOrEmpty(fetchedKeyword) &&
                                         Constant.DE_SPECIAL_PLACEHOLDERS.Any(lv => lv.Contains(fetchedPlaceholder)))
                                {
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsAssociatedUserParamVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                }
                                else if (fetchedKeyword == "enthaelt")
                                {
                                    fetchedKeyword = "enthält";
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedKeyword == "und" || fetchedKeyword == "oder")
                                {
                                    dm.IsComboboxPlaceholdersVisible = "Collapsed";
                                    dm.IsAssociatedUserParamVisible = "Collapsed";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.Keywords.Add(fetchedKeyword);
                                }


                                // The stored value goes through the priority key pairs; when that
                                // lookup returns "outofcontext" the file is reported invalid and
                                // loading stops.
                                if (!string.IsNullOrEmpty(fetchedKeyword) && fetchedPlaceholder == "Priorität")
                                {

                                    dm.SelectedAssociatedPlaceholder = util.GetValueByKeyPair(Constant.DE_PRIORITY_KEYPAIRS, fetchedUserparam);
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.Keywords.Add(fetchedKeyword);
                                    dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                    if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                    {
                                        InvalidRule(filepath);
                                        return;
                                    }
                                }
                                else if (fetchedPlaceholder == "Heute")
                                {
                                    dm.SelectedAssociatedPlaceholder = util.GetValueByKeyPair(Constant.DE_WEEKDAYS_KEYPAIRS, fetchedUserparam);
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.DE_EQUALS_KEYPAIR, fetchedKeyword);
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.Keywords.Add(fetchedKeyword);
                                    dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                    if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                    {
                                        InvalidRule(filepath);
                                        return;
                                    }
                                }
                                else if (fetchedPlaceholder == "Stunde" || fetchedPlaceholder == "Minute")
                                {
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.DE_EQUALS_KEYPAIR, fetchedKeyword);
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders.Add(fetchedUserparam);
                                    dm.Keywords.Add(fetchedKeyword);

                                }
                                else if (fetchedPlaceholder == "Bearbeiter")
                                {
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders = GetTypistList();
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "Autor")
                                {
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders = GetAuthorsList();
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "Länge")
                                {
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders = Constant.TIME_MINS;
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "BGSR ID")
                                {
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders = GetBGSRIDS();
                                    dm.Keywords.Add(fetchedKeyword);

                                }
                                else if (fetchedPlaceholder == "Audiostatus")
                                {
                                    if (fetchedUserparam != "mai")
                                    {
                                        dm.SelectedAssociatedPlaceholder = util.GetValueByKeyPair(Constant.DE_AUDIO_STATUS_ASSOCIATED_KEYPAIRS, fetchedUserparam);
                                    }
                                    else
                                    {
                                        dm.SelectedAssociatedPlaceholder = util.GetValueByKeyPair(Constant.DE_AUDIO_STATUS_ASSOCIATED_MAIL_FLAG_KEYPAIRS, fetchedUserparam);
                                    }
                                    // ProceedToSaveRule writes "Nicht spracherkannt" as three
                                    // entries: the condition, "oder", and the same condition with
                                    // "mai". When the next user parameter is a single space, x = x
                                    // + 2 plus the loop's own x++ skip the connector and the "mai"
                                    // entry, so the three entries become one row. Example: entries
                                    // at indexes 3, 4 and 5 give one row and the loop resumes at
                                    // index 6.
                                    if (dm.SelectedAssociatedPlaceholder == "Nicht spracherkannt" &&
                                        userparams.Count > x &&
                                        userparams[x] == " ")
                                    {
                                        dm.IsAssociatedUserParamVisible = "Visible";
                                        dm.IsUserParamTxtVisible = "Collapsed";
                                        dm.IsDatePickerVisible = "Collapsed";
                                        dm.Keywords.Add(fetchedKeyword);
                                        if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                        {
                                            InvalidRule(filepath);
                                            return;
                                        }
                                        dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                        x = x + 2;
                                    }
                                    else if (dm.SelectedAssociatedPlaceholder == "Nicht spracherkannt" &&
                                        fetchedUserparam == "mai")
                                    {
                                        dm.IsAssociatedUserParamVisible = "Visible";
                                        dm.IsUserParamTxtVisible = "Collapsed";
                                        dm.IsDatePickerVisible = "Collapsed";
                                        dm.Keywords.Add(fetchedKeyword);
                                        if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                        {
                                            InvalidRule(filepath);
                                            return;
                                        }
                                        dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                    }
                                    else
                                    {
                                        dm.IsAssociatedUserParamVisible = "Visible";
                                        dm.IsUserParamTxtVisible = "Collapsed";
                                        dm.IsDatePickerVisible = "Collapsed";
                                        dm.Keywords.Add(fetchedKeyword);
                                        dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                        if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                        {
                                            InvalidRule(filepath);
                                            return;
                                        }
                                    }
                                }
                                else if (fetchedPlaceholder == "Fertig" || fetchedPlaceholder == "Bearbeitet")
                                {
                                    dm.IsAssociatedUserParamVisible = "Collapsed";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Visible";
                                    dm.SelectedDate = fetchedUserparam;
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "Empfänger")
                                {
                                    // SelectSourceFolder and UpdateFirstRowItems read this flag
                                    // and then stop replacing the source or row 0.
                                    _isRecipientSelected = true;
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    if (x == 1)
                                    {
                                        dm.IsPlaceholderEnabled = "false";
                                        dm.IsButtonAddRowEnabled = "false";
                                    }
                                    else
                                    {
                                        dm.IsPlaceholderEnabled = "true";
                                        dm.IsButtonAddRowEnabled = "true";
                                    }
                                    dm.IskeywordEnabled = "false";
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                    dm.Keywords.Add(fetchedKeyword);
                                    dm.AssociatedPlaceholders = util.GetAvailableRecipients();
                                    HideDataSecureSection();
                                }
                                else
                                {
                                    dm.UserProvidedValue = fetchedUserparam;
                                    dm.Keywords.Add(fetchedKeyword);
                                    dm.Qrcolumnwidth = 0;
                                    dm.IsQRColumnVisible = "Collapsed";
                                }
                                // Rows are added through the dispatcher so the list view is
                                // changed on the UI thread.
                                dm.IsComboboxItemsSync = true;
                                Dispatcher.Invoke((Action)(() =>
                                {
                                    lvRTData.Items.Add(dm);
                                }));
                            }
                            break;
                        case 1:
                            // Same flow as the German branch, but the placeholder is translated to
                            // its English name first and the keyword is translated through the EN
                            // tables in most branches before it is shown.
                            for (int x = 1; x <= placeholders.Count; x++)
                            {
                                DataManager dm = new DataManager();
                                dm.Keywords = new List<string>();
                                dm.Placeholders = new List<string>();
                                dm.AssociatedPlaceholders = new List<string>();
                                fetchedPlaceholder = placeholders[x - 1].Trim();
                                fetchedKeyword = keywords[x - 1].Trim();
                                fetchedUserparam = userparams[x - 1].Trim();

                                if (!isValidRule(fetchedPlaceholder,
                                                 fetchedKeyword))
                                {
                                    InvalidRule(filepath);
                                    return;
                                }

                                // Translation runs from the German display value to its file key
                                // and then to the English value. For example, with the entries set
                                // in IncludeReceipientKeyPairToDictaInfoPlaceholder, "Empfänger"
                                // becomes the key "Empfänger$" and then "Recipient". A placeholder
                                // equal to "outofcontext" gets no entry in Placeholders.
                                if (fetchedPlaceholder != "outofcontext")
                                {
                                    if (fetchedPlaceholder == "Empfänger")
                                    {
                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_EMAIL_PLACEHOLDERS_KEYPAIRS, fetchedPlaceholder);
                                        fetchedPlaceholder = util.GetValueByKeyPair(Constant.EN_EMAIL_PLACEHOLDERS_KEYPAIRS, fetchedPlaceholder);
                                    }
                                    else
                                    {
                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                        fetchedPlaceholder = util.GetValueByKeyPair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                    }
                                    dm.Placeholders.Add(fetchedPlaceholder);
                                }

                                // A keyword that is empty or a single space marks a
                                // placeholder-only row when the placeholder appears in either
                                // language's special checklist.
                                if (string.IsNullOrEmpty(fetchedKeyword) || fetchedKeyword == " ")
                                {
                                    if (Constant.DE_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(lv => lv.Contains(fetchedPlaceholder)) ||
                                       Constant.EN_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(lv => lv.Contains(fetchedPlaceholder)))
                                    {
                                        dm.IsComboboxPlaceholdersVisible = "Visible";
                                        dm.IsComboboxKeywordsVisible = "Collapsed";
                                        dm.IsUserParamTxtVisible = "Collapsed";
                                        dm.IsAssociatedUserParamVisible = "Collapsed";
                                        dm.IsDatePickerVisible = "Collapsed";
                                    }
                                }
                                // Unlike the German branch, this test is not chained to the
                                // checklist test above, so both can apply to one entry.
                                if (fetchedKeyword == "enthaelt")
                                {
                                    fetchedKeyword = "contains";
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedKeyword == "und" || fetchedKeyword == "oder")
                                {
                                    dm.IsComboboxPlaceholdersVisible = "Collapsed";
                                    dm.IsAssociatedUserParamVisible = "Collapsed";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.Keywords.Add(fetchedKeyword);
                                }

                                // For priority rows both the placeholder and the value are mapped
                                // again through EN tables; an "outofcontext" value stops loading.
                                if (!string.IsNullOrEmpty(fetchedKeyword) && fetchedPlaceholder == "Priority")
                                {
                                    dm.SelectedPlaceholder = util.GetValueByKeyPair(Constant.EN_ASSOCIATED_PLACEHOLDERS_KEYPAIRS, fetchedPlaceholder);
                                    dm.SelectedAssociatedPlaceholder = util.GetValueByKeyPair(Constant.EN_PRIORITY_KEYPAIRS, fetchedUserparam);
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.Keywords.Add(fetchedKeyword);
                                    dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                    if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                    {
                                        InvalidRule(filepath);
                                        return;
                                    }
                                }
                                else if (fetchedPlaceholder == "Today")
                                {
                                    // Today rows map the value through the English weekday table
                                    // and the keyword through the combined conditional table.
                                    dm.SelectedAssociatedPlaceholder = util.GetValueByKeyPair(Constant.EN_WEEKDAYS_KEYPAIRS, fetchedUserparam);
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.Keywords.Add(fetchedKeyword);
                                    dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                    if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                    {
                                        InvalidRule(filepath);
                                        return;
                                    }
                                }
                                else if (fetchedPlaceholder == "Hour" || fetchedPlaceholder == "Minute")
                                {
                                    // Hour and minute keywords use the English equals table; the
                                    // value stays as stored.
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_EQUALS_KEYPAIR, fetchedKeyword);
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders.Add(fetchedUserparam);
                                    dm.Keywords.Add(fetchedKeyword);

                                }
                                else if (fetchedPlaceholder == "Typist")
                                {
                                    // Unlike the German typist branch, the keyword is translated
                                    // here before it is shown.
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders = GetTypistList();
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "Author")
                                {
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders = GetAuthorsList();
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "Length")
                                {
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders = Constant.TIME_MINS;
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "BGSR ID")
                                {
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Collapsed";
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.SelectedKeyword = fetchedKeyword;
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders = GetBGSRIDS();
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "Audio status")
                                {
                                    // Same split as the German branch: "mai" uses the mail-flag
                                    // table, everything else the normal audio status table.
                                    if (fetchedUserparam != "mai")
                                    {
                                        dm.SelectedAssociatedPlaceholder = util.GetValueByKeyPair(Constant.EN_AUDIO_STATUS_ASSOCIATED_KEYPAIRS, fetchedUserparam);
                                    }
                                    else
                                    {
                                        dm.SelectedAssociatedPlaceholder = util.GetValueByKeyPair(Constant.EN_AUDIO_STATUS_ASSOCIATED_MAIL_FLAG_KEYPAIRS, fetchedUserparam);
                                    }
                                    // Same three-entry folding as the German branch, keyed on the
                                    // English label; the keyword is translated first.
                                    if (dm.SelectedAssociatedPlaceholder == "Not speech recognized" &&
                                        userparams.Count > x &&
                                        userparams[x] == " ")
                                    {
                                        dm.IsAssociatedUserParamVisible = "Visible";
                                        dm.IsUserParamTxtVisible = "Collapsed";
                                        dm.IsDatePickerVisible = "Collapsed";
                                        fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                        dm.Keywords.Add(fetchedKeyword);
                                        dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                        if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                        {
                                            InvalidRule(filepath);
                                            return;
                                        }
                                        x = x + 2;
                                    }
                                    else if (dm.SelectedAssociatedPlaceholder == "Not speech recognized" &&
                                             fetchedUserparam == "mai")
                                    {
                                        dm.IsAssociatedUserParamVisible = "Visible";
                                        dm.IsUserParamTxtVisible = "Collapsed";
                                        dm.IsDatePickerVisible = "Collapsed";
                                        dm.Keywords.Add(fetchedKeyword);
                                        if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                        {
                                            InvalidRule(filepath);
                                            return;
                                        }
                                        dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                    }
                                    else
                                    {
                                        dm.IsAssociatedUserParamVisible = "Visible";
                                        dm.IsUserParamTxtVisible = "Collapsed";
                                        dm.IsDatePickerVisible = "Collapsed";
                                        fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                        dm.Keywords.Add(fetchedKeyword);
                                        dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                        if (dm.SelectedAssociatedPlaceholder == "outofcontext")
                                        {
                                            InvalidRule(filepath);
                                            return;
                                        }
                                    }
                                }
                                else if (fetchedPlaceholder == "Finished by" || fetchedPlaceholder == "Date and time updated")
                                {
                                    // Date rows show the stored date string and translate the
                                    // keyword.
                                    dm.IsAssociatedUserParamVisible = "Collapsed";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsDatePickerVisible = "Visible";
                                    dm.SelectedDate = fetchedUserparam;
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                else if (fetchedPlaceholder == "Recipient")
                                {
                                    // Same recipient handling as the German branch, with the
                                    // keyword translated to English.
                                    _isRecipientSelected = true;
                                    dm.IsDatePickerVisible = "Collapsed";
                                    dm.IsUserParamTxtVisible = "Collapsed";
                                    dm.IsAssociatedUserParamVisible = "Visible";
                                    if (x == 1)
                                    {
                                        dm.IsPlaceholderEnabled = "false";
                                        dm.IsButtonAddRowEnabled = "false";
                                    }
                                    else
                                    {
                                        dm.IsPlaceholderEnabled = "true";
                                        dm.IsButtonAddRowEnabled = "true";
                                    }
                                    dm.IskeywordEnabled = "false";
                                    dm.SelectedAssociatedPlaceholder = fetchedUserparam;
                                    dm.AssociatedPlaceholders.Add(dm.SelectedAssociatedPlaceholder);
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.Keywords.Add(fetchedKeyword);
                                    dm.AssociatedPlaceholders = util.GetAvailableRecipients();
                                    HideDataSecureSection();
                                }
                                else
                                {
                                    // Typed values keep their text; only the keyword is
                                    // translated.
                                    dm.UserProvidedValue = fetchedUserparam;
                                    fetchedKeyword = util.GetValueByKeyPair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                    dm.Keywords.Add(fetchedKeyword);
                                }
                                dm.IsComboboxItemsSync = true;
                                Dispatcher.Invoke((Action)(() =>
                                {
                                    lvRTData.Items.Add(dm);
                                }));
                            }
                            break;
                    }
                    // A user parameter of "Alle" switches ToggleListViewControlsWidth to the
                    // layout without the QR column.
                    foreach (string item in userparams)
                    {
                        if (item == "Alle")
                        {
                            hasallrecipientproperty = true;
                            break;
                        }
                    }
                    ToggleListViewControlsWidth(cbx_src.Text, hasallrecipientproperty);
                    // The add-row is appended last and the method returns, so the InvalidRule call
                    // below runs only when no placeholders were found.
                    AppendEmptyRow();
                    return;
                }
                InvalidRule(filepath);
            }
            else
            {
                InvalidRule(filepath);
            }
        }
        /// <summary>
        /// Sets the column widths of the condition grid. An email source gets a QR column of 75
        /// unless "all" recipients were chosen; every other case uses 235 per column and hides the
        /// QR column. Both layouts come out close: 55 + 3 × 212 + 75 = 766 and 55 + 3 × 235 = 760.
        /// </summary>
        private void ToggleListViewControlsWidth(string source, bool isAllAsRecipientChoosen = false)
        {
            if (Global.IsValidEmail(source))
            {
                if (!isAllAsRecipientChoosen)
                {
                    grdAddDeleteRow.Width = 55;
                    grdPlaceholder.Width = 212;
                    grdKeyword.Width = 212;
                    grdUserparam.Width = 212;
                    grdc_qr.Width = 75;
                }
                else
                {
                    grdAddDeleteRow.Width = 55;
                    grdPlaceholder.Width = 235;
                    grdKeyword.Width = 235;
                    grdUserparam.Width = 235;
                    grdc_qr.Width = 0;
                }
            }
            else
            {
                grdAddDeleteRow.Width = 55;
                grdPlaceholder.Width = 235;
                grdKeyword.Width = 235;
                grdUserparam.Width = 235;
                grdc_qr.Width = 0;
            }

        }
        /// <summary>
        /// Tells the user that the rule file has unknown content. OK passes the file path to
        /// Process.Start and leaves edit mode; Cancel and Close only leave edit mode. The dialog is
        /// modal, so the caller resumes after it closes.
        /// </summary>
        private void InvalidRule(string filepath)
        {
            DialogWindow dw = new DialogWindow(false);
            ActivatePopUp(dw, (string)TryFindResource("msg_filecontains_unknown_characters"),
                    (string)TryFindResource("warning"),
                        Brushes.OrangeRed, Brushes.Black, Visibility.Collapsed,
                        Visibility.Collapsed, Visibility.Visible);
            dw.btnInfoOK.Click += (dwsender, dwe) =>
            {
                Process.Start(filepath);
                DisableEditMode();
            };
            dw.btnCancel.Click += (sender, e) =>
             {
                 DisableEditMode();
             };
            dw.btnClose.Click += (csender, ce) =>
             {
                 DisableEditMode();
             };
            dw.ShowDialog();
        }
        /// <summary>
        /// Backup wins over magnet when both are true. No-backup is set explicitly only when
        /// neither flag is set and edit mode is off; otherwise an unset marker leaves the buttons
        /// as EnableEditMode set them.
        /// </summary>
        private void SetRadioButtonsStatus(bool isbackup, bool ismagnet)
        {
            if (!isbackup && !ismagnet && !_isCreateNewConditionActive)
            {
                rb_backup.IsChecked = false;
                rb_magnet.IsChecked = false;
                rb_nobackup.IsChecked = true;
            }
            else if (isbackup)
            {
                rb_backup.IsChecked = true;
            }
            else if (ismagnet)
            {
                rb_magnet.IsChecked = true;
            }
        }
        /// <summary>
        /// True when the name occurs in either language's special checklist (a Contains test on
        /// each entry); null or empty input gives false.
        /// </summary>
        private bool IsSelectedPlaceholderFromSpecialPlaceholdersChecklist(string _selectedPlaceholder)
        {
            if (!string.IsNullOrEmpty(_selectedPlaceholder))
            {
                if (Constant.DE_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(v => v.Contains(_selectedPlaceholder)) ||
                    Constant.EN_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(v => v.Contains(_selectedPlaceholder)))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Matches the German and English names of the edited-date placeholder; both are written
        /// with a date value.
        /// </summary>
        private bool IsSelectedPlaceholderAssociatedToDate(string _selectedPlaceholder)
        {
            if (!string.IsNullOrEmpty(_selectedPlaceholder))
            {
                if (_selectedPlaceholder == "Bearbeitet" || _selectedPlaceholder == "Date and time updated")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Matches the German and English names of the finished-date placeholder.
        /// </summary>
        private bool IsSelectedPlaceholderAssociatedToFinishedBy(string _selectedPlaceholder)
        {
            if (!string.IsNullOrEmpty(_selectedPlaceholder))
            {
                if (_selectedPlaceholder == "Fertig" || _selectedPlaceholder == "Finished by")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only for a placeholder from either associated-placeholder list that also has both a
        /// keyword and a chosen value; ProceedToSaveRule relies on this before mapping the value
        /// through the tables.
        /// </summary>
        private bool IsSelectedPlaceholderFromAssociatedPlaceholdersPair(string _selectedPlaceholder,
                                                                         string _selectedKeyword,
                                                                         string _selectedAssociatedPlaceholder)
        {
            if (!string.IsNullOrEmpty(_selectedPlaceholder))
            {
                if (Constant.DE_ASSOCIATED_PLACEHOLDERS_KEYPAIR_VALUES.Any(v => v.Contains(_selectedPlaceholder)) ||
                    Constant.EN_ASSOCIATED_PLACEHOLDERS_KEYPAIR_VALUES.Any(v => v.Contains(_selectedPlaceholder)))
                {
                    if (!string.IsNullOrEmpty(_selectedKeyword) &&
                        !string.IsNullOrEmpty(_selectedAssociatedPlaceholder))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Accepts the German and English AND connector.
        /// </summary>
        private bool IsSelectedKeywordAND(string _selectedKeyword)
        {
            if (!string.IsNullOrEmpty(_selectedKeyword))
            {
                if (_selectedKeyword == "und" || _selectedKeyword == "and")
                {
                    return true;
                }
            }
            return false;

        }
        /// <summary>
        /// Accepts the German and English OR connector.
        /// </summary>
        private bool IsSelectedKeywordOR(string _selectedKeyword)
        {
            if (!string.IsNullOrEmpty(_selectedKeyword))
            {
                if (_selectedKeyword == "oder" || _selectedKeyword == "or")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A source is valid when it is non-empty text not starting with "--" that util.IsPathValid
        /// accepts, or an email that Global.IsUserEmailAvailableAndValid accepts.
        /// </summary>
        private bool IsSelectedSourceValid(string sourcepath)
        {
            if (!string.IsNullOrEmpty(sourcepath) && !sourcepath.StartsWith("--") && util.IsPathValid(sourcepath))
            {
                return true;
            }
            else if (Global.IsUserEmailAvailableAndValid(sourcepath))
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Targets must be paths; unlike the source, an email address is not accepted.
        /// </summary>
        private bool IsSelectedTargetValid(string targetpath)
        {
            if (!string.IsNullOrEmpty(targetpath) && !targetpath.StartsWith("--") && util.IsPathValid(targetpath))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Rebuilds the rule file from the screen and writes it. The lines are the source (an email
        /// source becomes an inbox folder), the target with an optional backup or magnet prefix,
        /// one or more lines per condition row, and a created or modified tag. Checks run in this
        /// order: source, target, source differs from target, rows complete, each row convertible,
        /// overall structure. A failed check shows a warning and returns before the disk is
        /// touched; an existing rule is rewritten only when its lines changed.
        /// </summary>
        private void ProceedToSaveRule()
        {

            string backupmagnetstatus = string.Empty;
            string filename = string.Empty;
            string defaultrulename = string.Empty;
            string directoryname = Path.GetDirectoryName(_routesFolder).ToLower();
            string fetchedPlaceholder = string.Empty;
            string fetchedDatetime = string.Empty;
            string fetchedKeyword = string.Empty;
            string fetchedUserparam = string.Empty;
            string fetchedAssociatedPlaceholder = string.Empty;
            string selectedSource = cbx_src.Text;
            string selectedTarget = cbx_target.Text;
            string preSelectedRule = _previouslySelectedRule;
            int listViewCount = lvRTData.Items.Count;
            bool isModifiedRuleFileNameRecieved = false;
            List<string> filecontent = new List<string>();
            List<string> conditions = new List<string>();
            List<string> placeholders = new List<string>();
            // Cleared at the start; only later loading or edits set the recipient flag again.
            _isRecipientSelected = false;
            if (IsSelectedSourceValid(selectedSource))
            {
                // For an email source SetSelectedSource replaces selectedSource with the user's
                // inbox folder, so the file stores a folder path in both cases.
                if (Global.IsValidEmail(selectedSource))
                {
                    SetSelectedSource(ref fetchedPlaceholder, ref fetchedKeyword, ref fetchedAssociatedPlaceholder, ref selectedSource, conditions, placeholders);
                }
                // The source is the first line and the target the second, which is the layout
                // PopulateRuleFileContent reads back.
                filecontent.Add(selectedSource);
                if (IsSelectedTargetValid(selectedTarget))
                {
                    // An ordinal, case-sensitive comparison: paths that differ only in letter case
                    // count as different.
                    if (!selectedSource.Equals(selectedTarget))
                    {
                        // The prefix comes from the radio buttons: "backup$" or "magnet$" plus a
                        // space before the target, or the bare target.
                        backupmagnetstatus = GetBackupMagnetCheckedStatus();
                        // Row validation runs before any condition line is added; a false result
                        // skips to the incomplete-rule warning further down.
                        bool isdatasafetovalidate = IsDataTobeSavedValid();
                        if (!string.IsNullOrEmpty(backupmagnetstatus))
                        {
                            filecontent.Add(backupmagnetstatus + " " + selectedTarget);
                        }
                        else
                        {
                            filecontent.Add(selectedTarget);
                        }
                        if (isdatasafetovalidate)
                        {
                            // Each row is converted in the current language; that branch decides
                            // how its display tokens are mapped back to the stored German form.
                            foreach (var lvItem in lvRTData.Items)
                            {
                                switch (Global.LanguageFromValreRiaIniFile)
                                {
                                    case 0:
                                        // The last item is the add-row and is never written.
                                        if (lvRTData.Items.IndexOf(lvItem)
                                                    != lvRTData.Items.Count - 1)
                                        {
                                            DataManager dm = lvItem as DataManager;

                                            if (dm != null)
                                            {
                                                fetchedPlaceholder = dm.SelectedPlaceholder;
                                                fetchedKeyword = dm.SelectedKeyword;
                                                fetchedUserparam = dm.UserProvidedValue;
                                                fetchedAssociatedPlaceholder = dm.SelectedAssociatedPlaceholder;
                                                fetchedDatetime = dm.SelectedDate;

                                                // A priority value typed into the text field instead
                                                // of chosen in the value combobox is still used as
                                                // the value.
                                                if (fetchedPlaceholder == "Priorität" && string.IsNullOrEmpty(fetchedAssociatedPlaceholder) &&
                                                    !string.IsNullOrEmpty(fetchedUserparam))
                                                {
                                                    fetchedAssociatedPlaceholder = fetchedUserparam;
                                                }
                                                else if (fetchedPlaceholder == "Stunde" || fetchedPlaceholder == "Minute")
                                                {
                                                    if (string.IsNullOrEmpty(fetchedAssociatedPlaceholder) && !string.IsNullOrEmpty(fetchedUserparam))
                                                    {
                                                        fetchedAssociatedPlaceholder = fetchedUserparam;
                                                    }
                                                }

                                                // Files keep this keyword without the umlaut,
                                                // matching what PopulateRuleFileContent expects when
                                                // it reads it back.
                                                if (fetchedKeyword == "enthält")
                                                {
                                                    fetchedKeyword = "enthaelt";
                                                }

                                                // Rows with neither placeholder nor keyword are
                                                // skipped without a warning.
                                                if (!string.IsNullOrEmpty(fetchedPlaceholder) || !string.IsNullOrEmpty(fetchedKeyword))
                                                {
                                                    if (fetchedPlaceholder == "Audiostatus")
                                                    {
                                                        // This status is written as the condition, an "oder"
                                                        // line and the same condition with value "mai".
                                                        // PopulateRuleFileContent folds the three lines back
                                                        // into one row.
                                                        if (fetchedAssociatedPlaceholder == "Nicht spracherkannt")
                                                        {
                                                            fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.DE_AUDIO_STATUS_ASSOCIATED_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                            filecontent.Add(("oder"));
                                                            string mailFlag = util.SurroundWithDoubleQuotes("mai");
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + mailFlag);
                                                        }
                                                        else
                                                        {
                                                            fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.DE_AUDIO_STATUS_ASSOCIATED_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                        }
                                                    }
                                                    else if (fetchedPlaceholder == "Stunde" || fetchedPlaceholder == "Minute")
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        if (Constant.DE_EQUALS_KEYPAIR_VALUES.Any(v => v.Contains(fetchedKeyword)))
                                                        {
                                                            fetchedKeyword = util.GetKeyByValuePair(Constant.DE_EQUALS_KEYPAIR, fetchedKeyword);
                                                        }
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (fetchedPlaceholder == "Bearbeiter" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (fetchedPlaceholder == "Autor" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);

                                                    }
                                                    else if (fetchedPlaceholder == "BGSR ID" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (fetchedPlaceholder == "Empfänger" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder) && listViewCount >= 2)
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_EMAIL_PLACEHOLDERS_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);

                                                    }
                                                    else if (fetchedPlaceholder == "Länge" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (IsSelectedPlaceholderFromSpecialPlaceholdersChecklist(fetchedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder);
                                                    }
                                                    else if (IsSelectedPlaceholderAssociatedToDate(fetchedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        if (!string.IsNullOrEmpty(fetchedDatetime))
                                                        {
                                                            // The date is parsed and reformatted with German
                                                            // culture, on every machine. Midnight
                                                            // times are removed, so a picked date such as
                                                            // 05.03.2024 is stored as the date alone, in quotes.
                                                            fetchedDatetime = DateTime.Parse(fetchedDatetime, new CultureInfo("de-DE", true)).ToString(new CultureInfo("de-DE", true));
                                                            fetchedDatetime = fetchedDatetime.Replace("00:00:00", string.Empty).Trim();
                                                            fetchedDatetime = util.SurroundWithDoubleQuotes(fetchedDatetime);
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedDatetime);
                                                        }
                                                        else
                                                        {
                                                            // A date row without a date stops the whole save;
                                                            // the lines collected so far are dropped.
                                                            DisplayDialogBox("msg_no_date", "warning");
                                                            return;
                                                        }
                                                    }
                                                    else if (IsSelectedPlaceholderAssociatedToFinishedBy(fetchedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        if (!string.IsNullOrEmpty(fetchedDatetime))
                                                        {
                                                            // Same date conversion as the edited-date branch
                                                            // above; a missing date again stops the save.
                                                            fetchedDatetime = DateTime.Parse(fetchedDatetime, new CultureInfo("de-DE", true)).ToString(new CultureInfo("de-DE", true));
                                                            fetchedDatetime = fetchedDatetime.Replace("00:00:00", string.Empty).Trim();
                                                            fetchedDatetime = util.SurroundWithDoubleQuotes(fetchedDatetime);
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedDatetime);
                                                        }
                                                        else
                                                        {
                                                            DisplayDialogBox("msg_no_date", "warning");
                                                            return;
                                                        }
                                                    }
                                                    else if (IsSelectedPlaceholderFromAssociatedPlaceholdersPair(fetchedPlaceholder,
                                                                                                     fetchedKeyword,
                                                                                                     fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        // The "5$" key takes its value from the priority
                                                        // table, quoted.
                                                        if (fetchedPlaceholder == "5$")
                                                        {
                                                            fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.DE_PRIORITY_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        }
                                                        else if (fetchedPlaceholder == "Heute$")
                                                        {
                                                            // A weekday value is written unquoted through the
                                                            // weekday table, with the keyword mapped back
                                                            // through the equals table when it is one of its
                                                            // values; any other value is quoted as typed.
                                                            if (Constant.DE_WEEKDAYS_KEYPAIR_VALUES.Any(v => v.Contains(fetchedAssociatedPlaceholder)) && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                            {
                                                                if (Constant.DE_EQUALS_KEYPAIR_VALUES.Any(v => v.Contains(fetchedKeyword)))
                                                                {
                                                                    fetchedKeyword = util.GetKeyByValuePair(Constant.DE_EQUALS_KEYPAIR, fetchedKeyword);
                                                                }
                                                                fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.DE_WEEKDAYS_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            }
                                                            else
                                                            {
                                                                fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        }
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (IsSelectedKeywordOR(fetchedKeyword))
                                                    {
                                                        fetchedKeyword = "oder";
                                                        filecontent.Add(fetchedKeyword);

                                                    }
                                                    else if (IsSelectedKeywordAND(fetchedKeyword))
                                                    {
                                                        fetchedKeyword = "und";
                                                        filecontent.Add(fetchedKeyword);
                                                    }
                                                    else if (!string.IsNullOrEmpty(fetchedPlaceholder) &&
                                                             !string.IsNullOrEmpty(fetchedKeyword) &&
                                                             !string.IsNullOrEmpty(fetchedUserparam))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedUserparam = util.SurroundWithDoubleQuotes(fetchedUserparam);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedUserparam);
                                                    }
                                                    else
                                                    {
                                                        // A row that fits none of the cases stops the save
                                                        // with a not-enough-data warning.
                                                        DisplayDialogBox("msg_not_enough_data", "warning"); return;
                                                    }
                                                }


                                            }
                                        }
                                        break;
                                    // English rows follow the German flow, but most keywords must
                                    // also be mapped back through an EN table; each placeholder
                                    // kind uses its own table.
                                    case 1:
                                        if (lvRTData.Items.IndexOf(lvItem)
                                                   != lvRTData.Items.Count - 1)
                                        {
                                            DataManager dm = lvItem as DataManager;

                                            if (dm != null)
                                            {
                                                fetchedPlaceholder = dm.SelectedPlaceholder;
                                                fetchedKeyword = dm.SelectedKeyword;
                                                fetchedUserparam = dm.UserProvidedValue;
                                                fetchedAssociatedPlaceholder = dm.SelectedAssociatedPlaceholder;
                                                fetchedDatetime = dm.SelectedDate;

                                                if (fetchedPlaceholder == "Priority" && string.IsNullOrEmpty(fetchedAssociatedPlaceholder) &&
                                                    !string.IsNullOrEmpty(fetchedUserparam))
                                                {
                                                    fetchedAssociatedPlaceholder = fetchedUserparam;
                                                }
                                                else if (fetchedPlaceholder == "Hour" || fetchedPlaceholder == "Minute")
                                                {
                                                    if (string.IsNullOrEmpty(fetchedAssociatedPlaceholder) && !string.IsNullOrEmpty(fetchedUserparam))
                                                    {
                                                        fetchedAssociatedPlaceholder = fetchedUserparam;
                                                    }
                                                }

                                                // The English "contains" is stored as the same
                                                // German token as "enthält".
                                                if (fetchedKeyword == "contains")
                                                {
                                                    fetchedKeyword = "enthaelt";
                                                }

                                                if (!string.IsNullOrEmpty(fetchedPlaceholder) || !string.IsNullOrEmpty(fetchedKeyword))
                                                {
                                                    if (fetchedPlaceholder == "Audio status")
                                                    {
                                                        if (fetchedAssociatedPlaceholder == "Not speech recognized")
                                                        {
                                                            fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.EN_AUDIO_STATUS_ASSOCIATED_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                            // Unlike the German branch, the keyword is mapped
                                                            // back through the audio, priority and today table
                                                            // before the three lines are written.
                                                            fetchedKeyword = util.GetKeyByValuePair(Constant.EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS, fetchedKeyword);
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                            filecontent.Add(("oder"));
                                                            string mailFlag = util.SurroundWithDoubleQuotes("mai");
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + mailFlag);
                                                        }
                                                        else
                                                        {
                                                            fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.EN_AUDIO_STATUS_ASSOCIATED_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                            fetchedKeyword = util.GetKeyByValuePair(Constant.EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS, fetchedKeyword);
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                        }
                                                    }
                                                    else if (fetchedPlaceholder == "Hour" || fetchedPlaceholder == "Minute")
                                                    {
                                                        // Hour and minute keywords are mapped back through
                                                        // the English equals table when they belong to it;
                                                        // values stay unquoted.
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        if (Constant.EN_EQUALS_KEYPAIR_VALUES.Any(v => v.Contains(fetchedKeyword)))
                                                        {
                                                            fetchedKeyword = util.GetKeyByValuePair(Constant.EN_EQUALS_KEYPAIR, fetchedKeyword);
                                                        }
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (fetchedPlaceholder == "Typist" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        // Typist and ID keywords map back through the EN
                                                        // conditional table, author keywords through their
                                                        // own table.
                                                        fetchedKeyword = util.GetKeyByValuePair(Constant.EN_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (fetchedPlaceholder == "Author" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedKeyword = util.GetKeyByValuePair(Constant.EN_AUTHOR_KEYWORDS_KEYPAIRS, fetchedKeyword);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (fetchedPlaceholder == "BGSR ID" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedKeyword = util.GetKeyByValuePair(Constant.EN_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);

                                                    }
                                                    else if (fetchedPlaceholder == "Recipient" && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder) && listViewCount >= 2)
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_EMAIL_PLACEHOLDERS_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        // Recipient lines keep the German keyword "ist" in
                                                        // the file.
                                                        if (fetchedKeyword == "is")
                                                        {
                                                            fetchedKeyword = "ist";
                                                        }
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);

                                                    }
                                                    else if (!string.IsNullOrEmpty(fetchedAssociatedPlaceholder) && fetchedPlaceholder == "Length")
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        // Length keywords map back through the done, length,
                                                        // hour and minute table.
                                                        fetchedKeyword = util.GetKeyByValuePair(Constant.EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS, fetchedKeyword);
                                                        fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (IsSelectedPlaceholderFromSpecialPlaceholdersChecklist(fetchedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        filecontent.Add(fetchedPlaceholder);
                                                    }
                                                    else if (IsSelectedPlaceholderAssociatedToDate(fetchedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        // The keyword of date rows is mapped back before the
                                                        // date test, so a missing date still stops the save
                                                        // without writing.
                                                        fetchedKeyword = util.GetKeyByValuePair(Constant.EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS, fetchedKeyword);
                                                        if (!string.IsNullOrEmpty(fetchedDatetime))
                                                        {
                                                            fetchedDatetime = DateTime.Parse(fetchedDatetime, new CultureInfo("de-DE", true)).ToString(new CultureInfo("de-DE", true));
                                                            fetchedDatetime = fetchedDatetime.Replace("00:00:00", string.Empty).Trim();
                                                            fetchedDatetime = util.SurroundWithDoubleQuotes(fetchedDatetime);
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedDatetime);
                                                        }
                                                        else
                                                        {
                                                            DisplayDialogBox("msg_no_date", "warning");
                                                            return;
                                                        }
                                                    }
                                                    else if (IsSelectedPlaceholderAssociatedToFinishedBy(fetchedPlaceholder))
                                                    {
                                                        // Same handling for the finished-date placeholder.
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        fetchedKeyword = util.GetKeyByValuePair(Constant.EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS, fetchedKeyword);
                                                        if (!string.IsNullOrEmpty(fetchedDatetime))
                                                        {
                                                            fetchedDatetime = DateTime.Parse(fetchedDatetime, new CultureInfo("de-DE", true)).ToString(new CultureInfo("de-DE", true));
                                                            fetchedDatetime = fetchedDatetime.Replace("00:00:00", string.Empty).Trim();
                                                            fetchedDatetime = util.SurroundWithDoubleQuotes(fetchedDatetime);
                                                            filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedDatetime);
                                                        }
                                                        else
                                                        {
                                                            DisplayDialogBox("msg_no_date", "warning");
                                                            return;
                                                        }
                                                    }
                                                    else if (IsSelectedPlaceholderFromAssociatedPlaceholdersPair(fetchedPlaceholder,
                                                                                                     fetchedKeyword,
                                                                                                     fetchedAssociatedPlaceholder))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        if (fetchedPlaceholder == "5$")
                                                        {
                                                            fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.EN_PRIORITY_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                            // Priority keywords are mapped back only in this
                                                            // branch; the other associated placeholders keep
                                                            // their keyword as selected.
                                                            fetchedKeyword = util.GetKeyByValuePair(Constant.EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS, fetchedKeyword);
                                                        }
                                                        else if (fetchedPlaceholder == "Heute$")
                                                        {
                                                            if (Constant.EN_WEEKDAYS_KEYPAIR_VALUES.Any(v => v.Contains(fetchedAssociatedPlaceholder)) && !string.IsNullOrEmpty(fetchedAssociatedPlaceholder))
                                                            {
                                                                if (Constant.EN_EQUALS_KEYPAIR_VALUES.Any(v => v.Contains(fetchedKeyword)))
                                                                {
                                                                    fetchedKeyword = util.GetKeyByValuePair(Constant.EN_EQUALS_KEYPAIR, fetchedKeyword);
                                                                }
                                                                fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.EN_WEEKDAYS_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            }
                                                            else
                                                            {
                                                                // Non-weekday values of the today placeholder, like
                                                                // values of other associated placeholders, are
                                                                // mapped back to their keys before quoting.
                                                                fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.EN_ASSOCIATED_PLACEHOLDERS_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                                fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            fetchedAssociatedPlaceholder = util.GetKeyByValuePair(Constant.EN_ASSOCIATED_PLACEHOLDERS_KEYPAIRS, fetchedAssociatedPlaceholder);
                                                            fetchedAssociatedPlaceholder = util.SurroundWithDoubleQuotes(fetchedAssociatedPlaceholder);
                                                        }
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedAssociatedPlaceholder);
                                                    }
                                                    else if (IsSelectedKeywordOR(fetchedKeyword))
                                                    {
                                                        fetchedKeyword = "oder";
                                                        filecontent.Add(fetchedKeyword);

                                                    }
                                                    else if (IsSelectedKeywordAND(fetchedKeyword))
                                                    {
                                                        fetchedKeyword = "und";
                                                        filecontent.Add(fetchedKeyword);
                                                    }
                                                    else if (!string.IsNullOrEmpty(fetchedPlaceholder) &&
                                                             !string.IsNullOrEmpty(fetchedKeyword) &&
                                                             !string.IsNullOrEmpty(fetchedUserparam))
                                                    {
                                                        fetchedPlaceholder = util.GetKeyByValuePair(Constant.EN_TWO_DOLLAR_KEYPAIRS, fetchedPlaceholder);
                                                        // Typed rows map the English keyword back through
                                                        // the combined conditional table.
                                                        fetchedKeyword = util.GetKeyByValuePair(Constant.EN_ALL_CONDITIONAL_KEYPAIRS, fetchedKeyword);
                                                        fetchedUserparam = util.SurroundWithDoubleQuotes(fetchedUserparam);
                                                        filecontent.Add(fetchedPlaceholder + " " + fetchedKeyword + " " + fetchedUserparam);
                                                    }
                                                    else
                                                    {
                                                        DisplayDialogBox("msg_not_enough_data", "warning"); return;
                                                    }
                                                }
                                            }
                                        }
                                        break;

                                }
                            }


                            // Structure check: at least three lines (source, target and one
                            // condition), and neither the last line nor line index 2, the first
                            // condition, may be a connector. For example, [source, target, "oder",
                            // condition] is rejected because index 2 is "oder".
                            if (filecontent.Count >= 3 &&
                                !Constant.DE_AND_OR_KEYPAIR_VALUES.Any(v => v.Contains(filecontent.ElementAt(filecontent.Count - 1).Trim())) &&
                                !Constant.DE_AND_OR_KEYPAIR_VALUES.Any(v => v.Contains(filecontent[2])))
                            {
                                // fetchedPlaceholder and fetchedKeyword still hold the values of
                                // the last row processed; when both are empty nothing is written
                                // and the code falls through to the warning below.
                                if (!(string.IsNullOrEmpty(fetchedPlaceholder) && string.IsNullOrEmpty(fetchedKeyword)))
                                {
                                    string filePathToDelete = string.Empty;
                                    string rulefilename = string.Empty;
                                    string modifiedrulefilename = string.Empty;
                                    // For an existing rule this tests whether any file in the
                                    // routes folder starts with its name. For a new rule the
                                    // pattern is just "*", but filePathToDelete stays empty, so
                                    // the create branch runs anyway.
                                    bool isNewConditionAndFileSourcePathExists = Directory.GetFiles(_routesFolder, preSelectedRule + "*").Length != 0;
                                    bool isNewFileCreated = false;
                                    bool isModified = false;
                                    DefaultJobNamer djn = null;
                                    // A paused existing rule is written in its .rtp form and an
                                    // active one in its .rt form; UpdateRuleStatus is called with
                                    // the path of the other extension and the wanted extension.
                                    if (_isRulePaused && !string.IsNullOrEmpty(preSelectedRule))
                                    {
                                        modifiedrulefilename = ".rtp";
                                        filePathToDelete = _routesFolder + Path.DirectorySeparatorChar + preSelectedRule + ".rtp";
                                        util.UpdateRuleStatus(_routesFolder + Path.DirectorySeparatorChar + preSelectedRule + ".rt", modifiedrulefilename);
                                    }
                                    else if (!string.IsNullOrEmpty(preSelectedRule))
                                    {
                                        modifiedrulefilename = ".rt";
                                        filePathToDelete = _routesFolder + Path.DirectorySeparatorChar + preSelectedRule + ".rt";
                                        util.UpdateRuleStatus(_routesFolder + Path.DirectorySeparatorChar + preSelectedRule + ".rtp", modifiedrulefilename);
                                    }

                                    // Both sides of the non-short-circuit & are evaluated, and
                                    // both must hold to update the existing file.
                                    if (!string.IsNullOrEmpty(filePathToDelete) & isNewConditionAndFileSourcePathExists)
                                    {
                                        //check to see if there is any behavioural change between the old saved rule and the saved/to-be-saved one.
                                        //if there are any changes than modify the rule else keep as is.
                                        filename = filePathToDelete;
                                        isModifiedRuleFileNameRecieved = true;
                                        // rulefilename keeps the name without extension for the
                                        // notification text.
                                        rulefilename = Path.GetFileNameWithoutExtension(filePathToDelete);
                                        List<string> existingfilecontent = File.ReadLines(filename).ToList<string>();
                                        // The rebuilt lines are compared with lastopenedrtdata
                                        // before the modified tag is added, so the tag does not
                                        // affect the comparison. Saving an unchanged rule leaves
                                        // the file as it is and returns to the list.
                                        isModified = !lastopenedrtdata.SequenceEqual(filecontent);
                                        if (isModified)
                                        {
                                            filecontent.Add(Constant.MODIFIED_TAG + Constant.DNFLOW_IMPRINT);
                                            util.ModifyRtFile(filename, filecontent);
                                        }
                                    }
                                    else
                                    {
                                        // New names count the rule files matching the search
                                        // pattern in the folder and its subfolders and add one.
                                        // Example: with 4 matching files, the prefix is followed
                                        // by 5, an underscore and the current time in the
                                        // configured format.
                                        modifiedrulefilename = ".rt";
                                        int numdnflowfiles = Directory.GetFiles(_routesFolder, Constant.DN_FLOW_FILENAME_SEARCH_PATTERN, SearchOption.AllDirectories).Length;
                                        numdnflowfiles = numdnflowfiles + 1;
                                        defaultrulename = Constant.DN_FLOW_FILENAME_PREFIX + numdnflowfiles + "_" +
                                                                DateTime.Now.ToString(Constant.DNFLOW_FILENAME_DATETIME_FORMAT);
                                        djn = new DefaultJobNamer(defaultrulename, false);
                                        // When the naming dialog starts with a text not beginning
                                        // with "Jobs_", that text replaces the default name.
                                        if (!djn.txtFilename.Text.StartsWith("Jobs_")) { defaultrulename = djn.txtFilename.Text; }
                                        bool? result = djn.ShowDialog();
                                        if (result == true)
                                        {
                                            // These names are overwritten by the RuleFilename
                                            // check that follows.
                                            filename = _routesFolder + Path.DirectorySeparatorChar + djn.GetFilename + modifiedrulefilename;
                                        }
                                        else
                                        {
                                           filename = _routesFolder + Path.DirectorySeparatorChar + defaultrulename + modifiedrulefilename;
                                        }
                                        // New files get the created tag as their last line.
                                        filecontent.Add(Constant.CREATED_TAG + Constant.DNFLOW_IMPRINT);
                                        isModified = false;
                                        rulefilename = djn.RuleFilename;
                                        // The dialog's RuleFilename wins over the name picked
                                        // above; "/" is stored as "²2" because "/" cannot be part
                                        // of a Windows file name.
                                        if(!string.IsNullOrEmpty(djn.RuleFilename))
                                        {
                                           filename = _routesFolder + Path.DirectorySeparatorChar + djn.RuleFilename.Replace("/", "²2") + modifiedrulefilename;
                                        }
                                        else
                                        {
                                            filename = _routesFolder + Path.DirectorySeparatorChar + defaultrulename + modifiedrulefilename;
                                        }
                                        // CreateRtFile reports success; only a true result leads
                                        // to the created notification.
                                        isNewFileCreated = djn.CreateRtFile(filename, filecontent);
                                    }
                                    Notification newnotification = new Notification();
                                    string notificationMessage = string.Empty;
                                    // After a create or a modification the manager is started if
                                    // needed and the editor returns to the list; when nothing
                                    // changed, NavigateBackToDefaultView shows the list and may
                                    // ask to save.
                                    if (isNewFileCreated && !isModifiedRuleFileNameRecieved)
                                    {
                                        notificationMessage = $"{(string)TryFindResource("lblRule")} {rulefilename.Replace("²2", "/")} {(string)TryFindResource("msg_file_created")}";
                                        newnotification.displayNotification((string)TryFindResource("notificationTitleInfo"),
                                                                            notificationMessage, "success", "appicon");
                                        InitDNFlowManager();
                                        DisableEditMode();
                                    }
                                    else if (isModifiedRuleFileNameRecieved && isModified)
                                    {
                                        notificationMessage = RuleModifiedPopUp(rulefilename, newnotification);
                                        InitDNFlowManager();
                                        DisableEditMode();
                                    }
                                    else
                                    {
                                        NavigateBackToDefaultView();
                                    }
                                    return;
                                }
                            }
                            // Reached when the structure check fails; email sources get no warning
                            // here.
                            if (!_isSourceAnEmail)
                            {
                                DisplayDialogBox("msg_not_enough_data", "warning");
                            }
                        }
                        else if (!_isSourceAnEmail || lvRTData.Items.Count >= 3)
                        {
                            if (!isRecipientNotChoosen)
                            {
                                DisplayDialogBox("msg_incompleterule", "warning");
                            }
                        }
                    }
                    else
                    {
                        DisplayDialogBox("msg_same_src_trgt_path", "warning");
                    }
                }
                else
                {
                    DisplayDialogBox("msg_no_targetpath", "warning");
                }
            }
            else
            {
                // An invalid source containing "@" is reported as an unknown email, anything else
                // as a missing source path.
                if (selectedSource.Contains("@") && !Global.IsUserEmailAvailableAndValid(selectedSource))
                {
                    DisplayDialogBox("msg_unkonwn_sourceemail", "warning");
                }
                else
                {
                    DisplayDialogBox("msg_no_sourcepath", "warning");
                }
            }

        }
        /// <summary>
        /// Shows the modified notification with "²2" turned back into "/" and returns the text.
        /// </summary>
        private string RuleModifiedPopUp(string filename, Notification notification)
        {
            string message = $"{filename.Replace("²2", "/")} {(string)TryFindResource("msg_file_modified")}";
            notification.displayNotification((string)TryFindResource("notificationTitleInfo"), message, "success", "appicon");
            return message;
        }
        /// <summary>
        /// Collects each row before the add-row as placeholder, keyword and value joined by
        /// underscores, and leaves the ref parameters holding the last such row's values. Finally
        /// the email source is replaced by the inbox folder that util.GetUserInboxDir returns.
        /// </summary>
        private void SetSelectedSource(ref string _selectedPlaceholder, ref string _selectedKeyword,
                                       ref string _selectedAssociatedPlaceholder, ref string _selectedSource,
                                       List<string> _conditionslist, List<string> _placeholderslist)
        {
            if (Global.IsValidEmail(_selectedSource))
            {
                foreach (var lvItem in lvRTData.Items)
                {
                    if (lvRTData.Items.IndexOf(lvItem)
                                != lvRTData.Items.Count - 1)
                    {
                        DataManager dm = lvItem as DataManager;

                        if (dm != null)
                        {
                            _selectedAssociatedPlaceholder = dm.SelectedAssociatedPlaceholder;
                            _selectedKeyword = dm.SelectedKeyword;
                            _selectedPlaceholder = dm.SelectedPlaceholder;
                            if (!string.IsNullOrEmpty(_selectedPlaceholder))
                            {
                                _placeholderslist.Add(dm.SelectedPlaceholder);
                                _conditionslist.Add(_selectedPlaceholder + "_" + _selectedKeyword + "_" + _selectedAssociatedPlaceholder);
                            }
                        }
                    }
                }
                _selectedSource = util.GetUserInboxDir(_selectedSource);
            }
        }
        /// <summary>
        /// Starts the manager program by its file name unless Route.flg exists in the routes
        /// folder; a failure to start it is ignored.
        /// </summary>
        private void InitDNFlowManager()
        {
            try
            {
                if (!File.Exists(_routesFolder + Path.DirectorySeparatorChar + "Route.flg"))
                {
                    Process.Start("TorsaLio Manager.exe");
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Looks up both strings as resource keys; when a file name is given it is placed before
        /// the message.
        /// </summary>
        private void DisplayDialogBox(string msg, string type, string filename = "")
        {
            DialogWindow dw = new DialogWindow(false);
            string messagecontent = string.IsNullOrEmpty(filename) ? (string)TryFindResource(msg) :
                                                               $"{filename} {(string)TryFindResource(msg)}";
            ActivatePopUp(dw, messagecontent, (string)TryFindResource(type),
                    Brushes.Black, Brushes.Black, Visibility.Collapsed,
                    Visibility.Collapsed, Visibility.Visible);
            dw.ShowDialog();
        }
        /// <summary>
        /// Switches the window from the rule list to the editor. _isCreateNewConditionActive
        /// decides whether save, back, source, target and the status icons are usable, and the
        /// status icon follows _isRulePaused. The no-backup radio button is checked every time, so
        /// callers that restore a stored backup state must do it afterwards.
        /// </summary>
        private void EnableEditMode()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                DataManager dm = new DataManager();
                dm.IsComboboxItemsSync = true;
                btn_navi_back.Visibility = Visibility.Visible;
                grd_pause_rtfile.Visibility = Visibility.Visible;
                _isDefaultViewActive = false;
                if (_isCreateNewConditionActive)
                {
                    btn_save.IsEnabled = true;
                    btn_save.Visibility = Visibility.Visible;
                    btn_navi_back.IsEnabled = true;
                    btn_navi_back.Visibility = Visibility.Visible;
                    btnNewFile.Visibility = Visibility.Hidden;
                    EnableComboBox(cbx_src);
                    EnableComboBox(cbx_target);
                    img_rule_active.IsHitTestVisible = true;
                    img_rule_paused.IsHitTestVisible = true;
                }
                else
                {
                    btn_save.IsEnabled = false;
                    btn_save.Visibility = Visibility.Hidden;
                    btn_navi_back.IsEnabled = false;
                    btn_navi_back.Visibility = Visibility.Hidden;
                    btnNewFile.Visibility = Visibility.Visible;
                    DisableComboBox(cbx_src);
                    DisableComboBox(cbx_target);
                    img_rule_active.IsHitTestVisible = false;
                    img_rule_paused.IsHitTestVisible = false;
                }

                if (_isRulePaused)
                {
                    img_rule_active.Visibility = Visibility.Hidden;
                    img_rule_paused.Visibility = Visibility.Visible;
                }
                else
                {
                    img_rule_active.Visibility = Visibility.Visible;
                    img_rule_paused.Visibility = Visibility.Hidden;
                }
                rb_backup.IsEnabled = rb_magnet.IsEnabled = rb_nobackup.IsEnabled = true;
                rb_nobackup.IsChecked = true;
                rb_backup.Visibility = rb_magnet.Visibility = rb_nobackup.Visibility = Visibility.Visible;
                ShowDataSecureSection();
                btnNewFile.IsEnabled = true;
                grd_dummy_editor.Visibility = Visibility.Hidden;
                grd_src_trgt.Visibility = Visibility.Visible;
                grd_rtfile_content.Visibility = Visibility.Visible;
                grd_rules_metadata.Visibility = Visibility.Hidden;
                lv_rule_metadata.Visibility = Visibility.Hidden;
            }));
        }
        /// <summary>
        /// Leaves the editor: hides the edit controls, shows the rule list, clears the rows and the
        /// source and target text, locks both comboboxes, resets the title and ends edit mode.
        /// </summary>
        private void DisableEditMode()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                // The settings button stays hidden when the subscription argument is "noabo".
                if (Global.ArgSubscriptionStatus == "noabo")
                {
                    btnSettings.Visibility = Visibility.Hidden;

                }
                else
                {
                    btnSettings.Visibility = Visibility.Visible;
                }
                _isDefaultViewActive = false;
                btn_save.IsEnabled = false;
                btn_save.Visibility = Visibility.Hidden;
                btn_navi_back.Visibility = Visibility.Hidden;
                _isCreateNewConditionActive = false;
                grd_src_trgt.Visibility = Visibility.Hidden;
                grd_rtfile_content.Visibility = Visibility.Hidden;
                grd_rules_metadata.Visibility = Visibility.Visible;
                lv_rule_metadata.Visibility = Visibility.Visible;
                grd_pause_rtfile.Visibility = Visibility.Hidden;
                HideDataSecureSection();
                rb_backup.Visibility = rb_magnet.Visibility = Visibility.Hidden;
                btnNewFile.Visibility = Visibility.Visible;
                // All rows are removed, so the editor is rebuilt from scratch on the next open.
                lvRTData.Items.Clear();
                cbx_target.Text = string.Empty;
                cbx_src.Text = string.Empty;
                DisableComboBox(cbx_src);
                DisableComboBox(cbx_target);
                rb_backup.IsChecked = rb_magnet.IsChecked = false;
                btnNewFile.IsEnabled = true;
                tb_filename.Text = (string)TryFindResource("lblRule");
            }));
        }
        /// <summary>
        /// Blocks mouse and keyboard input while leaving IsEditable and the text as they are.
        /// </summary>
        private void DisableComboBox(ComboBox cb)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                cb.IsHitTestVisible = false;
                cb.Focusable = false;
            }));

        }
        /// <summary>
        /// Makes the combobox editable and typable and sets a tooltip hinting at the double click,
        /// which opens the folder browser.
        /// </summary>
        private void EnableComboBox(ComboBox cb)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                cb.IsEditable = true;
                cb.IsReadOnly = false;
                cb.IsHitTestVisible = true;
                cb.Focusable = true;
                cb.ToolTip = (string)TryFindResource("tip_doubleclick_dropdown");
            }));
        }
        /// <summary>
        /// Adds the recipient entry under key "Empfänger$" to the email table of the current
        /// language, and adds each placeholder listed as unwanted for email to the two-dollar table
        /// as name plus "$" mapped to the name. Language values other than 0 and 1 change nothing.
        /// </summary>
        private void IncludeReceipientKeyPairToDictaInfoPlaceholder()
        {
            if (Global.LanguageFromValreRiaIniFile == 0 && !Constant.DE_EMAIL_PLACEHOLDERS_KEYPAIRS.ContainsKey("Empfänger"))
            {
                Constant.DE_EMAIL_PLACEHOLDERS_KEYPAIRS["Empfänger$"] = "Empfänger";

                foreach (string item in Constant.DE_UNWANTED_PLACEHOLDERS_FOR_EMAIL)
                {
                    AddOrUpdateDictionary(Constant.DE_TWO_DOLLAR_KEYPAIRS, item + "$", item);
                }
            }
            else if (Global.LanguageFromValreRiaIniFile == 1 && !Constant.EN_EMAIL_PLACEHOLDERS_KEYPAIRS.ContainsKey("Recipient"))
            {
                Constant.EN_EMAIL_PLACEHOLDERS_KEYPAIRS["Empfänger$"] = "Recipient";

                foreach (string item in Constant.EN_UNWANTED_PLACEHOLDERS_FOR_EMAIL)
                {
                    AddOrUpdateDictionary(Constant.EN_TWO_DOLLAR_KEYPAIRS, item + "$", item);
                }
            }
        }
        /// <summary>
        /// The add-row shows only its add button; every combobox, text box and date picker is
        /// collapsed. The save and validation loops skip it by its position.
        /// </summary>
        private void AppendEmptyRow()
        {
            lvRTData.Items.Add(new DataManager
                               {
                                   IsButtonAddRowVisible = "Visible",
                                   IsButtonDeleteRowVisible = "Collapsed",
                                   IsComboboxPlaceholdersVisible = "Collapsed",
                                   IsComboboxKeywordsVisible = "Collapsed",
                                   IsAssociatedUserParamVisible = "Collapsed",
                                   IsDatePickerVisible = "Collapsed",
                                   IsUserParamTxtVisible = "Collapsed"
                               }
            );
        }
        /// <summary>
        /// Same effect as assigning through the indexer: an existing key gets the new value, a new
        /// key is added.
        /// </summary>
        private void AddOrUpdateDictionary(Dictionary<string, string> dict, string key, string value)
        {
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }
        /// <summary>
        /// Opens the folder browser at the registry path, owned by this window; cancel returns an
        /// empty string, which the callers write into the combobox, clearing it.
        /// </summary>
        private string ShowFolderBrowserDialog()
        {
            string path = _basePathFromRegistry + Path.DirectorySeparatorChar;
            var _folderBrowserDialog = new Ookii.Dialogs.Wpf.VistaFolderBrowserDialog(path);
            if (_folderBrowserDialog.ShowDialog(this) == true)
            {
                return _folderBrowserDialog.SelectedPath;
            }
            return string.Empty;
        }
        /// <summary>
        /// Rebuilds the row whose placeholder changed. A fresh DataManager replaces the old row, so
        /// its previous keyword and value are dropped. Nothing happens outside edit mode or without
        /// a selection. Several cases assign Keywords after a helper has already reinserted the
        /// row; it is the same object, so the row still receives them.
        /// </summary>
        private void cb_placeholder_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            string fetchedPlaceholder = string.Empty;
            // The row index is read first, while the sender is still inside its row.
            int selectedIndex = GetListviewRowindex(sender, "COMBOBOX");
            _isRuleNewOrModified = true;

            if (combobox.SelectedItem != null && _isCreateNewConditionActive)
            {
                DataManager dm = new DataManager();
                // The selected name is trimmed so that spaces around it do not miss a case.
                fetchedPlaceholder = combobox.SelectedValue.ToString().Trim();
                switch (Global.LanguageFromValreRiaIniFile)
                {
                    case 0:
                        switch (fetchedPlaceholder)
                        {
                            case "Audiostatus":
                                dm.IsAssociatedUserParamReadOnly = false;
                                // Audio status rows take their value list from the status table;
                                // SetItemSourceDEContent shows the value combobox and reinserts
                                // the row.
                                dm.AssociatedPlaceholders = Constant.DE_AUDIO_STATUS_ASSOCIATED_KEYPAIR_VALUES;
                                dm.SelectedPlaceholder = "Audiostatus";
                                SetItemSourceDEContent(dm, selectedIndex);
                                dm.Keywords = Constant.DE_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Autor":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.Keywords = Constant.DE_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                dm.AssociatedPlaceholders = GetAuthorsList();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Empfänger":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.Keywords = Constant.DE_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.DE_EMAIL_PLACEHOLDERS_VALUES;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                // Recipient rows fix the keyword to "ist" and lock the keyword
                                // combobox.
                                dm.SelectedKeyword = "ist";
                                dm.IskeywordEnabled = "false";
                                dm.AssociatedPlaceholders = util.GetAvailableRecipients();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Bearbeiter":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.Keywords = Constant.DE_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                dm.AssociatedPlaceholders = GetTypistList();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "BGSR ID":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.Keywords = Constant.DE_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                dm.AssociatedPlaceholders = GetBGSRIDS();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Heute":
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.DE_WEEKDAYS_KEYPAIR_VALUES;
                                dm.SelectedPlaceholder = "Heute";
                                SetItemSourceDEContent(dm, selectedIndex);
                                dm.Keywords = Constant.DE_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Priorität":
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.DE_PRIORITY_KEYPAIR_VALUES;
                                dm.SelectedPlaceholder = "Priorität";
                                SetItemSourceDEContent(dm, selectedIndex);
                                dm.Keywords = Constant.DE_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Stunde":
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.TIME_HOURLY;
                                dm.SelectedPlaceholder = "Stunde";
                                SetItemSourceDEContent(dm, selectedIndex);
                                dm.Keywords = Constant.DE_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Minute":
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.TIME_MINS;
                                dm.SelectedPlaceholder = "Minute";
                                SetItemSourceDEContent(dm, selectedIndex);
                                dm.Keywords = Constant.DE_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Länge":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.TIME_MINS;
                                dm.Keywords = Constant.DE_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Fertig":
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsAssociatedUserParamVisible = "Collapsed";
                                dm.IsDatePickerVisible = "Visible";
                                dm.Keywords = Constant.DE_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Bearbeitet":
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsAssociatedUserParamVisible = "Collapsed";
                                dm.IsDatePickerVisible = "Visible";
                                dm.Keywords = Constant.DE_EDITED_DATETIME_KEYPAIRS_VALUES;
                                // The edited-date row starts with "enthält" and its own keyword
                                // list.
                                dm.SelectedKeyword = "enthält";
                                dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = "Bearbeitet";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            // Flag-like placeholders hide keyword and value controls; the row
                            // holds only the placeholder.
                            case "Verschlüsselt":
                                HideUserAssociatedDEParameterElements(dm);
                                dm.SelectedPlaceholder = "Verschlüsselt";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Unverschlüsselt":
                                HideUserAssociatedDEParameterElements(dm);
                                dm.SelectedPlaceholder = "Unverschlüsselt";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Warnung":
                                HideUserAssociatedDEParameterElements(dm);
                                dm.SelectedPlaceholder = "Warnung";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Alarm":
                                HideUserAssociatedDEParameterElements(dm);
                                dm.SelectedPlaceholder = "Alarm";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Alle":
                                HideUserAssociatedDEParameterElements(dm);
                                dm.SelectedPlaceholder = "Alle";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Überfällig":
                                HideUserAssociatedDEParameterElements(dm);
                                dm.SelectedPlaceholder = "Überfällig";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            // Any other placeholder gets the general keyword list and a free text
                            // value.
                            default:
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Visible";
                                dm.Keywords = Constant.DE_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                        }
                        break;
                    case 1:
                        // The English cases mirror the German ones with English names and EN
                        // lists.
                        switch (fetchedPlaceholder)
                        {
                            case "Audio status":
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.EN_AUDIO_STATUS_ASSOCIATED_KEYPAIR_VALUES;
                                dm.SelectedPlaceholder = "Audio status";
                                SetItemSourceENContent(dm, selectedIndex);
                                dm.Keywords = Constant.EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Author":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.Keywords = Constant.EN_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                dm.AssociatedPlaceholders = GetAuthorsList();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Recipient":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.Keywords = Constant.EN_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.EN_EMAIL_PLACEHOLDERS_VALUES;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                dm.SelectedKeyword = "is";
                                dm.IskeywordEnabled = "false";
                                dm.AssociatedPlaceholders = util.GetAvailableRecipients();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Typist":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.Keywords = Constant.EN_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                dm.AssociatedPlaceholders = GetTypistList();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "BGSR ID":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.Keywords = Constant.EN_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                dm.AssociatedPlaceholders = GetBGSRIDS();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Today":
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.EN_WEEKDAYS_KEYPAIR_VALUES;
                                dm.SelectedPlaceholder = "Today";
                                SetItemSourceENContent(dm, selectedIndex);
                                dm.Keywords = Constant.EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Priority":
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.EN_PRIORITY_KEYPAIR_VALUES;
                                dm.SelectedPlaceholder = "Priority";
                                SetItemSourceENContent(dm, selectedIndex);
                                dm.Keywords = Constant.EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Hour":
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.TIME_HOURLY;
                                dm.SelectedPlaceholder = "Hour";
                                SetItemSourceENContent(dm, selectedIndex);
                                dm.Keywords = Constant.EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Minute":
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.TIME_MINS;
                                dm.SelectedPlaceholder = "Minute";
                                SetItemSourceENContent(dm, selectedIndex);
                                dm.Keywords = Constant.EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                break;
                            case "Length":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsAssociatedUserParamVisible = "Visible";
                                dm.IsComboboxAssociateUserParamReadonly = false;
                                dm.IsAssociatedUserParamReadOnly = false;
                                dm.AssociatedPlaceholders = Constant.TIME_MINS;
                                dm.Keywords = Constant.EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Finished by":
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsAssociatedUserParamVisible = "Collapsed";
                                dm.IsDatePickerVisible = "Visible";
                                dm.Keywords = Constant.EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Date and time updated":
                                dm.IsUserParamTxtVisible = "Collapsed";
                                dm.IsAssociatedUserParamVisible = "Collapsed";
                                dm.IsDatePickerVisible = "Visible";
                                dm.Keywords = Constant.EN_EDITED_DATETIME_KEYPAIRS_VALUES;
                                dm.SelectedKeyword = "contains";
                                dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = "Date and time updated";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Encrypted":
                                HideUserAssociatedENParameterElements(dm);
                                dm.SelectedPlaceholder = "Encrypted";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Unencrypted":
                                HideUserAssociatedENParameterElements(dm);
                                dm.SelectedPlaceholder = "Unencrypted";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Warning":
                                HideUserAssociatedENParameterElements(dm);
                                dm.SelectedPlaceholder = "Warning";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Alarm":
                                HideUserAssociatedENParameterElements(dm);
                                dm.SelectedPlaceholder = "Alarm";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "All":
                                HideUserAssociatedENParameterElements(dm);
                                dm.SelectedPlaceholder = "All";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            case "Overdue":
                                HideUserAssociatedENParameterElements(dm);
                                dm.SelectedPlaceholder = "Overdue";
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                            default:
                                dm.IsComboboxPlaceholdersVisible = "Visible";
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.IsUserParamTxtVisible = "Visible";
                                dm.Keywords = Constant.EN_CONDITIONAL_KEYPAIRS_VALUES;
                                dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                                dm.SelectedPlaceholder = fetchedPlaceholder.Trim();
                                UpdateCurrentRow(selectedIndex, dm);
                                break;
                        }
                        break;

                }
            }
        }
        /// <summary>
        /// Builds the ID list from the "dnDgnUs.dn" file in the data folder.
        /// </summary>
        private List<string> GetBGSRIDS()
        {
            string dataFile = System.IO.Path.Combine(util.GetDNDataFolder(), "dnDgnUs.dn");
            return BGSRprofileList(dataFile);
        }
        /// <summary>
        /// Reads the author names from "dnAuthorList.dn" in the data folder.
        /// </summary>
        private List<string> GetAuthorsList()
        {
            string authorsList = System.IO.Path.Combine(util.GetDNDataFolder(), "dnAuthorList.dn");
            return util.GetDataFromFile(authorsList);
        }
        /// <summary>
        /// Reads the typist names from "dnTypistList.dn" in the data folder.
        /// </summary>
        private List<string> GetTypistList()
        {
            string typistsList = System.IO.Path.Combine(util.GetDNDataFolder(), "dnTypistList.dn");
            return util.GetDataFromFile(typistsList);
        }
        private List<string> BGSRprofileList(string bgsrprofilepath)
        {
            List<string> listbgsrIDs = util.GetDataFromFile(bgsrprofilepath);
            for (int x = 0; x < listbgsrIDs.Count; x++)
            {
                listbgsrIDs[x] = listbgsrIDs[x].Replace("*/*", "|");
                if (listbgsrIDs[x].Contains("|"))
                {
                    listbgsrIDs[x] = listbgsrIDs[x].Split('|')[0].Trim();
                }

            }
            return listbgsrIDs;
        }
        /// <summary>
        /// Only connector keywords rebuild the row as a connector row; choosing any other keyword
        /// leaves the row unchanged.
        /// </summary>
        private void cb_sKeyword_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            string fetchedKeyword = string.Empty;
            _isRuleNewOrModified = true;
            int selectedIndex = GetListviewRowindex(sender, "COMBOBOX");
            if (combobox.SelectedItem != null && _isCreateNewConditionActive)
            {
                fetchedKeyword = combobox.SelectedValue.ToString().Trim();
                DataManager dm = new DataManager();
                switch (Global.LanguageFromValreRiaIniFile)
                {
                    case 0:
                        switch (fetchedKeyword)
                        {
                            case "und":
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.SelectedKeyword = "und";
                                SetItemSourceContentForCaseANDOR(dm, selectedIndex);
                                break;
                            case "oder":
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.SelectedKeyword = "oder";
                                SetItemSourceContentForCaseANDOR(dm, selectedIndex);
                                break;
                        }
                        break;
                    case 1:
                        switch (fetchedKeyword)
                        {
                            case "and":
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.SelectedKeyword = "and";
                                SetItemSourceContentForCaseANDOR(dm, selectedIndex);
                                break;
                            case "or":
                                dm.IsComboboxKeywordsVisible = "Visible";
                                dm.SelectedKeyword = "or";
                                SetItemSourceContentForCaseANDOR(dm, selectedIndex);
                                break;
                        }
                        break;

                }
            }
        }
        /// <summary>
        /// Collapses the keyword and value controls and restores the German placeholder list.
        /// </summary>
        private void HideUserAssociatedDEParameterElements(DataManager dm)
        {
            dm.IsComboboxKeywordsVisible = "Collapsed";
            dm.IsUserParamTxtVisible = "Collapsed";
            dm.IsAssociatedUserParamVisible = "Collapsed";
            dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
        }
        /// <summary>
        /// Collapses the keyword and value controls and restores the English placeholder list.
        /// </summary>
        private void HideUserAssociatedENParameterElements(DataManager dm)
        {
            dm.IsComboboxKeywordsVisible = "Collapsed";
            dm.IsUserParamTxtVisible = "Collapsed";
            dm.IsAssociatedUserParamVisible = "Collapsed";
            dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
        }
        /// <summary>
        /// Shows the value combobox instead of the text field, sets the German placeholder list and
        /// swaps the row in.
        /// </summary>
        private void SetItemSourceDEContent(DataManager dm, int idx)
        {
            dm.IsUserParamTxtVisible = "Collapsed";
            dm.IsAssociatedUserParamVisible = "Visible";
            dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
            UpdateCurrentRow(idx, dm);
        }
        /// <summary>
        /// Same as the German helper, with the English placeholder list.
        /// </summary>
        private void SetItemSourceENContent(DataManager dm, int idx)
        {
            dm.IsUserParamTxtVisible = "Collapsed";
            dm.IsAssociatedUserParamVisible = "Visible";
            dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
            UpdateCurrentRow(idx, dm);
        }
        /// <summary>
        /// Rows are replaced instead of edited in place; removing and inserting at the same index
        /// keeps the row order.
        /// </summary>
        private void UpdateCurrentRow(int idx, DataManager dm)
        {
            lvRTData.Items.RemoveAt(idx);
            lvRTData.Items.Insert(idx, dm);
        }
        /// <summary>
        /// A connector row keeps only its keyword combobox, filled with the connector list of the
        /// current language (German for 0, English otherwise).
        /// </summary>
        private void SetItemSourceContentForCaseANDOR(DataManager dm, int selectedIndex)
        {
            dm.IsComboboxPlaceholdersVisible = "Collapsed";
            dm.IsUserParamTxtVisible = "Collapsed";
            dm.IsAssociatedUserParamVisible = "Collapsed";
            dm.IsDatePickerVisible = "Collapsed";
            if (Global.LanguageFromValreRiaIniFile == 0)
            {
                dm.Keywords = Constant.DE_AND_OR_KEYPAIR_VALUES;
            }
            else
            {
                dm.Keywords = Constant.EN_AND_OR_KEYPAIR_VALUES;
            }
            UpdateCurrentRow(selectedIndex, dm);
        }
        private void cbx_src_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectSourceFolder();
        }
        private void imgSelectSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectSourceFolder();
        }
        /// <summary>
        /// Acts only in edit mode. For a new rule the browser opens only while no recipient row
        /// exists, while an opened rule may always change its source. Cancelling the browser clears
        /// the source text.
        /// </summary>
        private void SelectSourceFolder()
        {
            _isRuleNewOrModified = true;
            if (_isCreateNewConditionActive)
            {
                if (_isModifyRule || !_isRecipientSelected)
                {
                    Dispatcher.Invoke((Action)(() =>
                    {
                        cbx_src.Text = ShowFolderBrowserDialog();
                        _isRecipientSelected = false;
                    }));
                }
            }
        }
        /// <summary>
        /// Refreshes the suggestions from the rule files on each click. The catch block rethrows,
        /// so errors reach the caller unchanged.
        /// </summary>
        private void cbx_src_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Dispatcher.Invoke((Action)(() =>
                {
                    _isRuleNewOrModified = true;
                    _availbleSourcesPathFromExistingRules = util.GetSourceNTargetPaths(_listOfRules, true);
                    cbx_src.ItemsSource = _availbleSourcesPathFromExistingRules;
                }));
            }
            catch (Exception)
            {

                throw;
            }
        }
        private void cbx_target_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectTargetFolder();
        }
        private void imgSelectTarget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectTargetFolder();
        }
        /// <summary>
        /// Acts only in edit mode, with no recipient restriction; cancelling the browser clears the
        /// target text.
        /// </summary>
        private void SelectTargetFolder()
        {
            _isRuleNewOrModified = true;
            if (_isCreateNewConditionActive)
            {
                Dispatcher.Invoke((Action)(() =>
                {
                    cbx_target.Text = ShowFolderBrowserDialog();
                }));
            }
        }
        /// <summary>
        /// Same refresh as for the source, but errors are logged instead of rethrown.
        /// </summary>
        private void cbx_target_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Dispatcher.Invoke((Action)(() =>
                {
                    _isRuleNewOrModified = true;
                    _availableTargetsPathFromExistingRules = util.GetSourceNTargetPaths(_listOfRules, false);
                    cbx_target.ItemsSource = _availableTargetsPathFromExistingRules;
                }));
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, $"cbx_target_PreviewMouseLeftButtonDown ->  {ex.Message} ");
            }
        }
        /// <summary>
        /// Returns the prefix token for the target line; backup is tested first, and with neither
        /// selected the result is empty.
        /// </summary>
        private string GetBackupMagnetCheckedStatus()
        {
            string status = string.Empty;
            if (rb_backup.IsChecked == true)
            {
                return "backup$";
            }
            else if (rb_magnet.IsChecked == true)
            {
                return "magnet$";
            }
            return status;
        }
        /// <summary>
        /// Writes a one-space RouteEditor.flg into the routes folder if none exists; errors are
        /// only logged, so startup continues without it.
        /// </summary>
        private void CreateRouteFlagFile()
        {
            // Path.Combine with a single element returns that string.
            _editorFlagPath = Path.Combine(new[] { _routesFolder + Path.DirectorySeparatorChar + "RouteEditor.flg" });
            try
            {
                if (!File.Exists(_editorFlagPath))
                {
                    File.WriteAllText(_editorFlagPath, " ");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, "CreateRouteFlagFile : " + ex.Message);
            }
        }
        /// <summary>
        /// Ends the program around the flag file. If the flag file is already gone, the app shuts
        /// down at once. Otherwise the flag is deleted and the app shut down only while the default
        /// view is not active; the two branches differ only in _isCreateNewConditionActive, so
        /// together they cover both values. Example: going back to the list sets
        /// _isDefaultViewActive, so a call with false does nothing. Errors are logged.
        /// </summary>
        private void DeleteRouteEditorFlagFileAndTerminateProgram(bool isRouteFlagFlieDeleted)
        {
            string editorTempFlag = Path.Combine(new[] { _routesFolder + Path.DirectorySeparatorChar + "RouteEditor.flg" });
            try
            {
                if (isRouteFlagFlieDeleted)
                {
                    ShutdownApp();
                }
                else if (File.Exists(editorTempFlag) && _isCreateNewConditionActive && !isRouteFlagFlieDeleted && !_isDefaultViewActive)
                {
                    File.Delete(editorTempFlag);
                    ShutdownApp();
                }
                else if (File.Exists(editorTempFlag) && !_isCreateNewConditionActive && !isRouteFlagFlieDeleted && !_isDefaultViewActive)
                {
                    File.Delete(editorTempFlag);
                    ShutdownApp();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, "DeleteRouteEditorFlagFileAndTerminateProgram : " + ex.Message);
            }
        }
        /// <summary>
        /// Returns true only when the file existed and was deleted; a missing file gives false.
        /// </summary>
        private bool DeleteRouteEditorFlagFile()
        {
            string editorTempFlag = Path.Combine(new[] { _routesFolder + Path.DirectorySeparatorChar + "RouteEditor.flg" });
            if (File.Exists(editorTempFlag))
            {
                File.Delete(editorTempFlag);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Queued on the dispatcher: it queries the service status, logs, calls Shutdown and then
        /// Environment.Exit(0), which ends the process right away.
        /// </summary>
        private void ShutdownApp()
        {
            Dispatcher.BeginInvoke(
            new Action(() =>
            {
                Global.GetServiceStatus(Global.Servicename);
                Logger.Log(Logger.SeverityLevel.Info, "Program has been closed.");
                System.Windows.Application.Current.Shutdown();
                System.Environment.Exit(0);

            }));
        }
        /// <summary>
        /// Decides whether to ask before leaving. Only an existing rule in edit mode is asked
        /// about: with a real previous name and no close command, a save prompt appears whose Save
        /// button saves and whose Cancel and Close buttons continue to
        /// DeleteRouteEditorFlagFileAndTerminateProgram. When the flag file was deleted from
        /// outside, the prompt is shown and the program then ends. Other cases go straight to the
        /// flag-file step.
        /// </summary>
        private void ConfirmationToSaveEditedContents(Boolean isRouteFlagFlieDeleted)
        {
            if (_isCreateNewConditionActive && !_isCreateNewRule)
            {
                if (!string.IsNullOrEmpty(_previouslySelectedRule) &&
                    !_previouslySelectedRule.StartsWith("--") &&
                    !_isEventAppClose)
                {
                    // Cancel and Close continue with the flag-file step; whether that shuts down
                    // depends on the view flags.
                    confirmationdialog = ConfirmationPopup();
                    confirmationdialog.btnCancel.Click += (sender, e) =>
                    {
                        DeleteRouteEditorFlagFileAndTerminateProgram(isRouteFlagFlieDeleted);
                    };
                    confirmationdialog.btnClose.Click += (csender, ce) =>
                    {
                        DeleteRouteEditorFlagFileAndTerminateProgram(isRouteFlagFlieDeleted);
                    };
                    confirmationdialog.Hide();
                    confirmationdialog.ShowDialog();
                }
                else
                {
                    if (isRouteFlagFlieDeleted)
                    {
                        confirmationdialog = ConfirmationPopup();
                        confirmationdialog.ShowDialog();
                        // The pause runs after the modal prompt has closed and before the shutdown
                        // is queued.
                        System.Threading.Thread.Sleep(500);
                        DeleteRouteEditorFlagFileAndTerminateProgram(isRouteFlagFlieDeleted);
                    }
                    else
                    {
                        // Edit mode is dropped before the flag-file step; the two matching
                        // branches there shut down either way.
                        _isCreateNewConditionActive = false;
                        DeleteRouteEditorFlagFileAndTerminateProgram(isRouteFlagFlieDeleted);
                    }
                }
            }
            else
            {
                DeleteRouteEditorFlagFileAndTerminateProgram(isRouteFlagFlieDeleted);
            }
        }
        /// <summary>
        /// Builds the save prompt synchronously through the dispatcher, so the field is set when it
        /// is returned. It shows Cancel and a confirm button labelled with the save resource;
        /// confirming closes the prompt and runs ProceedToSaveRule.
        /// </summary>
        private DialogWindow ConfirmationPopup()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                confirmationdialog = new DialogWindow(false);
                ActivatePopUp(confirmationdialog, (string)TryFindResource("msg_file_confirmation_modified") + " ?",
                                       (string)TryFindResource("msg_file_confirmation_title"),
                                       Brushes.Black, Brushes.Black, Visibility.Visible,
                                       Visibility.Visible, Visibility.Collapsed, (string)TryFindResource("btn_save"));
                confirmationdialog.btnConfirmOK.Click += (dwsender, dwe) =>
                {
                    confirmationdialog.Close();
                    ProceedToSaveRule();
                };
            }));

            return confirmationdialog;
        }
        /// <summary>
        /// Finds the list view row index of a control inside a row template: it walks up the visual
        /// tree to the ListViewItem and asks the owning items control for that container's index.
        /// The type string must be one of the four listed names.
        /// </summary>
        private int GetListviewRowindex(object sender, string type)
        {
            ListViewItem lvi = null;

            if (type == "COMBOBOX")
            {
                lvi = FindAncestorOrSelf<ListViewItem>(sender as ComboBox);
            }
            else if (type == "BUTTON")
            {
                lvi = FindAncestorOrSelf<ListViewItem>(sender as Button);
            }
            else if (type == "TEXTBOX")
            {
                lvi = FindAncestorOrSelf<ListViewItem>(sender as TextBox);
            }
            else if (type == "IMAGE")
            {
                lvi = FindAncestorOrSelf<ListViewItem>(sender as Image);
            }
            return ItemsControl.ItemsControlFromItemContainer(lvi).ItemContainerGenerator.IndexFromContainer(lvi);
        }
        /// <summary>
        /// Tests the object itself first and then each visual parent in turn; returns null when no
        /// ancestor has the type.
        /// </summary>
        public static T FindAncestorOrSelf<T>(DependencyObject obj)
                    where T : DependencyObject
        {
            while (obj != null)
            {
                if (obj is T objTwo)
                    return objTwo;

                obj = VisualTreeHelper.GetParent(obj);
            }

            return null;
        }
        /// <summary>
        /// Watches the top level of the routes folder only, since subdirectories are not included
        /// by default. FileSystemWatcher raises its events on worker threads, which is why each
        /// handler goes through the dispatcher.
        /// </summary>
        private void InitFileWatcher()
        {
            var watcher = new FileSystemWatcher
            {
                Path = _routesFolder,
                EnableRaisingEvents = true
            };
            watcher.Created += Watcher_Created;
            watcher.Changed += Watcher_Changed;
            watcher.Deleted += Watcher_Deleted;
        }
        /// <summary>
        /// Only .rt and .rtp files reload the list; the flag files and other files are ignored
        /// here.
        /// </summary>
        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                if (e.Name.EndsWith(".rt") || e.Name.EndsWith(".rtp"))
                {
                    RefreshRulesFilesList();
                }

            }));
        }
        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                if (e.Name.EndsWith(".rt") || e.Name.EndsWith(".rtp"))
                {
                    RefreshRulesFilesList();
                }
            }));
        }
        /// <summary>
        /// The deletion of this editor's flag file starts the save-or-close path with true, so
        /// DeleteRouteEditorFlagFileAndTerminateProgram shuts down once it is reached; rule file
        /// deletions also reload the list.
        /// </summary>
        private void Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                if (e.FullPath == _editorFlagPath)
                {
                    ConfirmationToSaveEditedContents(true);
                }
                if (e.Name.EndsWith(".rt") || e.Name.EndsWith(".rtp"))
                {
                    RefreshRulesFilesList();
                }
            }));
        }
        /// <summary>
        /// Reloads the rule list on the UI thread, but only when a routes folder is set.
        /// </summary>
        private void RefreshRulesFilesList()
        {
            if (!string.IsNullOrEmpty(_routesFolder))
            {
                Dispatcher.Invoke((Action)(() =>
                {
                    ReloadListViewItems();
                }));
            }
        }
        /// <summary>
        /// Rows can be removed only in edit mode; otherwise a warning appears and the row stays.
        /// </summary>
        private void btn_delete_row_Click(object sender, RoutedEventArgs e)
        {
            _isRuleNewOrModified = true;
            if (_isCreateNewConditionActive)
            {
                int idx = GetListviewRowindex(sender, "BUTTON");
                lvRTData.Items.RemoveAt(idx);
            }
            else
            {
                DialogWindow dw = new DialogWindow(false);
                ActivatePopUp(dw, (string)TryFindResource("msg_delete_row"),
                           (string)TryFindResource("warning"),
                           Brushes.Black, Brushes.Black, Visibility.Collapsed,
                           Visibility.Collapsed, Visibility.Visible);
                dw.ShowDialog();
            };
        }
        /// <summary>
        /// Turns the clicked add-row into a condition row once the existing rows pass
        /// IsDataTobeSavedValid. The new row is appended, the add-row removed at its index, and a
        /// fresh add-row appended. Example: [r0, add] with idx 1 becomes [r0, add, new], then [r0,
        /// new], then [r0, new, add]. EnableEditMode also rechecks the no-backup radio button.
        /// </summary>
        private void btn_add_row_Click(object sender, RoutedEventArgs e)
        {
            bool isdatasafetovalidate = IsDataTobeSavedValid();
            _isRuleNewOrModified = true;
            int totalListviewItemsCount = lvRTData.Items.Count;
            if (isdatasafetovalidate)
            {
                int idx = GetListviewRowindex(sender, "BUTTON");
                _isCreateNewConditionActive = true;
                EnableEditMode();
                DataManager dm = new DataManager();
                bool isSourceAnEmail = Global.IsValidEmail(cbx_src.Text);
                if (isSourceAnEmail)
                {
                    HideDataSecureSection();
                }
                else
                {
                    ShowDataSecureSection();
                }
                if (Global.LanguageFromValreRiaIniFile == 0)
                {
                    if (isSourceAnEmail)
                    {
                        // A copy of the table values is sorted, so the email table itself keeps
                        // its order.
                        List<string> test = new List<string>(Constant.DE_EMAIL_PLACEHOLDERS_KEYPAIRS.Values);
                        test.Sort();
                        dm.Placeholders = test;
                    }
                    else
                    {
                        // Folder sources sort the shared placeholder list in place.
                        Constant.DE_DICTAINFO_PLACEHOLDERS.Sort();
                        dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                    }
                    dm.Keywords = Constant.DE_ALL_CONDITIONAL_KEYPAIR_VALUES;
                }
                else if (Global.LanguageFromValreRiaIniFile == 1)
                {
                    if (isSourceAnEmail)
                    {
                        List<string> test = new List<string>(Constant.EN_EMAIL_PLACEHOLDERS_KEYPAIRS.Values);
                        test.Sort();
                        dm.Placeholders = test;
                    }
                    else
                    {
                        // Only the English folder case adds the recipient and unwanted-for-email
                        // entries to the tables before the list is shown.
                        IncludeReceipientKeyPairToDictaInfoPlaceholder();
                        Constant.EN_DICTAINFO_PLACEHOLDERS.Sort();
                        dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                    }
                    dm.Keywords = Constant.EN_ALL_CONDITIONAL_KEYPAIR_VALUES;
                }
                lvRTData.Items.Add(dm);
                lvRTData.Items.RemoveAt(idx);
                AppendEmptyRow();
            }
            else
            {
                // Email sources get no incomplete warning here.
                if (!_isSourceAnEmail)
                {
                    DisplayDialogBox("msg_incompleterule", "warning");
                }
            }
        }
        /// <summary>
        /// Checks one placeholder and keyword pair from a rule file; the first matching branch
        /// decides. Special placeholders other than the recipient pass, as do connector keywords.
        /// Hour, minute and today pass unless the equals lookup returns "outofcontext"; the
        /// recipient passes unless the lookup of "Empfänger$" does. Other known placeholders pass
        /// with "enthaelt", with a keyword found in the conditional list, or with no keyword;
        /// anything else fails.
        /// </summary>
        private bool isValidRule(string fetchedplaceholder, string fetchedkeyword)
        {
            bool verified = false;
            if (!string.IsNullOrEmpty(fetchedplaceholder) && fetchedplaceholder != "Empfänger" && Constant.DE_SPECIAL_PLACEHOLDERS.Any(v => v.Contains(fetchedplaceholder)))
            {
                verified = true;
            }
            else if (!string.IsNullOrEmpty(fetchedkeyword) && Constant.DE_AND_OR_KEYPAIR_VALUES.Any(v => v.Contains(fetchedkeyword)))
            {
                verified = true;
            }
            else
            if (fetchedplaceholder == "Stunde" || fetchedplaceholder == "Minute" || fetchedplaceholder == "Heute")
            {
                fetchedkeyword = util.GetValueByKeyPair(Constant.DE_EQUALS_KEYPAIR, fetchedkeyword);
                if (fetchedkeyword == "outofcontext")
                {
                    verified = false;
                }
                else
                {
                    verified = true;
                }
            }
            else if (fetchedplaceholder == "Empfänger")
            {
                fetchedplaceholder = util.GetValueByKeyPair(Constant.DE_EMAIL_PLACEHOLDERS_KEYPAIRS, (fetchedplaceholder + "$"));
                if (fetchedplaceholder == "outofcontext")
                {
                    verified = false;
                }
                else
                {
                    verified = true;
                }
            }
            else if (!string.IsNullOrEmpty(fetchedplaceholder) && Constant.DE_DICTAINFO_PLACEHOLDERS.Any(v => v.Contains(fetchedplaceholder)))
            {
                if (fetchedkeyword == "enthaelt")
                {
                    verified = true;
                }
                else if (!string.IsNullOrEmpty(fetchedkeyword))
                {
                    verified = Constant.DE_ALL_CONDITIONAL_KEYPAIR_VALUES.Any(v => v.Contains(fetchedkeyword));
                }
                else
                {
                    verified = true;
                }
            }
            return verified;
        }
        /// <summary>
        /// Set by the German branch of IsDataTobeSavedValid when a recipient row has no value;
        /// ProceedToSaveRule then skips its incomplete warning because a warning was already shown.
        /// </summary>
        private bool isRecipientNotChoosen { get; set; }
        /// <summary>
        /// Returns false when any non-last row is empty or half filled. The first such row ends
        /// the check, so a later complete row cannot overwrite the flag.
        /// </summary>
        private bool IsDataTobeSavedValid()
        {
            // Starts as true, so a list holding only the add-row counts as valid.
            bool anyIncompleteContent = true;
            isRecipientNotChoosen = false;
            string _selectedPlaceholder = string.Empty;
            string _selectedKeyword = string.Empty;
            string _selectedUserparam = string.Empty;
            int listViewCount = lvRTData.Items.Count;
            int cnt = 1;
            switch (Global.LanguageFromValreRiaIniFile)
            {
                case 0:
                    foreach (var lvItem in lvRTData.Items)
                    {
                        // Only rows before the add-row are checked.
                        if (lvRTData.Items.IndexOf(lvItem)
                                     != lvRTData.Items.Count - 1)
                        {

                            DataManager dm = lvItem as DataManager;

                            if (dm != null)
                            {
                                _selectedKeyword = dm.SelectedKeyword;
                                _selectedPlaceholder = dm.SelectedPlaceholder;
                                _selectedUserparam = dm.SelectedAssociatedPlaceholder;
                                // A row with neither placeholder nor keyword counts as incomplete.
                                if (string.IsNullOrEmpty(_selectedPlaceholder) &&
                                    string.IsNullOrEmpty(_selectedKeyword))
                                {
                                    anyIncompleteContent = false;
                                }
                                else if (!string.IsNullOrEmpty(_selectedPlaceholder) &&
                                         string.IsNullOrEmpty(_selectedKeyword) &&
                                         (!Constant.DE_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(v => v.Contains(_selectedPlaceholder.Trim())) ||
                                          !Constant.DE_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(v => v.Contains(_selectedPlaceholder.Trim()))))
                                {
                                    anyIncompleteContent = false;
                                }
                                else if (!string.IsNullOrEmpty(_selectedKeyword) &&
                                         string.IsNullOrEmpty(_selectedPlaceholder) &&
                                         (!Constant.DE_AND_OR_KEYPAIR_VALUES.Any(v => v.Contains(_selectedKeyword.Trim())) ||
                                          !Constant.DE_AND_OR_KEYPAIR_VALUES.Any(v => v.Contains(_selectedKeyword.Trim()))))
                                {
                                    anyIncompleteContent = false;
                                }
                                else if (_selectedPlaceholder == "Empfänger" && string.IsNullOrEmpty(_selectedUserparam))
                                {
                                    DisplayDialogBox("msg_select_receiver", "warning");
                                    isRecipientNotChoosen = true;
                                    return false;
                                }
                                else
                                {
                                    anyIncompleteContent = true;
                                }
                            }
                        }
                        cnt++;
                        if (!anyIncompleteContent)
                            break;
                    }
                    break;
                // The English branch uses the EN lists and does not set isRecipientNotChoosen.
                case 1:
                    foreach (var lvItem in lvRTData.Items)
                    {
                        if (lvRTData.Items.IndexOf(lvItem)
                                    != lvRTData.Items.Count - 1)
                        {
                            DataManager dm = lvItem as DataManager;

                            if (dm != null)
                            {
                                _selectedKeyword = dm.SelectedKeyword;
                                _selectedPlaceholder = dm.SelectedPlaceholder;
                                _selectedUserparam = dm.SelectedAssociatedPlaceholder;
                                if (string.IsNullOrEmpty(_selectedPlaceholder) &&
                                    string.IsNullOrEmpty(_selectedKeyword))
                                {
                                    anyIncompleteContent = false;
                                }
                                else if (!string.IsNullOrEmpty(_selectedPlaceholder) &&
                                         string.IsNullOrEmpty(_selectedKeyword) &&
                                         (!Constant.EN_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(v => v.Contains(_selectedPlaceholder.Trim())) ||
                                          !Constant.EN_SPECIAL_PLACEHOLDERS_CHECKLIST.Any(v => v.Contains(_selectedPlaceholder.Trim()))))
                                {
                                    anyIncompleteContent = false;
                                }
                                else if (!string.IsNullOrEmpty(_selectedKeyword) &&
                                         string.IsNullOrEmpty(_selectedPlaceholder) &&
                                         (!Constant.EN_AND_OR_KEYPAIR_VALUES.Any(v => v.Contains(_selectedKeyword.Trim())) ||
                                          !Constant.EN_AND_OR_KEYPAIR_VALUES.Any(v => v.Contains(_selectedKeyword.Trim()))))
                                {
                                    anyIncompleteContent = false;
                                }
                                else if (_selectedPlaceholder == "Recipient" && string.IsNullOrEmpty(_selectedUserparam))
                                {
                                    DisplayDialogBox("msg_select_receiver", "warning");
                                    return false;
                                }
                                else
                                {
                                    anyIncompleteContent = true;
                                }
                            }
                        }
                        cnt++;
                        if (!anyIncompleteContent)
                            break;
                    }
                    break;
            }

            return anyIncompleteContent;
        }
        /// <summary>
        /// Fills one list entry from a rule path. The displayed name turns "²2" back into "/" and
        /// is cut to 34 characters plus "..." when it has 35 or more; a 40-character name shows as
        /// 37 characters. Filefullname keeps the full name, and only .rtp files are marked
        /// inactive.
        /// </summary>
        private void PopulateRuleMetaData(RuleMetaData rmd, string fpath)
        {
            string count = string.Empty;
            string filename = string.Empty;
            filename = Utils.GetFilenameWithoutExtension(fpath).Replace("²2", "/");
            if (!string.IsNullOrEmpty(filename))
            {
                if (filename.Length < 35)
                {
                    rmd.Filename = filename;
                }
                else
                {
                    rmd.Filename = filename.Substring(0, 34) + "...";
                }

            }
            rmd.Filefullname = filename;
            rmd.Filepath = fpath;
            string extension = Path.GetExtension(fpath);
            rmd.Sourcepath = Utils.GetSourcePath(fpath);
            rmd.Targetpath = Utils.GetTargetPath(fpath);
            if (extension == ".rtp")
            {
                rmd.Isfileactive = false;
            }
            else
            {
                rmd.Isfileactive = true;
            }
        }
        /// <summary>
        /// Same steps as NavigateBackToDefaultView: the default view flag is set before the
        /// confirmation, so leaving this way does not close the program.
        /// </summary>
        private void img_defaultview_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isDefaultViewActive = true;
            _isRecipientSelected = false;
            if (_isRuleNewOrModified)
            {
                ConfirmationToSaveEditedContents(false);
            }
            ClearRecipientsList();
            DisableEditMode();
        }
        private void Window_LocationChanged(object sender, EventArgs e)
        {


        }
        /// <summary>
        /// Dragging with the left button anywhere on the window moves it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        /// <summary>
        /// Clicking a radio button that is already checked in edit mode selects no-backup instead
        /// and marks the event handled, so the click works as a toggle off.
        /// </summary>
        private void RadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            _isRuleNewOrModified = true;
            if (rb.IsChecked == true && _isCreateNewConditionActive)
            {
                rb_nobackup.IsChecked = true;
                e.Handled = true;
            }
        }
        private void rb_nobackup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isRuleNewOrModified = true;
        }
        /// <summary>
        /// Opens the info tooltip on click unless it is already open.
        /// </summary>
        private void img_app_info_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isInfoToolTipActive)
            {
                ((ToolTip)((FrameworkElement)sender).ToolTip).IsOpen = true;
            }
        }
        private void tt_info_Opened(object sender, RoutedEventArgs e)
        {
            _isInfoToolTipActive = true;
        }
        /// <summary>
        /// Any click in the window closes an open info tooltip.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_isInfoToolTipActive)
            {
                ((ToolTip)img_app_info.ToolTip).IsOpen = false;
                _isInfoToolTipActive = false;
            }
        }
        /// <summary>
        /// Fills the placeholder list only after source and target are set: email sources get the
        /// email names, folder sources the general names, each sorted in place. A language value
        /// other than 0 or 1 gets the English list unsorted.
        /// </summary>
        private void cb_placeholder_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (IsSourceTargetSet(combobox))
            {
                bool isSourceIsAnEmail = Global.IsValidEmail(cbx_src.Text);
                if (Global.LanguageFromValreRiaIniFile == 0)
                {
                    if (isSourceIsAnEmail)
                    {
                        Constant.DE_EMAIL_PLACEHOLDERS_VALUES.Sort();
                        combobox.ItemsSource = Constant.DE_EMAIL_PLACEHOLDERS_VALUES;
                    }
                    else
                    {
                        Constant.DE_DICTAINFO_PLACEHOLDERS.Sort();
                        combobox.ItemsSource = Constant.DE_DICTAINFO_PLACEHOLDERS;
                    }
                }
                else
                {
                    if (Global.LanguageFromValreRiaIniFile == 1)
                    {
                        if (isSourceIsAnEmail)
                        {
                            Constant.EN_EMAIL_PLACEHOLDERS_VALUES.Sort();
                            combobox.ItemsSource = Constant.EN_EMAIL_PLACEHOLDERS_VALUES;
                        }
                        else
                        {
                            Constant.EN_DICTAINFO_PLACEHOLDERS.Sort();
                            combobox.ItemsSource = Constant.EN_DICTAINFO_PLACEHOLDERS;
                        }
                    }
                    else
                    {
                        combobox.ItemsSource = Constant.EN_DICTAINFO_PLACEHOLDERS;
                    }
                }
            }
        }
        /// <summary>
        /// Selects the row the combobox belongs to, so SelectedItem is that row's DataManager. A
        /// combobox already showing a connector keeps the connector list; otherwise the list
        /// depends on the row's placeholder.
        /// </summary>
        private void cb_sKeyword_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (IsSourceTargetSet(combobox))
            {
                int itemSelectedIndex = GetListviewRowindex(sender, "COMBOBOX");
                lvRTData.SelectedIndex = itemSelectedIndex;
                DataManager dm = lvRTData.SelectedItem as DataManager;
                if (combobox.Text == "und" || combobox.Text == "oder")
                {
                    combobox.ItemsSource = Constant.DE_AND_OR_KEYPAIR_VALUES;
                }
                else if (combobox.Text == "and" || combobox.Text == "or")
                {
                    combobox.ItemsSource = Constant.EN_AND_OR_KEYPAIR_VALUES;
                }
                else
                {
                    switch (Global.LanguageFromValreRiaIniFile)
                    {
                        case 0:
                            switch (dm.SelectedPlaceholder)
                            {
                                case "Audiostatus":
                                case "Priorität":
                                case "Heute":
                                    combobox.ItemsSource = Constant.DE_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES;
                                    break;
                                case "Stunde":
                                case "Minute":
                                case "Länge":
                                case "Fertig":
                                    combobox.ItemsSource = Constant.DE_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                    break;
                                case "Bearbeitet":
                                    combobox.ItemsSource = Constant.DE_EDITED_DATETIME_KEYPAIRS_VALUES;
                                    break;
                                // case null matches rows whose placeholder is not set yet; they
                                // get every keyword, connectors included.
                                case null:
                                    combobox.ItemsSource = Constant.DE_ALL_CONDITIONAL_KEYPAIR_VALUES;
                                    break;
                                default:
                                    combobox.ItemsSource = Constant.DE_CONDITIONAL_KEYPAIRS_VALUES;
                                    break;
                            }
                            break;
                        case 1:
                            switch (dm.SelectedPlaceholder)
                            {
                                case "Audio status":
                                case "Priority":
                                case "Today":
                                    combobox.ItemsSource = Constant.EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES;
                                    break;
                                case "Hour":
                                case "Minute":
                                case "Length":
                                case "Finished by":
                                    combobox.ItemsSource = Constant.EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES;
                                    break;
                                case "Date and time updated":
                                    combobox.ItemsSource = Constant.EN_EDITED_DATETIME_KEYPAIRS_VALUES;
                                    break;
                                case null:
                                    combobox.ItemsSource = Constant.EN_ALL_CONDITIONAL_KEYPAIR_VALUES;
                                    break;
                                default:
                                    combobox.ItemsSource = Constant.EN_CONDITIONAL_KEYPAIRS_VALUES;
                                    break;
                            }
                            break;

                    }
                }
            }
        }
        /// <summary>
        /// Only audio status, today, priority, hour and minute rows get a new value list here;
        /// other rows keep the list they were built with.
        /// </summary>
        private void cb_usr_param_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (IsSourceTargetSet(combobox))
            {
                int itemSelectedIndex = GetListviewRowindex(sender, "COMBOBOX");
                lvRTData.SelectedIndex = itemSelectedIndex;
                DataManager dm = lvRTData.SelectedItem as DataManager;
                _isRuleNewOrModified = true;
                switch (Global.LanguageFromValreRiaIniFile)
                {
                    case 0:
                        switch (dm.SelectedPlaceholder)
                        {
                            case "Audiostatus":
                                combobox.ItemsSource = Constant.DE_AUDIO_STATUS_ASSOCIATED_KEYPAIR_VALUES;
                                break;
                            case "Heute":
                                combobox.ItemsSource = Constant.DE_WEEKDAYS_KEYPAIR_VALUES;
                                break;
                            case "Priorität":
                                combobox.ItemsSource = Constant.DE_PRIORITY_KEYPAIR_VALUES;
                                break;
                            case "Stunde":
                                combobox.ItemsSource = Constant.TIME_HOURLY;
                                break;
                            case "Minute":
                                combobox.ItemsSource = Constant.TIME_MINS;
                                break;
                        }
                        break;
                    case 1:
                        switch (dm.SelectedPlaceholder)
                        {
                            case "Audio status":
                                combobox.ItemsSource = Constant.EN_AUDIO_STATUS_ASSOCIATED_KEYPAIR_VALUES;
                                break;
                            case "Today":
                                combobox.ItemsSource = Constant.EN_WEEKDAYS_KEYPAIR_VALUES;
                                break;
                            case "Priority":
                                combobox.ItemsSource = Constant.EN_PRIORITY_KEYPAIR_VALUES;
                                break;
                            case "Hour":
                                combobox.ItemsSource = Constant.TIME_HOURLY;
                                break;
                            case "Minute":
                                combobox.ItemsSource = Constant.TIME_MINS;
                                break;
                        }
                        break;

                }
            }
        }
        /// <summary>
        /// Typing into the value combobox only runs the source and target check with its warning.
        /// </summary>
        private void cb_usr_param_TextChanged(object sender, TextChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox != null && !string.IsNullOrEmpty(combobox.Text.ToString()))
            {
                IsSourceTargetSet(combobox);
            }
        }
        /// <summary>
        /// Clicking the paused icon marks the rule active; the change reaches the file only when
        /// the rule is saved.
        /// </summary>
        private void img_rule_paused_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            img_rule_paused.Visibility = Visibility.Hidden;
            img_rule_active.Visibility = Visibility.Visible;
            _isRulePaused = false;
            _isRuleNewOrModified = true;
        }
        /// <summary>
        /// Clicking the active icon marks the rule paused; the change reaches the file only when
        /// the rule is saved.
        /// </summary>
        private void img_rule_active_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            img_rule_active.Visibility = Visibility.Hidden;
            img_rule_paused.Visibility = Visibility.Visible;
            _isRulePaused = true;
            _isRuleNewOrModified = true;
        }
        /// <summary>
        /// Depth-first search of the visual tree; returns the first child of the type in pre-order,
        /// or null.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }
        /// <summary>
        /// Replaces the date picker's watermark with a localized text; if the text box or its
        /// watermark part is not found, it stops without change.
        /// </summary>
        private void DatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            DatePicker datePicker = sender as DatePicker;
            if (datePicker == null) return;

            var textBox = GetChildOfType<DatePickerTextBox>(datePicker);
            if (textBox == null) return;

            // PART_Watermark is looked up by name in the text box template.
            var watermark = textBox.Template.FindName("PART_Watermark", textBox) as ContentControl;
            if (watermark == null) return;

            watermark.Content = (string)TryFindResource("wmDatePicker");
        }
        /// <summary>
        /// Finds the clicked list entry by its row index and asks to delete its file.
        /// </summary>
        private void img_delete_rule_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            int selectedindex = GetListviewRowindex(sender, "IMAGE");
            RuleMetaData rmd = lv_rule_metadata.Items.GetItemAt(selectedindex) as RuleMetaData;

            DeleteRule(rmd.Filepath);
            lv_rule_metadata.Items.Refresh();
        }
        /// <summary>
        /// The image's Tag holds the rule path; the extension decides the direction, .rtp to .rt
        /// and anything else to .rtp, and the list is reloaded afterwards.
        /// </summary>
        private void PauseOrActivateRule(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            string srcpath = string.Empty;
            string targetpath = string.Empty;
            if (img.Tag != null)
            {
                srcpath = img.Tag.ToString();
                if (Path.GetExtension(srcpath) == ".rtp")
                {
                    util.UpdateRuleStatus(srcpath, ".rt");
                }
                else
                {
                    util.UpdateRuleStatus(srcpath, ".rtp");
                }
                ReloadListViewItems();
            }
            else
            {
                Logger.Log(Logger.SeverityLevel.Error, "SetRuleStatus Image element Tag is null, could not determine Rule file path.");
            }
        }
        /// <summary>
        /// Asks before deleting a rule file that exists; the shown name turns "²2" back into "/".
        /// Confirming deletes the file, leaves edit mode, shows a notification, closes the dialog
        /// and reloads the list.
        /// </summary>
        private void DeleteRule(string fpath)
        {
            string filepath = fpath;
            string filename = Path.GetFileNameWithoutExtension(fpath).Replace("²2", "/");
            if (File.Exists(filepath))
            {
                DialogWindow dw = new DialogWindow(false);
                ActivatePopUp(dw, (string)TryFindResource("msg0_delete_file") + " " + filename + " " + (string)TryFindResource("msg1_delete_file"),
                                    (string)TryFindResource("msg_file_confirmation_title"),
                                    Brushes.OrangeRed, Brushes.Black, Visibility.Visible, Visibility.Visible, Visibility.Collapsed, "");
                dw.btnConfirmOK.Click += (dwsender, dwe) =>
                {
                    File.Delete(filepath);
                    Logger.Log(Logger.SeverityLevel.Info, $"File '{filepath}' has been deleted.");
                    DisableEditMode();
                    FileDeleteNotification(filename);
                    dw.Close();
                    ReloadListViewItems();
                };
                dw.ShowDialog();
            }
        }
        private void FileDeleteNotification(string filename)
        {
            Notification newnotification = new Notification();
            string message = $"{(string)TryFindResource("file")} {filename} {(string)TryFindResource("filedeleted")}";
            newnotification.displayNotification((string)TryFindResource("notificationTitleInfo"), message, "success", "appicon");
        }
        /// <summary>
        /// Rebuilds the rule list from disk.
        /// </summary>
        private void ReloadListViewItems()
        {
            PopulateRoutesFiles();
        }
        /// <summary>
        /// Opens the clicked rule for editing. The file's lines go into lastopenedrtdata for the
        /// later change check, its name into _previouslySelectedRule, and the title is cut like the
        /// list names. An empty file only resets the title.
        /// </summary>
        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int itemSelectedIndex = lv_rule_metadata.SelectedIndex;
            if (itemSelectedIndex > -1)
            {
                _isCreateNewRule = false; _isModifyRule = true;
                RuleMetaData rmd = lv_rule_metadata.Items.GetItemAt(itemSelectedIndex) as RuleMetaData;
                lv_rule_metadata.Visibility = Visibility.Hidden;
                string clickedrulepath = rmd.Filepath;
                lastopenedrtdata = util.GetRuleData(clickedrulepath);
                if (lastopenedrtdata.Count > 0)
                {
                    _previouslySelectedRule = Path.GetFileNameWithoutExtension(clickedrulepath);
                    if (!string.IsNullOrEmpty(_previouslySelectedRule))
                    {
                        if (_previouslySelectedRule.Length < 35)
                        {
                            tb_filename.Text = _previouslySelectedRule;
                        }
                        else
                        {
                            tb_filename.Text = _previouslySelectedRule.Substring(0, 34) + "...";
                        }
                        tb_filename.ToolTip = _previouslySelectedRule;
                    }
                    PopulateRuleFileContent(clickedrulepath, lastopenedrtdata);
                }
                else
                {
                    tb_filename.Text = (string)TryFindResource("lblRule");
                }
            }
        }
        /// <summary>
        /// Reads the rule files again and rebuilds the whole list; the old entries are cleared
        /// first.
        /// </summary>
        private void PopulateRoutesFiles()
        {
            _ruleDataCollection = new RuleMetaData();
            Set_rtfiles_ItemSource();
            if (_listOfRules != null && _listOfRules.Count > -1)
            {
                lv_rule_metadata.Items.Clear();
                foreach (string fpath in _listOfRules)
                {
                    RuleMetaData _rulemetadata = new RuleMetaData();
                    PopulateRuleMetaData(_rulemetadata, fpath);
                    lv_rule_metadata.Items.Add(_rulemetadata);
                }
            }
        }
        /// <summary>
        /// For the file reference placeholders, "-" is replaced by "/" while typing and the caret
        /// moves to the end; "12-34" becomes "12/34". Those rows store the value only when such a
        /// replacement happens; other placeholders store every change.
        /// </summary>
        private void txt_user_param_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            int itemSelectedIndex = GetListviewRowindex(sender, "TEXTBOX");
            lvRTData.SelectedIndex = itemSelectedIndex;
            DataManager dm = lvRTData.SelectedItem as DataManager;
            _isRuleNewOrModified = true;
            string _fetchedUserparam = textbox.Text;
            if (dm != null)
            {
                if (dm.SelectedPlaceholder == "Akte" ||
                dm.SelectedPlaceholder == "File reference #")
                {
                    if (!string.IsNullOrEmpty(_fetchedUserparam) && _fetchedUserparam.Contains("-"))
                    {
                        _fetchedUserparam = _fetchedUserparam.Replace("-", "/");
                        textbox.Text = _fetchedUserparam;
                        textbox.CaretIndex = textbox.Text.Length + 1;
                        dm.UserProvidedValue = _fetchedUserparam;
                    }
                }
                else
                {
                    dm.UserProvidedValue = _fetchedUserparam;
                }
            }
        }
        /// <summary>
        /// When a file reference loses focus with two or more characters and no "/", a "/" is
        /// inserted before the last two characters; "123456" becomes "1234/56".
        /// </summary>
        private void txt_user_param_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            int itemSelectedIndex = GetListviewRowindex(sender, "TEXTBOX");
            lvRTData.SelectedIndex = itemSelectedIndex;
            DataManager dm = lvRTData.SelectedItem as DataManager;
            _isRuleNewOrModified = true;
            string _fetchedUserparam = textbox.Text;
            int _index = textbox.Text.Length - 2;
            if (dm != null)
            {
                if (dm.SelectedPlaceholder == "Akte" ||
                dm.SelectedPlaceholder == "File reference #")
                {
                    if (_fetchedUserparam.Length >= 2 && !_fetchedUserparam.Contains("/"))
                    {
                        textbox.Text = _fetchedUserparam.Insert(_index, "/");
                    }
                }
            }
        }
        /// <summary>
        /// Opens the settings menu with the button's DataContext, sets the auto-update check from
        /// the config file and refreshes the service item.
        /// </summary>
        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            btnSettings.ContextMenu.DataContext = btnSettings.DataContext;
            btnSettings.ContextMenu.IsOpen = true;
            mnu_subscription.Header = (string)TryFindResource("mnuhdrSubscription");
            var configManger = new ConfigManager();
            configManger.LoadConfig();
            mnu_autoupdate.IsChecked = configManger.AutoUpdate == 1 ? true : false;
            UpdateServiceMenuHeader();
        }
        private void mnu_subscription_Click(object sender, RoutedEventArgs e)
        {
            // Owned by this window and modal, so it opens over it and blocks until closed.
            var sw = new SubscriptionWin() { Owner = this };
            sw.ShowDialog();
        }
        private void mnu_email1_Click(object sender, RoutedEventArgs e)
        {
            var emailWindow = new EmailWindow() { Owner = this };
            emailWindow.ShowDialog();
        }
        /// <summary>
        /// Sets up a dialog's buttons, title, colours and message through the dispatcher. CDATA
        /// markers are removed and each "\n" becomes a space, so "a\nb" shows as "a b"; the confirm
        /// button text changes only when one is given.
        /// </summary>
        private void ActivatePopUp(DialogWindow dw, string message, string title,
                                Brush foregroundcolor, Brush backgroundcolor,
                                Visibility btncancel, Visibility btnconfirm,
                                Visibility btnok, string btnconfirmcontent = "")
        {
            Dispatcher.Invoke((Action)(() =>
            {
                dw.btnCancel.Visibility = btncancel;
                dw.btnConfirmOK.Visibility = btnconfirm;
                if (!string.IsNullOrEmpty(btnconfirmcontent))
                {
                    dw.btnConfirmOK.Content = btnconfirmcontent;
                }
                dw.btnInfoOK.Visibility = btnok;
                dw.lblTitle.Content = title;
                dw.tb_message.Foreground = foregroundcolor;
                dw.btnInfoOK.Foreground = foregroundcolor;
                dw.tb_message.Text = message.Replace("<![CDATA[", "").Replace("]]>", "").Replace("\n", " ");
            }));
        }
        /// <summary>
        /// Maps the service status to the menu: 0 sets Tag "start" with the stop text, 1 sets Tag
        /// "stop" with the start text, and other values leave the item unchanged.
        /// mnu_servicestatus_Click acts on the Tag.
        /// </summary>
        private void UpdateServiceMenuHeader()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                int servicestatus = Global.GetServiceStatus(Global.Servicename);
                if (servicestatus == 0)
                {
                    mnu_servicestatus.Tag = "start";
                    mnu_servicestatus.Header = (string)TryFindResource("mnu_stop_service");
                }
                else if (servicestatus == 1)
                {
                    mnu_servicestatus.Tag = "stop";
                    mnu_servicestatus.Header = (string)TryFindResource("mnu_start_service");
                }
            }));
        }
        /// <summary>
        /// The Tag set by UpdateServiceMenuHeader decides the action: "stop" starts the service and
        /// "start" stops it, each followed by a header refresh and a message. Errors, including a
        /// missing Tag, are logged.
        /// </summary>
        private void mnu_servicestatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Dispatcher.Invoke((Action)(() =>
                {
                    DialogWindow dw = new DialogWindow(false);
                    string x = mnu_servicestatus.Header.ToString();

                    string servicestatus = mnu_servicestatus.Tag.ToString();
                    if (!string.IsNullOrEmpty(servicestatus) && servicestatus == "stop")
                    {
                        Global.StartService(Global.Servicename, 100);
                        UpdateServiceMenuHeader();
                        ActivatePopUp(dw,
                        (string)TryFindResource("msg_service_started"),
                        (string)TryFindResource("info"),
                        Brushes.Black, Brushes.Black, Visibility.Collapsed,
                        Visibility.Collapsed, Visibility.Visible);
                    }
                    else if (!string.IsNullOrEmpty(servicestatus) && servicestatus == "start")
                    {
                        Global.StopService(Global.Servicename, 100);
                        UpdateServiceMenuHeader();
                        ActivatePopUp(dw,
                        (string)TryFindResource("msg_service_stopped"),
                        (string)TryFindResource("info"),
                        Brushes.Black, Brushes.Black, Visibility.Collapsed,
                        Visibility.Collapsed, Visibility.Visible);
                    }
                    dw.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, "mnu_servicestatus_Click : " + ex.Message);
            }
        }
        /// <summary>
        /// Adjusts the first row when the pointer leaves the source box. An email source without a
        /// recipient makes row 0 a locked recipient row listing the available recipients. A folder
        /// source that was just changed resets row 0 to a folder condition and clears
        /// _isSourceModified. UpdateFirstRow then decides whether row 0 is replaced, and the column
        /// widths follow the source text.
        /// </summary>
        private void cbx_src_MouseLeave(object sender, MouseEventArgs e)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                string txtval = cbx_src.Text;
                bool isEmail = false;
                // Only text containing "@" is tested as an email.
                if (txtval.Contains("@"))
                {
                    isEmail = Global.IsValidEmail(cbx_src.Text);
                }
                DataManager dm = new DataManager();
                if (isEmail && !_isRecipientSelected)
                {
                    _isSourceAnEmail = true;
                    HideDataSecureSection();
                    dm.IsButtonAddRowEnabled = "false";
                    dm.IsPlaceholderEnabled = "false";
                    dm.IskeywordEnabled = "false";
                    dm.IsComboboxAssociateUserParamReadonly = false;
                    dm.IsAssociatedUserParamVisible = "Visible";
                    dm.IsUserParamTxtVisible = "Collapsed";
                    dm.IsDatePickerVisible = "Collapsed";
                    dm.AssociatedPlaceholders = util.GetAvailableRecipients();

                    if (Global.LanguageFromValreRiaIniFile == 0)
                    {
                        // A copy of the email table values becomes the placeholder list.
                        dm.Placeholders = new List<string>(Constant.DE_EMAIL_PLACEHOLDERS_KEYPAIRS.Values);
                        dm.Keywords = Constant.DE_ALL_CONDITIONAL_KEYPAIR_VALUES;
                        dm.SelectedPlaceholder = "Empfänger";
                        dm.SelectedKeyword = "ist";
                    }
                    else if (Global.LanguageFromValreRiaIniFile == 1)
                    {
                        dm.Placeholders = new List<string>(Constant.EN_EMAIL_PLACEHOLDERS_KEYPAIRS.Values);
                        dm.Keywords = Constant.EN_ALL_CONDITIONAL_KEYPAIR_VALUES;
                        dm.SelectedPlaceholder = "Recipient";
                        dm.SelectedKeyword = "is";
                    }

                }
                else if (!cbx_src.Text.StartsWith("--") && !_isRecipientSelected)
                {
                    ShowDataSecureSection();
                    if (_isSourceModified)
                    {
                        _isSourceAnEmail = false;
                        _isSourceModified = false;
                        dm.IsButtonAddRowEnabled = "true";
                        dm.IsPlaceholderEnabled = "true";
                        dm.IskeywordEnabled = "true";
                        dm.IsComboboxAssociateUserParamReadonly = true;
                        dm.IsAssociatedUserParamVisible = "Collapsed";
                        dm.IsUserParamTxtVisible = "Visible";
                        dm.IsDatePickerVisible = "Collapsed";
                        if (Global.LanguageFromValreRiaIniFile == 0)
                        {
                            dm.Placeholders = new List<string>(Constant.DE_TWO_DOLLAR_KEYPAIRS.Values);
                            dm.Keywords = Constant.DE_ALL_CONDITIONAL_KEYPAIR_VALUES;
                        }
                        else if (Global.LanguageFromValreRiaIniFile == 1)
                        {
                            dm.Placeholders = new List<string>(Constant.EN_TWO_DOLLAR_KEYPAIRS.Values);
                            dm.Keywords = Constant.EN_ALL_CONDITIONAL_KEYPAIR_VALUES;
                        }
                    }
                }
                UpdateFirstRow(dm, isEmail);
                ToggleListViewControlsWidth(txtval);
            }));
        }
        /// <summary>
        /// Marks the source as changed and clears the recipient flag; only a folder selection
        /// replaces the first row here, through UpdateFirstRow.
        /// </summary>
        private void cbx_src_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                _isSourceModified = true;
                _isRecipientSelected = false;
                DataManager dm = new DataManager();
                bool isEmail = Global.IsValidEmail(cbx_src.SelectedItem?.ToString());
                if (isEmail)
                {
                    if (Global.LanguageFromValreRiaIniFile == 0)
                    {
                        dm.Placeholders = Constant.DE_EMAIL_PLACEHOLDERS_VALUES;
                    }
                    else if (Global.LanguageFromValreRiaIniFile == 1)
                    {
                        dm.Placeholders = Constant.EN_EMAIL_PLACEHOLDERS_VALUES;
                    }
                }
                else
                {
                    if (Global.LanguageFromValreRiaIniFile == 0)
                    {
                        dm.Placeholders = Constant.DE_DICTAINFO_PLACEHOLDERS;
                    }
                    else if (Global.LanguageFromValreRiaIniFile == 1)
                    {
                        dm.Placeholders = Constant.EN_DICTAINFO_PLACEHOLDERS;
                    }
                    UpdateFirstRow(dm, isEmail);
                }
            }));
        }
        /// <summary>
        /// Decides whether row 0 may be replaced. For a folder source cp is row 0's placeholder
        /// when there are at least two rows and stays empty otherwise; row 0 is replaced when cp is
        /// empty or a recipient. Example: with only the add-row, cp stays empty and the add-row
        /// itself is replaced. For an email source, row 0 of any non-empty list is replaced.
        /// </summary>
        private void UpdateFirstRow(DataManager dm, bool isSourceEmail)
        {
            if (!isSourceEmail)
            {
                string cp = string.Empty;
                for (int x = 1; x < lvRTData.Items.Count; x++)
                {
                    cp = ((DataManager)lvRTData.Items[0]).SelectedPlaceholder;
                }
                if (lvRTData.Items.Count > 0 && string.IsNullOrEmpty(cp))
                {
                    UpdateFirstRowItems(dm);
                }
                else if (cp == "Empfänger" || cp == "Recipient")
                {
                    UpdateFirstRowItems(dm);
                }
            }
            else if (lvRTData.Items.Count > 0)
            {
                UpdateFirstRowItems(dm);
            }
        }
        /// <summary>
        /// Does nothing once a recipient is selected, so loaded recipient rows are kept.
        /// </summary>
        private void UpdateFirstRowItems(DataManager dm)
        {
            if (!_isRecipientSelected)
            {
                lvRTData.Items.RemoveAt(0);
                lvRTData.Items.Insert(0, dm);
            }
        }
        /// <summary>
        /// Hidden for email sources and recipient rows.
        /// </summary>
        private void HideDataSecureSection()
        {
            gb_securing.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Shown in edit mode and for folder sources.
        /// </summary>
        private void ShowDataSecureSection()
        {
            gb_securing.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// &amp;&amp; binds tighter than ||: either a non-empty path not starting with "--" that
        /// util.IsPathValid accepts, or an email accepted by Global.IsUserEmailAvailableAndValid.
        /// </summary>
        private bool IsSourcePathSelected
        {
            get
            {
                return !string.IsNullOrEmpty(cbx_src.Text) && !cbx_src.Text.StartsWith("--") && util.IsPathValid(cbx_src.Text) ||
                       Global.IsUserEmailAvailableAndValid(cbx_src.Text);
            }
        }
        private bool IsTargetPathIsSelected
        {
            get
            {
                return !string.IsNullOrEmpty(cbx_target.Text) && !cbx_target.Text.StartsWith("--") && util.IsPathValid(cbx_target.Text);
            }
        }
        /// <summary>
        /// Source is checked before target; a failed check clears the calling combobox's text,
        /// shows a warning and returns false.
        /// </summary>
        private bool IsSourceTargetSet(ComboBox cb)
        {
            if (!IsSourcePathSelected)
            {
                cb.Text = string.Empty;
                DisplayDialogBox("msg_no_sourcepath", "warning");
            }
            else if (!IsTargetPathIsSelected)
            {
                cb.Text = string.Empty;
                DisplayDialogBox("msg_no_targetpath", "warning");

            }
            else if (IsSourcePathSelected && IsTargetPathIsSelected)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows a QR code built from the row's selected value.
        /// </summary>
        private void img_qrcode_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int itemSelectedIndex = GetListviewRowindex(sender, "IMAGE");
            lvRTData.SelectedIndex = itemSelectedIndex;
            DataManager dm = lvRTData.SelectedItem as DataManager;
            string _selectedPlaceholder = dm.SelectedPlaceholder;
            string _fetchedUserparam = dm.SelectedAssociatedPlaceholder;
            DictaRouterInterface.QRcode.QRDisplay _qrdisplay = new DictaRouterInterface.QRcode.QRDisplay(_fetchedUserparam);
            _qrdisplay.imgContactQRCodeModal.Visibility = Visibility.Visible;
            _qrdisplay.ShowDialog();

        }
        /// <summary>
        /// Checks recipient choices after the value dropdown closes. Choosing "Alle" or "All"
        /// collapses the recipient rows into one through ModifyRowsWithRecipients; picking a
        /// recipient already used in another row warns and clears the choice; picking a recipient
        /// while row 0 holds "all" removes the edited row. Exceptions are logged and swallowed.
        /// </summary>
        private void cb_usr_param_DropDownClosed(object sender, EventArgs e)
        {
            int itemSelectedIndex = GetListviewRowindex(sender, "COMBOBOX");
            bool isSourceEmail = Global.IsValidEmail(cbx_src.Text);
            ComboBox combobox = sender as ComboBox;
            _selectedRecipients = new List<string>();

            // The row comes from lvRTData.SelectedItem, which cb_usr_param_DropDownOpened
            // selected, not from the sender.
            string selectedplaceholder = ((DataManager)lvRTData.SelectedItem).SelectedPlaceholder;
            string fetchedpersonnel = ((DataManager)lvRTData.SelectedItem).SelectedAssociatedPlaceholder;

            int lastremovedindex = -1;
            int currentrowindex = -1;
            List<int> listviewofindex = new List<int>();
            List<string> items = new List<string>();

            try
            {
                lock (lvRTData.Items)
                {
                    foreach (DataManager lvItem in lvRTData.Items)
                    {
                        if (!string.IsNullOrWhiteSpace(lvItem.SelectedPlaceholder))
                        {
                            if (fetchedpersonnel == "Alle" || fetchedpersonnel == "All")
                            {
                                if (currentrowindex >= 0)
                                {
                                    if (lvItem.SelectedPlaceholder == "Empfänger" || lvItem.SelectedPlaceholder == "Recipient")
                                    {
                                        if (currentrowindex < itemSelectedIndex)
                                        {
                                            ModifyRowsWithRecipients(listviewofindex);
                                            ToggleListViewControlsWidth(cbx_src.Text, true);
                                        }
                                    }
                                }
                            }
                            // currentrowindex is updated after the "all" test, so that test
                            // compares the edited row with the previous non-blank row.
                            currentrowindex = lvRTData.Items.IndexOf(lvItem);
                            if (selectedplaceholder == "Empfänger" || selectedplaceholder == "Recipient")
                            {
                                // A duplicate counts only with more than two rows and in another
                                // row; "all" duplicates are passed over with continue.
                                if (lvItem.SelectedAssociatedPlaceholder == fetchedpersonnel && lvRTData.Items.Count > 2 && itemSelectedIndex != currentrowindex)
                                {
                                    if (fetchedpersonnel != "Alle" && fetchedpersonnel != "All")
                                    {
                                        RecipientAlreadySelectedMessage(fetchedpersonnel);
                                        combobox.Text = string.Empty;
                                        break;
                                    }
                                    continue;
                                }
                            }
                            if (selectedplaceholder == "Empfänger" || selectedplaceholder == "Recipient")
                            {
                                // When row 0 already holds "all", a recipient chosen in another
                                // row is removed with a notice.
                                if (itemSelectedIndex != currentrowindex && currentrowindex == 0)
                                {
                                    if (lvItem.SelectedAssociatedPlaceholder == "Alle" || lvItem.SelectedAssociatedPlaceholder == "All")
                                    {
                                        DisplayDialogBox("recipientallincluded", "info");
                                        lvRTData.Items.RemoveAt(itemSelectedIndex);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, $"cb_usr_param_DropDownClosed : {ex.Message}");
            }
        }
        private void ClearRecipientsList()
        {
            if (_selectedRecipients != null && _selectedRecipients.Count > 0)
            {
                _selectedRecipients.Clear();
            }
        }
        private void RecipientAlreadySelectedMessage(string recipient)
        {
            DialogWindow dw = new DialogWindow(false);
            string message = $"{recipient} {(string)TryFindResource("recipientalreadyselected")}";
            ActivatePopUp(dw, message, (string)TryFindResource("warning"), Brushes.Black, Brushes.Black, Visibility.Collapsed,
                                  Visibility.Collapsed, Visibility.Visible);
            dw.ShowDialog();
        }
        /// <summary>
        /// Removes every recipient row from index 1 onward, stepping back after each removal so the
        /// shifted row is checked too, then puts a locked "all" recipient row at index 0. Example:
        /// [R a, R b, R c, add] becomes [R a, add] and then [R All, add].
        /// </summary>
        private void ModifyRowsWithRecipients(List<int> idx)
        {
            for (int cnt = 1; cnt < lvRTData.Items.Count; cnt++)
            {
                DataManager _dm = lvRTData.Items[cnt] as DataManager;
                if (_dm.SelectedPlaceholder == "Empfänger" || _dm.SelectedPlaceholder == "Recipient")
                {
                    lvRTData.Items.Remove(lvRTData.Items[cnt]);
                    cnt--;
                }
            }
            DataManager dm = new DataManager();
            dm.IsComboboxPlaceholdersVisible = "Visible";
            dm.IsComboboxKeywordsVisible = "Visible";
            dm.IsAssociatedUserParamVisible = "Visible";
            dm.IsUserParamTxtVisible = "Collapsed";
            dm.IsQRColumnVisible = "Collapsed";
            dm.IsComboboxAssociateUserParamReadonly = false;
            dm.IsPlaceholderEnabled = "false";
            dm.IskeywordEnabled = "false";
            dm.IsButtonAddRowEnabled = "false";
            dm.AssociatedPlaceholders = util.GetAvailableRecipients();
            if (Global.LanguageFromValreRiaIniFile == 0)
            {
                _selectedRecipients.Remove("Alle");
                dm.Keywords = Constant.DE_CONDITIONAL_KEYPAIRS_VALUES;
                dm.Placeholders = Constant.DE_EMAIL_PLACEHOLDERS_VALUES;
                dm.SelectedPlaceholder = "Empfänger";
                dm.SelectedKeyword = "ist";
                dm.SelectedAssociatedPlaceholder = "Alle";
            }
            else if (Global.LanguageFromValreRiaIniFile == 1)
            {
                _selectedRecipients.Remove("All");
                dm.Keywords = Constant.EN_CONDITIONAL_KEYPAIRS_VALUES;
                dm.Placeholders = Constant.EN_EMAIL_PLACEHOLDERS_VALUES;
                dm.SelectedPlaceholder = "Recipient";
                dm.SelectedKeyword = "is";
                dm.SelectedAssociatedPlaceholder = "All";
            }
            UpdateCurrentRow(0, dm);

        }

        /// <summary>
        /// The settings image shows only when the service exists; the settings button is hidden for
        /// the "noabo" subscription argument.
        /// </summary>
        private void ToggleSettingsVisibility()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                if (Global.ServiceExists())
                {
                    imgsetting.Visibility = Visibility.Visible;
                }
                else
                {
                    imgsetting.Visibility = Visibility.Hidden;
                }
                if (Global.ArgSubscriptionStatus == "noabo")
                {
                    btnSettings.Visibility = Visibility.Hidden;

                }
            }));
        }

        private void btn_navi_back_Click(object sender, RoutedEventArgs e)
        {
            NavigateBackToDefaultView();
        }
        /// <summary>
        /// Setting _isDefaultViewActive first keeps DeleteRouteEditorFlagFileAndTerminateProgram
        /// from shutting down when called with false, so going back at most asks to save and then
        /// shows the list.
        /// </summary>
        private void NavigateBackToDefaultView()
        {
            _isDefaultViewActive = true;
            _isRecipientSelected = false;
            if (_isRuleNewOrModified)
            {
                ConfirmationToSaveEditedContents(false);
            }
            ClearRecipientsList();
            DisableEditMode();
        }

        /// <summary>
        /// Loads the config, sets AutoUpdate to 1 or 0 from the check mark and saves it.
        /// </summary>
        private void mnu_autoupdate_status(object sender, RoutedEventArgs e)
        {
            var configManager = new ConfigManager();
            configManager.LoadConfig();
            configManager.AutoUpdate = mnu_autoupdate.IsChecked ? 1 : 0;
            configManager.SaveConfig();
        }

        /// <summary>
        /// The list is reloaded in finally, so it refreshes after an error or an unchanged name as
        /// well.
        /// </summary>
        private void mnuRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int itemSelectedIndex = lv_rule_metadata.SelectedIndex;
                RuleMetaData rmd = null;
                if (itemSelectedIndex > -1)
                {
                    rmd = lv_rule_metadata.Items.GetItemAt(itemSelectedIndex) as RuleMetaData;
                    // The rename dialog gets the full display name, not the cut list text.
                    RenameRule(rmd.Filepath, rmd.Filefullname);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, " mnuRename_Click : " + ex.Message);
            }
            finally
            {
                RefreshRulesFilesList();
            }
        }

        private void RenameRule(string filepath, string filename)
        {
            if (!string.IsNullOrEmpty(filepath))
            {
                // The rename dialog gets the display name, in which "²2" has already become "/",
                // while filepath still holds "²2": the rename works on the "²2" forms.
                DefaultJobNamer djn = new DefaultJobNamer(filename, true);
                djn.lblTitle.Content = (string)TryFindResource("renamerule");
                djn.btnOk.Click += (sender, e) =>
                {
                    // The file is checked when OK is clicked, not when the dialog opens.
                    if (File.Exists(filepath))
                    {
                        FileInfo fileinfo = new FileInfo(filepath);
                        var newname = djn.txtFilename.Text;
                        if (!string.IsNullOrEmpty(newname))
                        {
                            // Nothing happens for an empty or unchanged name. Example: display
                            // name "A/B" in file "A²2B.rt" renamed to "C/D" moves the file to
                            // "C²2D.rt", keeping the extension.
                            if (filename != newname)
                            {
                                // Only the file name changes, not the folders above it.
                                string newfilepath = Path.Combine(fileinfo.DirectoryName, fileinfo.Name.Replace(filename.Replace("/", "²2"), newname.Replace("/", "²2")));
                                fileinfo.MoveTo(newfilepath);
                                Logger.Log(Logger.SeverityLevel.Info, $"Rule {filename} has been renamed to {newname}");
                            }
                        }
                    }
                };
                djn.ShowDialog();
            }
        }

        /// <summary>
        /// Deletes the selected list entry's file after confirmation and refreshes the list.
        /// </summary>
        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            int itemSelectedIndex = lv_rule_metadata.SelectedIndex;
            RuleMetaData rmd = lv_rule_metadata.Items.GetItemAt(itemSelectedIndex) as RuleMetaData;
            DeleteRule(rmd.Filepath);
            lv_rule_metadata.Items.Refresh();
        }

        /// <summary>
        /// Commands bound to this handler can always run.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void CommandBinding_Executed_Maximize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void CommandBinding_Executed_Restore(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        /// <summary>
        /// Closes the window, flags the close, deletes the flag file and, when there are unsaved
        /// changes, runs ConfirmationToSaveEditedContents before queuing the shutdown. Because
        /// _isEventAppClose is set, an edited existing rule skips the normal prompt; with the flag
        /// file just deleted, the deleted-flag prompt appears and the program then ends.
        /// </summary>
        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
            _isEventAppClose = true;
            bool isflgfiledeleted = DeleteRouteEditorFlagFile();
            if (System.Windows.Application.Current != null)
            {
                if (_isRuleNewOrModified)
                {
                    ConfirmationToSaveEditedContents(isflgfiledeleted);
                }
                Logger.Log(Logger.SeverityLevel.Info, "Application has been closed.");
                ShutdownApp();
            }
        }
    }
}
