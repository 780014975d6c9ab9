/*
 * Shows the inbox of a mail account in an Infragistics XamDataPresenter grid. InitializeGrid reads
 * the provider settings from an XML file, connects an ImapSmtpAccount and binds the inbox headers
 * to EMailMainGrid. Stored user preferences set font, image and row sizes through the "gl"
 * GridLayoutData resource. Sorting, grouping and column moves are saved to a layout XML file, and
 * the sort handlers keep UniqueID as the last descending tiebreaker. Menu and double-click
 * handlers turn grid records into IMessage objects for MailManager or the account, and the host
 * answers through the ProcessingKey event.
 */
using RalviDor.EmailClient;
using RalviDor.Localization;
using static RalviDor.Encryption;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using static RalviDor.EmailClient.MailContent;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für ucEMailClientGrid.xaml
    /// </summary>
    public partial class ucEMailClientGrid : UserControl
    {
        // Delegate defenition
        public delegate object ProcessingEMailGridKeyDel(ProcessingEMailGridKeys processKey, object keyValue);

        // Delegate-Instanz nach außen darstellen
        public event ProcessingEMailGridKeyDel ProcessingKey;

        /// <summary>
        /// Mögliche Argumenttypen beim Aufruf von "ProcessingKey".
        /// </summary>
        public enum ProcessingEMailGridKeys
        {
            /// <summary>
            /// Höhe ist verändert.
            /// </summary>
            RowHeightChanged,

            /// <summary>
            /// Wert: <see cref="bool"/>, true: pausiert aktuelle Folderüberprüfung und gibt Wert wieder zurück.
            /// </summary>
            FolderCheckEnabled,

            /// <summary>
            /// E-Mail zum Aufnahme beginnen, die in neue E-Mail kommen soll.
            /// </summary>
            EmailRecordClicked,
        }

        /// <summary>
        /// Name der zuletzt angeklickten Spalte.
        /// </summary>
        private string _columnNameClicked;

        // für das Programm
        private double gridFontSize = 11.0;
        /// <summary>
        /// Default image size in the grid; InitializeGrid, Header_Menu_Click and DeleteGridLayout
        /// overwrite it from GP.GridImageSize.
        /// </summary>
        private double gridImageSize = 18.0;
        /// <summary>
        /// Colour string for alternate rows. It is later parsed by BrushConverter and cast to
        /// SolidColorBrush, so it must describe a plain colour such as this hex form.
        /// </summary>
        private string gridAlternateBackground = "#ffffff";
        /// <summary>
        /// Row height in the grid; after loading preferences it is always GP.SliderRowHeight plus
        /// 21, so a slider value of 1 gives 22.
        /// </summary>
        private double gridCellHeight = 22.0;
        /// <summary>
        /// Fallback font family; replaced by a FontFamily built from GP.GridFontFamily once
        /// preferences are read.
        /// </summary>
        private System.Windows.Media.FontFamily gridFontFamily = new System.Windows.Media.FontFamily("Segoe UI");
        /// <summary>
        /// Refresh timer for the read and unread counters; EMailMainGrid_DataSourceChanged sets its
        /// interval and starts it, and Timer_Tick does the work.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Window instance passed to MailManager.OpenMail from the context menu and from the
        /// double-click handler.
        /// </summary>
        private Window window = new Window();

        /// <summary>
        /// Preference store created in InitializeGrid from "EMailClientGrid.xml"; the finalizer,
        /// Header_Menu_Click and DeleteGridLayout all expect it to be set by then.
        /// </summary>
        private UserGridPreferences UGP;
        /// <summary>
        /// Current preference values taken from UGP.GP; refreshed after the row-height dialog and
        /// after the layout reset.
        /// </summary>
        private WFGridPreferences GP;

        /// <summary>
        /// Connected mail account; stays null unless the provider file held an address with '@' and
        /// a non-empty password, and handlers check for null before using it.
        /// </summary>
        private ImapSmtpAccount account;

        /// <summary>
        /// Message chosen by the host through ProcessingKey; SendRecordingAsAttachment replies to
        /// it and then clears it, so each cached message is used once.
        /// </summary>
        private IMessage MessageForRecording;

        /// <summary>
        /// Liste der IMessages, für das Grid, um die Länge zu verfolgen.
        /// </summary>
        private IReadOnlyCollection<IMessage> queuedOperation { get; set; }

        /// <summary>
        /// Dummy-Variable für ValreRiaDllDebug
        /// </summary>
        public string debugName
        {
            // The getter always returns the fixed control name, which SendRecordingAsAttachment
            // uses as the log tag; values passed to the setter go only into _debugName.
            get { return "ucEMailClientGrid"; }
            // Stores the value in _debugName, which the getter does not read.
            set { _debugName = value; }
        }
        /// <summary>
        /// Backing field for the debugName setter.
        /// </summary>
        private string _debugName = "";

        /// <summary>
        /// Inifiale Bendatwerte werden im Konstruktor gesetzt.
        /// </summary>
        public ucEMailClientGrid()
        {
            // Builds the XAML-defined elements such as EMailMainGrid before anything else touches
            // them.
            InitializeComponent();
            // Subscribes to MailManager's RecordClicked event; CloseUserControl and the finalizer
            // both remove this handler.
            MailManager.RecordClicked += MailManager_OnRecordClicked;
        }

        /// <summary>
        /// Entfernt die Ereignisbindung und übernimmt die Grid-Einstellungen.
        /// </summary>
        ~ucEMailClientGrid()
        {
            //  MailMangerEventHandlers entfernen
            MailManager.RecordClicked -= MailManager_OnRecordClicked;

            // GP is only set after InitializeGrid has run, so the copy back into UGP is skipped
            // for a control that was never initialized.
            if (GP != null)
            {
                // Hands the preference values held here back to the UserGridPreferences instance
                // they came from.
                UGP.GP = GP;
            }
        }

        /// <summary>
        /// E-Mail-Konto wird erstellt und ausgelesen.
        /// </summary>
        private async void IntitialzeEMailClientData()
        {
            // Settings folder under the user's roaming AppData; it is created on the first run so
            // later reads and writes have a folder to use.
            string emailDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFEMailClient");
            if (!Directory.Exists(emailDirectory))
            {
                Directory.CreateDirectory(emailDirectory);
            }
            // The same variable now holds the full path of the provider XML file instead of the
            // folder.
            emailDirectory = System.IO.Path.Combine(emailDirectory, "EMailProviderData.xml");
            // If no file exists, this empty default is kept; with no address set, the check below
            // fails and no account is created.
            EMailProviderData eMailProviderData = new EMailProviderData();
            // The serializer targets EMailProviderData, so the XML root must match that type or
            // Deserialize throws.
            XmlSerializer serialize = new XmlSerializer(typeof(EMailProviderData));
            if (System.IO.File.Exists(emailDirectory))
            {
                // The reader is closed right after deserializing; if Deserialize throws, the Close
                // call below is not reached.
                StreamReader reader = new StreamReader(emailDirectory);
                eMailProviderData = (EMailProviderData)serialize.Deserialize(reader);
                reader.Close();
            }

            // An account is built only when an address containing '@' exists and the stored
            // password is not the empty string; otherwise account stays null and the grid stays
            // empty.
            if (eMailProviderData.EMailAdress != null && eMailProviderData.EMailAdress.IndexOf("@") > -1 && eMailProviderData.EMailAccountPassword != "")
            {
                // The password is stored encrypted in the XML file and is decrypted just before it
                // is handed to the account.
                string eMailAccountPassword = ValreRiaIniEncryption.Decrypt(eMailProviderData.EMailAccountPassword);

                // Both ports are cast to ushort, and the two null arguments and the trailing ""
                // and false are passed as they stand.
                account = new ImapSmtpAccount(eMailProviderData.EMailAdress, eMailAccountPassword, eMailProviderData.EMailAccountName,
                    eMailProviderData.YourPOPServer, (ushort)eMailProviderData.PortPOP3, 
                    eMailProviderData.IMAPSSL,
                    null,
                    eMailProviderData.YourSMTPServer, (ushort)eMailProviderData.PortSMTP,
                    eMailProviderData.SMTPSSL,
                    null, "", false);

                // The account is connected before any folder is read, because GetEMailList lists
                // and opens folders on it.
                account.Connect();
                // This is an async void method, so the caller, InitializeGrid, does not wait for
                // this point and continues with the layout setup while the mail list is still
                // loading.
                await GetEMailList();
                // MailManager is set up with the account only after the inbox list has loaded.
                MailManager.Setup(account);
            }
        }

        /// <summary>
        /// Lädt die E-Mails des Posteingangs in das Grid.
        /// </summary>
        /// <returns></returns>
        private async Task GetEMailList()
        {
            // Asks the account for its inbox folders; First below throws if the list comes back
            // empty.
            IReadOnlyList<IFolder> listOfFolders = account.GetFolders(WellKnownFolder.Inbox);
            account.SetOpenFolderAsync(listOfFolders.First());
            // Awaits the Task of the returned operation and keeps only HeaderCompleteMessages from
            // the result.
            MessageLists allMessages = await account.GetAllMessagesAsync().Task;
            // Kept in a property so Timer_Tick can count read and unread messages from the same
            // collection the grid shows.
            queuedOperation = allMessages.HeaderCompleteMessages;
            // Setting the DataContext binds the loaded headers to the grid.
            EMailMainGrid.DataContext = queuedOperation;
        }

        /// <summary>
        /// Ereigniswechsel bei Wertveränderung.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Stats_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Shows the folder's ReadMessages count in a message box each time any property of the
            // stats object changes.
            MessageBox.Show("Value changed: " + ((ILiveFolderStats)sender).ReadMessages.ToString());
        }

        /// <summary>
        /// Event, wenn aufgenommen werden soll.
        /// </summary>
        /// <param name="message"></param>
        private void MailManager_OnRecordClicked(IMessage message)
        {
            // Ignored while no account is connected or when MailManager passes null.
            if (account != null && message != null)
            {
                // The host decides which message the next recording belongs to; with no
                // subscriber, or if it returns anything that is not an IMessage, the previously
                // cached message is kept.
                IMessage m = ProcessingKey?.Invoke(ProcessingEMailGridKeys.EmailRecordClicked, message) as IMessage;
                if (m != null)
                    MessageForRecording = m;
            }
        }

        /// <summary>
        /// Trennt das E-Mail-Konto und schließt alle Mailfenster.
        /// </summary>
        public void CloseUserControl()
        {
            // Disconnects before disposing the account; with no account only the MailManager
            // cleanup below runs.
            if (account != null)
            {
                account.Disconnect();
                account.Dispose();
            }

            // Removes the static event subscription so MailManager no longer calls this control;
            // CloseAllWindows then closes the mail windows MailManager opened.
            MailManager.RecordClicked -= MailManager_OnRecordClicked;
            MailManager.CloseAllWindows();
        }

        /// <summary>
        /// Lädt die E-Mails und richtet das Grid-Layout ein.
        /// </summary>
        public void InitializeGrid()
        {
            // Starts loading mail but does not wait for it, because the method is async void; the
            // preference and layout steps below run at once.
            IntitialzeEMailClientData();

            // Loads the saved preference values for this grid; GP is read from it right away.
            UGP = new UserGridPreferences("EMailClientGrid.xml");
            GP = UGP.GP;

            // alten Stand bei belibten Grid-Setting setzen
            LoadGridLayout(EMailMainGrid);

            // erheben der GridLayout-Daten
            gridFontSize = GP.GridFontSize;
            gridImageSize = GP.GridImageSize;
            gridCellHeight = GP.SliderRowHeight + 21.0;
            gridFontFamily = new System.Windows.Media.FontFamily(GP.GridFontFamily);
            gridAlternateBackground = GP.GridAlternateBackground;

            // The "gl" resource is a shared GridLayoutData object; setting its properties changes
            // how records look without touching each cell.
            var resource = EMailMainGrid.FindResource("gl");
            GridLayoutData glData = (GridLayoutData)resource;

            // wenn datarecord-höhe kleiner 2mal grid-fonthöhe, wird es unkenntlich
            // dann soll keine individelle Höhe festlegbar sein.
            if (Math.Truncate(gridCellHeight) <= gridFontSize * 2.0)
            {
                // NaN leaves the record height to the grid instead of a fixed value.
                glData.DataRecordCellHeight = double.NaN;
                EMailMainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.Default;
            }
            else
            {
                // SizableSynchronized gives every data record the same height, taken from
                // DataRecordCellHeight.
                EMailMainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.SizableSynchronized;
                glData.DataRecordCellHeight = gridCellHeight;
            }

            glData.DataRecordFontSize = gridFontSize;
            glData.DataRecordImageSize = gridImageSize;
            glData.DataRecordFontFamily = gridFontFamily;
            // Parses the stored colour string into a brush for alternate rows.
            glData.DataRecordAlternateBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(gridAlternateBackground);

            // Replaces the grid's built-in group texts with localized ones; this runs last, once
            // the layout has been applied.
            SetLocalizationInfragistics();
        }

        /// <summary>
        /// Reagiert auf Eigenschaftsänderungen eines Feldes.
        /// </summary>
        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only two property names are matched, and neither branch changes any state.
            switch (e.PropertyName)
            {
                case "CellWidthResolved":
                    break;
                case "VisibilityResolved":
                    Field field = (Field)sender;
                    break;
            }
        }

        /// <summary>
        /// Ausgelöst, wenn die Größe geändert wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataRecordPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Merkt sich den Namen der angeklickten Spalte.
        /// </summary>
        private void CellClicked(object sender, MouseButtonEventArgs e)
        {
            // The 'as' cast yields null when the click did not come from a cell, such as a header
            // or record selector.
            DataItemPresenter cellObjectX = sender as CellValuePresenter;

            if (cellObjectX != null)
            {
                // Remembers the field name of the clicked cell in _columnNameClicked.
                _columnNameClicked = cellObjectX.Field.Name;
            }
            else
            {
                // Clicks outside a cell reset the remembered column to the empty string instead of
                // null.
                _columnNameClicked = "";
            }
        }

        private void EMailMainGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Event zum Kontextmenü-Ereignis.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EMailMainGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click target is usually a nested element inside a cell, so the handler walks up
            // the visual tree to the DataRecordPresenter around it.
            DataRecordPresenter drp = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), false) as DataRecordPresenter;

            if (drp != null)
            {
                // Header records get the header menu with the row-height command; data records get
                // the per-mail menu.
                if (drp.Record.RecordType == RecordType.HeaderRecord)
                {
                    var resource = EMailMainGrid.FindResource("HeaderMenu");
                    ContextMenu ctxMenu = (ContextMenu)resource;
                    EMailMainGrid.ContextMenu = ctxMenu;

                    // Selects the header record that was right-clicked.
                    drp.Record.IsSelected = true;
                }
                else
                {
                    // Making the record active is what makes ActiveDataItem below return the
                    // clicked message, not the one that was active before.
                    drp.Record.IsActive = true;

                    IMessage mailMessage = EMailMainGrid.ActiveDataItem as IMessage;
                    // Mails with an empty UniqueId do not get the mail menu, so the grid keeps
                    // whichever ContextMenu it was given last.
                    if (mailMessage != null && mailMessage.UniqueId != "")
                    {
                        var resource = EMailMainGrid.FindResource("SelectedMenu");
                        ContextMenu ctxMenu = (ContextMenu)resource;
                        EMailMainGrid.ContextMenu = ctxMenu;

                        drp.Record.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Beginn des Ziehens markierter Einträge.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedItemsStartDragging(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Sendet Aufnahme als Anhang mit Contenttype und dessen Dateipfad.
        /// </summary>
        /// <param name="contentType">Enum für Contenttype.</param>
        /// <param name="attachmentPath">Dateipfad der Attchment.</param>
        public void SendRecordingAsAttachment(ContentType contentType, string attachmentPath)
        {
            // The file is wrapped as a draft attachment with CleanupTime.WhenDisposing, tied to
            // when the draft is disposed.
            List<DraftAttachment> listDraftAttachment = new List<DraftAttachment>()
            {
                new DraftAttachment.FromFile(attachmentPath, DraftAttachment.CleanupTime.WhenDisposing),
            };

            // Eine neue Textnachricht öffnen            
            DraftDescription draftDescription = new DraftDescription(listDraftAttachment, Localization.MailWindow.SendRecordingAsAttachmentText);

            // With no message cached by MailManager_OnRecordClicked, a new draft is opened instead
            // of a reply, and a debug entry is written.
            if (MessageForRecording == null)
            {
                DebugFile.SetDebugText(debugName, 16, "ucEMailClientGrid_SendRecordingAsAttachment", "No message to generate draft for is cached.", false);
                MailManager.DraftMail(Dispatcher, null, draftDescription, true);
            }
            else
                // (messaging: erstelle eine Antwort zum Messages mithilfe MailContent.ContentType-Object)
                MailManager.ReplyMail(Dispatcher, MessageForRecording, contentType, null, draftDescription, true);

            // Cleared after use so the next recording does not reply to the same message again.
            MessageForRecording = null;
        }

        /// <summary>
        /// Für die Sprachanzeige.
        /// </summary>
        private void SetLocalizationInfragistics()
        {
            // Customizer is static, so these strings apply to every Infragistics data presenter in
            // the process, not just this grid.
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_BeyondNextMonth", Localization.ucWFGrid.GroupByMode_Description_BeyondNextMonth);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_LastWeek", Localization.ucWFGrid.GroupByMode_Description_LastWeek);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_TwoWeeksAgo", Localization.ucWFGrid.GroupByMode_Description_TwoWeeksAgo);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_Older", Localization.ucWFGrid.GroupByMode_Description_Older);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_Today", Localization.ucWFGrid.GroupByMode_Description_Today);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_Yesterday", Localization.ucWFGrid.GroupByMode_Description_Yesterday);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_ThreeWeeksAgo", Localization.ucWFGrid.GroupByMode_Description_ThreeWeeksAgo);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_LastMonth", Localization.ucWFGrid.GroupByMode_Description_LastMonth);
            // The last two keys replace the format texts used for group rows holding one item and
            // holding a different number of items.
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("GroupByDescription_Format_NotOneChild", Localization.ucWFGrid.GroupByMode_Description_NotOneItem);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("GroupByDescription_Format_OneChild", Localization.ucWFGrid.GroupByMode_Description_OneItem);
        }

        /// <summary>
        /// Spalten bekommen eine ideale Breite zugewiesen.
        /// </summary>
        private void SetColumnAutoWidth()
        {
            // damit gibt es nur einmal die Zuweisung auf Idelw Breite
            EMailMainGrid.FieldLayouts[0].Fields["EMailStatus"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            // Each field first gets InitialAuto and then Auto, so the width is set to the content
            // once and keeps following it afterwards.
            EMailMainGrid.FieldLayouts[0].Fields["EMailStatus"].Width = new FieldLength(1, FieldLengthUnitType.Auto);

            EMailMainGrid.FieldLayouts[0].Fields["IsAttachment"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            EMailMainGrid.FieldLayouts[0].Fields["IsAttachment"].Width = new FieldLength(1, FieldLengthUnitType.Auto);

            EMailMainGrid.FieldLayouts[0].Fields["Name"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            EMailMainGrid.FieldLayouts[0].Fields["Name"].Width = new FieldLength(1, FieldLengthUnitType.Auto);

            EMailMainGrid.FieldLayouts[0].Fields["EMailAdress"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            EMailMainGrid.FieldLayouts[0].Fields["EMailAdress"].Width = new FieldLength(1, FieldLengthUnitType.Auto);

            EMailMainGrid.FieldLayouts[0].Fields["Date"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            EMailMainGrid.FieldLayouts[0].Fields["Date"].Width = new FieldLength(1, FieldLengthUnitType.Auto);

            EMailMainGrid.FieldLayouts[0].Fields["Betreff"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            // Betreff is the only field set to Star, so it takes up the width left over by the
            // auto-sized columns.
            EMailMainGrid.FieldLayouts[0].Fields["Betreff"].Width = new FieldLength(1, FieldLengthUnitType.Star);
        }

        /// <summary>
        /// Sortierereignis.
        /// First-Ereignisaufruf bzw, wenn die Datenquelle reloadet wird.
        /// </summary>
        private void SetSorting()
        {
            // zusätzliches Mehrfachkriterium, wenn Datum bei mehreren EMails gleich ist
            // zuerst wird der Datum absteigend (neuste zuerst) und dann die UniqueID absteigend (Fortschreibung Emails)
            if (EMailMainGrid.FieldLayouts[0].SortedFields.Count > 1)
            {
                // Counts sort entries on fields other than UniqueID; a count above 1 with no
                // grouping means two columns are sorted at once, and the sort is reset.
                int countFieldNameOtherThanUniqueD = 0;
                // Any group-by entry keeps the restored sorting, because grouping adds its own
                // sort descriptions.
                int countGroupBy = 0;
                foreach (FieldSortDescription sd in EMailMainGrid.FieldLayouts[0].SortedFields)
                {                    
                    if (sd.FieldName != "UniqueID")
                    {
                        countFieldNameOtherThanUniqueD += 1;
                    }
                    if (sd.IsGroupBy)
                    {
                        countGroupBy += 1;
                    }
                }
                // Example: Name, Date and UniqueID with no grouping give 2 other fields and 0
                // groups, so the list is replaced by Date then UniqueID, both descending.
                if (countFieldNameOtherThanUniqueD > 1 && countGroupBy == 0)
                {
                    // Da die beiden anderen FieldName mehrfach verwendet sind wird wieder auf dem Standard gestellt.
                    EMailMainGrid.FieldLayouts[0].SortedFields.Clear();
                    // Default order: newest date first, and for equal dates the higher UniqueID
                    // first.
                    FieldSortDescription sort = new FieldSortDescription();
                    sort.Direction = ListSortDirection.Descending;
                    sort.FieldName = "Date";
                    EMailMainGrid.FieldLayouts[0].SortedFields.Add(sort);
                    // The false argument adds UniqueID as a plain sort, not as a group-by field.
                    EMailMainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("UniqueID", ListSortDirection.Descending, false));
                }
            }
            else if (EMailMainGrid.FieldLayouts[0].SortedFields.Count == 0)
            {
                // gibt beim Ersteinlesen nichts
                EMailMainGrid.FieldLayouts[0].SortedFields.Clear();
                // The first load brings no saved sorting, so the same Date and UniqueID default is
                // set up here.
                FieldSortDescription sort = new FieldSortDescription();
                sort.Direction = ListSortDirection.Descending;
                sort.FieldName = "Date";
                EMailMainGrid.FieldLayouts[0].SortedFields.Add(sort);
                // UniqueID is added as a plain descending sort after Date.
                EMailMainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("UniqueID", ListSortDirection.Descending, false));
            }


            // statt speichern immer mit UniqueID
            bool uniqueIdUniqueExists = false;            
            // Looks for a UniqueID entry; if there is none, one is appended so it always comes
            // last as the tiebreaker.
            foreach (FieldSortDescription sd in EMailMainGrid.FieldLayouts[0].SortedFields)
            {                
                if (sd.FieldName == "UniqueID")
                {
                    uniqueIdUniqueExists = true;                   
                }                
            }
            if (!uniqueIdUniqueExists)
            {
                // Added as a plain descending sort.
                EMailMainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("UniqueID", ListSortDirection.Descending, false));
            }
        }

        /// <summary>
        /// Header-Menu zeigt die Kontexte-Menü-Ansicht an.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Header_Menu_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Name selects the action; "Set_Row_Height" is the only name handled
            // here.
            MenuItem menuItem = (MenuItem)sender;
            switch (menuItem.Name)
            {
                case "Set_Row_Height":
                    GridRowConfiguration rowConfiguration = new GridRowConfiguration(GridRowConfiguration.GridType.EMailGrid);
                    // ShowDialog is modal, so the preferences are re-read only after the dialog
                    // has closed and saved its values.
                    rowConfiguration.ShowDialog();

                    // Reloads the stored values so the settings just made in the dialog are picked
                    // up.
                    UGP.RefreshInfo();
                    GP = UGP.GP;

                    // erheben der GridLayout-Daten
                    gridFontSize = GP.GridFontSize;
                    gridImageSize = GP.GridImageSize;
                    // Same derivation as in InitializeGrid: slider value plus 21.
                    gridCellHeight = GP.SliderRowHeight + 21.0;
                    gridFontFamily = new System.Windows.Media.FontFamily(GP.GridFontFamily);
                    gridAlternateBackground = GP.GridAlternateBackground;

                    var resource = EMailMainGrid.FindResource("gl");
                    GridLayoutData glData = (GridLayoutData)resource;

                    // wenn datarecord-höhe kleiner 2mal grid-fonthöhe, wird es unkenntlich
                    // dann soll keine individelle Höhe festlegbar sein.
                    if (Math.Truncate(gridCellHeight) <= gridFontSize * 2.0 + 1)
                    {
                        // NaN hands the record height back to the grid.
                        glData.DataRecordCellHeight = double.NaN;
                        EMailMainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.Default;
                    }
                    else
                    {
                        // All data records share the chosen height.
                        EMailMainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.SizableSynchronized;
                        glData.DataRecordCellHeight = gridCellHeight;
                    }

                    glData.DataRecordFontSize = gridFontSize;
                    glData.DataRecordImageSize = gridImageSize;
                    glData.DataRecordFontFamily = gridFontFamily;
                    // Alternate-row colour taken from the refreshed preferences.
                    glData.DataRecordAlternateBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(gridAlternateBackground);
                    // Each field is auto-sized again so the column widths match the new font and
                    // image sizes.
                    foreach (Field fielReset in EMailMainGrid.FieldLayouts[0].Fields)
                    {                        
                        fielReset.PerformAutoSize();
                    }
                    break;
            }
        }

        /// <summary>
        /// Event, wenn geladen wurde.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EMailMainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Sorting                        
            SetSorting();
        }

        /// <summary>
        /// Event bei Gruppierung.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EMailMainGrid_Grouped(object sender, GroupedEventArgs e)
        {
            // Saving after each grouping keeps the layout file in step with what the user sees.
            SaveGridLayout((XamDataPresenter)sender);
        }

        /// <summary>
        /// Zusätzliches Sortieren, wenn mehrere neue EMails die selbe ZeitAngabe habe.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EMailMainGrid_Sorted(object sender, SortedEventArgs e)
        {
            // Runs after each user sort and puts UniqueID back at the end of the list as the
            // tiebreaker.
            var sortedFields = ((XamDataPresenter)sender).FieldLayouts[0].SortedFields;
            // Picks the first UniqueID entry that is not the sort the user just applied; if the
            // user sorted by UniqueID itself, that entry is kept.
            FieldSortDescription uniqueIdSort = sortedFields.FirstOrDefault(sd => sd.FieldName == "UniqueID" && sd != e.SortDescription);
            if (uniqueIdSort != null)
                sortedFields.Remove(uniqueIdSort);
            // If no UniqueID entry is left after the removal, a plain descending one is appended
            // at the end.
            if (!sortedFields.Any(sd => sd.FieldName == "UniqueID"))
                sortedFields.Add(new FieldSortDescription("UniqueID", ListSortDirection.Descending, false));
            // The corrected sort list is what gets written to the layout file.
            SaveGridLayout((XamDataPresenter)sender);
        }

        /// <summary>
        /// Event, wenn die Position eines Feldes geändert wird
        /// </summary>
        private void EMailMainGrid_FieldPositionChanged(object sender, FieldPositionChangedEventArgs e)
        {
            // After a column move the widths are set up again before the layout is saved.
            SetColumnAutoWidth();
            SaveGridLayout((XamDataPresenter)sender);
        }

        /// <summary>
        /// Überprüft, ob die Datei mit dem Grid-Aussehen von Infragistics richtig geladen ist.
        /// </summary>
        private void CheckLayoutFiles()
        {
            // Looks only in the WFGrid settings folder, and acts only if the folder and the layout
            // file both exist.
            string gridLayoutFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
            if (Directory.Exists(gridLayoutFile))
            {
                gridLayoutFile = System.IO.Path.Combine(gridLayoutFile, "EMailClientGridLayout.xml");
                if (File.Exists(gridLayoutFile))
                {
                    // A layout file that fails GridViewHelper validation is deleted through the
                    // logging helper, so it is not loaded later.
                    if (!GridViewHelper.ValidateXMLLayoutFile(gridLayoutFile))
                    {
                        FileSystemHelper.LoggedFileDelete(gridLayoutFile, "DTSL.ucEMailClientGrid.CheckLayoutFiles", "1");
                    }
                }
            }
        }

        /// <summary>
        /// Löscht die gespeicherten Grid-Einstellungen.
        /// </summary>
        private void DeleteGridLayout()
        {
            // All resets happen only when the WFGrid folder exists; otherwise nothing is deleted
            // or reset.
            string gridLayoutFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
            if (System.IO.Directory.Exists(gridLayoutFile))
            {
                gridLayoutFile = System.IO.Path.Combine(gridLayoutFile, "EMailClientGridLayout.xml");
                if (System.IO.File.Exists(gridLayoutFile))
                {
                    // Each deletion goes through the logging helper with its own tag ("1", "3",
                    // "4", "5") so the log shows which file was removed.
                    FileSystemHelper.LoggedFileDelete(gridLayoutFile, "DTSL.ucEMailClientGrid.DeleteGridLayout", "1");
                }
                // The path is rebuilt from the folder each time because the variable was
                // overwritten with the previous file name.
                gridLayoutFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                gridLayoutFile = System.IO.Path.Combine(gridLayoutFile, "EMailClientColumnSorting.xml");
                if (System.IO.File.Exists(gridLayoutFile))
                {
                    FileSystemHelper.LoggedFileDelete(gridLayoutFile, "DTSL.ucEMailClientGrid.DeleteGridLayout", "3");
                }
                gridLayoutFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                gridLayoutFile = System.IO.Path.Combine(gridLayoutFile, "EMailClientColumnVisibility.xml");
                if (System.IO.File.Exists(gridLayoutFile))
                {
                    FileSystemHelper.LoggedFileDelete(gridLayoutFile, "DTSL.ucEMailClientGrid.DeleteGridLayout", "4");
                }

                gridLayoutFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                // Deletes the preference file that UGP reads from, before the preferences are
                // refreshed below.
                gridLayoutFile = System.IO.Path.Combine(gridLayoutFile, "EMailClientGrid.xml");
                if (System.IO.File.Exists(gridLayoutFile))
                {
                    FileSystemHelper.LoggedFileDelete(gridLayoutFile, "DTSL.ucEMailClientGrid.DeleteGridLayout", "5");
                }

                // Removes every customization the grid holds in memory, matching the deleted
                // layout file.
                EMailMainGrid.ClearCustomizations(CustomizationType.All);

                // Reloads preferences after the file was removed, then applies them the same way
                // InitializeGrid does.
                UGP.RefreshInfo();
                GP = UGP.GP;

                // erheben der GridLayout-Daten
                gridFontSize = GP.GridFontSize;
                gridImageSize = GP.GridImageSize;
                // Slider value plus 21, as in InitializeGrid.
                gridCellHeight = GP.SliderRowHeight + 21.0;
                gridFontFamily = new System.Windows.Media.FontFamily(GP.GridFontFamily);
                gridAlternateBackground = GP.GridAlternateBackground;

                var resource = EMailMainGrid.FindResource("gl");
                GridLayoutData glData = (GridLayoutData)resource;

                // wenn datarecord-höhe kleiner 2mal grid-fonthöhe, wird es unkenntlich
                // dann soll keine individelle Höhe festlegbar sein.
                if (Math.Truncate(gridCellHeight) <= gridFontSize * 2.0)
                {
                    // NaN restores automatic record height.
                    glData.DataRecordCellHeight = double.NaN;
                    EMailMainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.Default;
                }
                else
                {
                    // All data records share the chosen height.
                    EMailMainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.SizableSynchronized;
                    glData.DataRecordCellHeight = gridCellHeight;
                }

                glData.DataRecordFontSize = gridFontSize;
                glData.DataRecordImageSize = gridImageSize;
                glData.DataRecordFontFamily = gridFontFamily;
                // Alternate-row colour from the reloaded preferences.
                glData.DataRecordAlternateBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(gridAlternateBackground);

                // statt speichern immer mit UniqueID
                if (EMailMainGrid.FieldLayouts[0].SortedFields.Count > 0)
                {
                    // Tracks whether UniqueID is already among the sorted fields.
                    bool uniqueIdUniqueExists = false;
                    
                    foreach (FieldSortDescription sd in EMailMainGrid.FieldLayouts[0].SortedFields)
                    {
                        
                        // Finding any UniqueID entry is enough to skip adding another.
                        if (sd.FieldName == "UniqueID")
                        {
                            uniqueIdUniqueExists = true;
                        }
                    }
                    if (!uniqueIdUniqueExists)
                    {
                        // Appended as a plain descending sort.
                        EMailMainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("UniqueID", ListSortDirection.Descending, false));
                    }
                }            
            }
        }

        /// <summary>
        /// Speichert die Grid-Layouts.
        /// </summary>
        private void SaveGridLayout(XamDataPresenter thisXamDataOresenter)
        {
            // A null presenter is ignored and nothing is written.
            if (thisXamDataOresenter != null)
            {
                string gridLayoutFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                if (!System.IO.Directory.Exists(gridLayoutFile))
                {
                    // Creates the settings folder on first use so the FileStream below can open
                    // the file.
                    System.IO.Directory.CreateDirectory(gridLayoutFile);
                }
                gridLayoutFile = System.IO.Path.Combine(gridLayoutFile, "EMailClientGridLayout.xml");
                // FileMode.Create replaces any earlier layout file completely instead of appending
                // to it.
                using (FileStream stream = new FileStream(gridLayoutFile, FileMode.Create, FileAccess.Write))
                {
                    // Writes the grid's current customizations into the layout file; the using
                    // block closes the stream when done.
                    thisXamDataOresenter.SaveCustomizations(stream, false);
                }
            }
        }

        /// <summary>
        /// Lädt die gespeicherten GridLayouts.
        /// </summary>
        private void LoadGridLayout(XamDataPresenter thisXamDataOresenter)
        {
            // Creates the settings folder if needed; loading happens only if the layout file
            // exists.
            string gridLayoutFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
            if (!System.IO.Directory.Exists(gridLayoutFile))
            {
                System.IO.Directory.CreateDirectory(gridLayoutFile);
            }
            gridLayoutFile = System.IO.Path.Combine(gridLayoutFile, "EMailClientGridLayout.xml");
            if (System.IO.File.Exists(gridLayoutFile))
            {
                // The file is opened read-only inside a using block, so it is closed even when
                // loading fails.
                using (FileStream stream = new FileStream(gridLayoutFile, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // Loads the saved customizations with CustomizationType.None as the second
                        // argument.
                        thisXamDataOresenter.LoadCustomizations(stream, CustomizationType.None);
                    }
                    catch
                    {
                        // schlucken
                    }
                }
            }
        }

        /// <summary>
        /// Verarbeitet die Menübefehle für die markierten Zeilen im Grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Selected_Menue_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks from anything that is not a MenuItem.
            MenuItem menu = sender as MenuItem;
            if (menu != null)
            {
                // Collects the data items of all selected data records; header and group rows are
                // skipped by the DataRecord check.
                List<IMessage> MailToBeDeletet = new List<IMessage>();

                if (EMailMainGrid.SelectedItems.Records.Count > 0)
                {
                    foreach (var item in EMailMainGrid.SelectedItems.Records)
                    {
                        if (item is DataRecord)
                        {
                            IMessage mailMessage = ((DataRecord)item).DataItem as IMessage;
                            MailToBeDeletet.Add(mailMessage);
                        }
                    }
                }
                // Messages with an empty MessageId are left out; the query is evaluated each time
                // it is enumerated.
                IEnumerable<IMessage> query = MailToBeDeletet.Where(s => s.MessageId != "");

                // query is IEnumerable
                if (query.ToList().Count > 0)
                {
                    switch (menu.Name)
                    {
                        case "Selected_OpenEMail":
                            // Only the first matching message opens, even when several are
                            // selected.
                            MailManager.OpenMail(Dispatcher, query.First(), window, true);
                            break;
                        case "Selected_SetAllHiddenEMailsVisible":
                            // es werden die versteckten E-Mails wieder sichtbar
                            account.ClearAllHiddenMessages();
                            break;
                        case "Selected_Delete":
                            account.DeleteMessages(query);
                            break;
                        case "Selected_DeleteInValreRia":
                            // Unlike Selected_Delete, this hides the messages through the account
                            // instead of deleting them.
                            account.HideMessages(query);
                            break;
                        case "Selected_SetUnRead":
                            account.SetUnread(query);
                            break;
                        case "Selected_SetRead":
                            account.SetRead(query);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Führt eine Aktion bei pausierter Ordnerüberprüfung aus.
        /// </summary>
        /// <param name="processingKeyEvent"></param>
        /// <param name="action"></param>
        private static void WithoutFolderCheck(ProcessingEMailGridKeyDel processingKeyEvent, Action action)
        {
            // ohne Aktion gibt es nichts zu tun
            if (action == null)
            {
                // A null action returns before folder checking is paused, so no pause and resume
                // cycle takes place.
                return;
            }

            // Ordnerüberprüfung pausieren und vorherigen Zustand merken
            bool val = PauseFolderCheck(processingKeyEvent);
            // Funktion-Ausführung, welche hier ausgeführt werden soll.
            action.Invoke();
            // Resume runs only after the action returns.
            ResumeFolderCheck(processingKeyEvent, val);
        }

        /// <summary>
        /// Sends FolderCheckEnabled with false to pause checking; the host's return value tells
        /// whether checking was on before.
        /// </summary>
        private static bool PauseFolderCheck(ProcessingEMailGridKeyDel processingKeyEvent)
        {
            // Vor der Ausführung solle der aktuelle Stand übernommen werden.
            if (processingKeyEvent != null)
            {
                // The returned object is read as bool?, so any other return type becomes null;
                // with several subscribers C# returns the last handler's value.
                bool? val = processingKeyEvent(ProcessingEMailGridKeys.FolderCheckEnabled, false) as bool?;

                // Null and false both count as "was not enabled", so a later resume is skipped.
                return val == true;
            }

            // Without a subscriber there is nothing to pause, and false keeps ResumeFolderCheck
            // from sending anything.
            return false;
        }

        /// <summary>
        /// Aktiviert die Ordnerüberprüfung wieder, wenn sie vorher aktiv war.
        /// </summary>
        /// <param name="processingKeyEvent"></param>
        /// <param name="butOnlyIfTrue"></param>
        private static void ResumeFolderCheck(ProcessingEMailGridKeyDel processingKeyEvent, bool butOnlyIfTrue = true)
        {
            // Sends FolderCheckEnabled with true only when the flag says checking was on before
            // the pause.
            if (butOnlyIfTrue)
            {
                // The ?. call sends nothing if no host is subscribed.
                processingKeyEvent?.Invoke(ProcessingEMailGridKeys.FolderCheckEnabled, true);
            }
        }

        /// <summary>
        /// Ruft über Infragistics eine neues Mailfentser auf.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CellValuePresenter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The double-click may land on an element inside a cell, so the handler walks up to
            // the enclosing DataRecordPresenter.
            DataRecordPresenter drp = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), false) as DataRecordPresenter;

            if (drp != null)
            {
                // Double-clicks on the header row do nothing.
                if (drp.Record.RecordType != RecordType.HeaderRecord)
                {
                    // Activating the record makes ActiveDataItem return the double-clicked
                    // message.
                    drp.Record.IsActive = true;

                    IMessage mailMessage = EMailMainGrid.ActiveDataItem as IMessage;
                    if (mailMessage != null)
                    {
                        drp.Record.IsSelected = true;
                        // The record is selected so it stays highlighted, and the message opens in
                        // a MailManager window.
                        MailManager.OpenMail(Dispatcher, mailMessage, window, true);
                    }
                }
            }
        }

        /// <summary>
        /// Startet den Timer, der die Anzahl der E-Mails aktualisiert.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EMailMainGrid_DataSourceChanged(object sender, RoutedPropertyChangedEventArgs<IEnumerable> e)
        {
            // Each data source change sets a 2.5 second interval and starts the timer.
            _timer.Interval = TimeSpan.FromSeconds(2.5);
            // The Tick handler is added on every data source change.
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        /// <summary>
        /// Interner Timer, aktualisiert die Anzahl gelesener und ungelesener E-Mails.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The shared listing is created on the first tick so later ticks and other readers
            // find a list.
            if (EMailClientList.emailclientListing == null)
            {
                EMailClientList.emailclientListing = new BindingList<EMailClientListing>();
            }

            // No counts are made until GetEMailList has stored the message list.
            if (queuedOperation != null)
            {
                // Read messages are those with IsRead true; unread is the total minus that count.
                IEnumerable<IMessage> query = queuedOperation.Where(s => s.IsRead == true);
                // The first tick adds a single entry; later ticks change only index 0.
                if (EMailClientList.emailclientListing.Count == 0)
                {
                    EMailClientList.emailclientListing.Clear();
                    // Example: 10 messages with 4 read give InBoxIsRead 4 and InBoxIsUnread 6.
                    EMailClientList.emailclientListing.Add(new EMailClientListing()
                    {
                        InBoxIsRead = query.ToList().Count,
                        InBoxIsUnread = queuedOperation.Count - query.ToList().Count,
                    });
                }
                else
                if (EMailClientList.emailclientListing[0].InBoxIsRead != query.ToList().Count
                || EMailClientList.emailclientListing[0].InBoxIsUnread != (queuedOperation.Count - query.ToList().Count))
                {
                    // Values are written only when a count differs from the stored one, so
                    // unchanged ticks leave the entry as it is.
                    EMailClientList.emailclientListing[0].InBoxIsRead = query.ToList().Count;
                    // Unread count is recomputed as total minus read.
                    EMailClientList.emailclientListing[0].InBoxIsUnread = (queuedOperation.Count - query.ToList().Count);
                }
            }
        }
    }
}
