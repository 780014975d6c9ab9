using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using static RalviDor.EOLMenuHelper;

namespace RalviDor
{
    /// <summary>
    /// End-of-letter menu: after a dictation the author fills in its data (author, client file,
    /// title, priority, due date, typist, columns, notes) and saves it, sends it (encrypted or by
    /// e-mail) or asks the host for a new client file. The host's part goes through ProcessingKey;
    /// the bridge turns SaveDictation's DictationInfos into the host's tag string.
    /// </summary>
    public partial class ucWFEOLMenu : UserControl
    {
        // Set by the host through the bridge (SetSpecificFunctions, GetVB6Parameter).
        internal bool isEOLConference;
        internal bool rewriteEOL;
        internal bool isCloneDictation;
        internal bool isBarcodeScan;
        internal bool printGroupList;
        internal bool saveImmediatly;
        internal string ExternalCall = "";
        internal string dnComFile = "";

        private GridViewHelper.DictationInfos currentInfos = new GridViewHelper.DictationInfos();
        /// <summary>
        /// Starts at -1 so the first real height is always reported.
        /// </summary>
        private int lastReportedHeight = -1;

        public event ProcessingEOLMenuDel ProcessingKey;

        public ucWFEOLMenu()
        {
            InitializeComponent();
        }

        protected object OnProcessingKey(ProcessingWFEOLMenuKeys processKey, object keyValue)
        {
            ProcessingEOLMenuDel handler = ProcessingKey;
            return handler != null ? handler(processKey, keyValue) : null;
        }

        public void SetSpecificFunctions(EOLMenuFunctions keyOption, ref object optionValue)
        {
            if (keyOption == EOLMenuFunctions.RepaintView)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Asks the host for its parameters (the bridge sets the flags above from the answer) and
        /// fills the choice lists from the data files.
        /// </summary>
        internal void Initialize()
        {
            // Asked first, so the host's answer sets the flags before the lists are filled.
            OnProcessingKey(ProcessingWFEOLMenuKeys.GetVB6Parameter, "");
            GridViewHelper.GetAllLists();
            FillList(cmbAuthor, GridViewHelper.thisFieldLists.AuthorList.ListofField);
            FillList(cmbFile, GridViewHelper.thisFieldLists.FileList.ListofField);
            FillList(cmbTypist, GridViewHelper.thisFieldLists.TypistList.ListofField);
            FillList(cmbColumn1, GridViewHelper.thisFieldLists.Column1List.ListofField);
            FillList(cmbColumn2, GridViewHelper.thisFieldLists.Column2List.ListofField);
            FillList(cmbNotes, GridViewHelper.thisFieldLists.UserNotesList.ListofField);
        }

        private static void FillList(ComboBox comboBox, IEnumerable<string> values)
        {
            // The typed text is kept across the refill and put back afterwards.
            string text = comboBox.Text;
            comboBox.Items.Clear();
            // A null list counts as empty, and empty entries are left out.
            foreach (string value in values ?? new string[0])
            {
                if (!string.IsNullOrEmpty(value)) comboBox.Items.Add(value);
            }
            comboBox.Text = text;
        }

        /// <summary>
        /// Shows the data of the dictation datei. Without eolNoReset the fields are first cleared;
        /// akte (the client file) is shown unless dontChangeExterninfo, and the client file shown
        /// goes back through akte. With saveImmediatly the data is saved at once.
        /// </summary>
        internal void PrepareEOLData(ref bool eolNoReset, ref string akte, string datei, bool isNewFileName, bool isPlayer, bool dontChangeExterninfo)
        {
            dnComFile = datei;
            // With eolNoReset the fields keep their previous values unless they are overwritten
            // below.
            if (!eolNoReset)
            {
                currentInfos = new GridViewHelper.DictationInfos();
                foreach (ComboBox comboBox in new[] { cmbAuthor, cmbFile, cmbPriority, cmbTypist, cmbColumn1, cmbColumn2, cmbNotes })
                {
                    comboBox.Text = "";
                }
                tbTitle.Text = "";
                dpScheduleTime.SelectedDate = null;
            }
            // A new file name has no stored data to read yet.
            if (!isNewFileName && !string.IsNullOrEmpty(datei))
            {
                // This replaces currentInfos even with eolNoReset, so the saved status, length and
                // ids are those of datei.
                currentInfos = GridViewHelper.FilterDictationInfos(datei);
                cmbAuthor.Text = currentInfos.AuthorName;
                cmbFile.Text = currentInfos.File;
                tbTitle.Text = currentInfos.Title;
                cmbPriority.Text = currentInfos.Priority;
                cmbTypist.Text = currentInfos.Typist;
                cmbColumn1.Text = currentInfos.Column1;
                cmbColumn2.Text = currentInfos.Column2;
                cmbNotes.Text = currentInfos.Notes;
                // The default DateTime means no due date, so nothing is selected.
                dpScheduleTime.SelectedDate = currentInfos.ScheduleTime == default(DateTime) ? (DateTime?)null : currentInfos.ScheduleTime;
            }
            // akte overrides the client file read from datei.
            if (!dontChangeExterninfo && !string.IsNullOrEmpty(akte))
            {
                cmbFile.Text = akte;
            }
            // The caller always gets back the client file now shown, also when akte was ignored or
            // empty.
            akte = cmbFile.Text;
            // The typist is chosen by the recorder for the player; the player only shows it.
            cmbTypist.IsEnabled = !isPlayer;
            // Saving happens last, so it takes the data just shown.
            if (saveImmediatly)
            {
                SaveDictationFile();
            }
        }

        /// <summary>
        /// The entered data on top of the dictation's own (status, length, ids, create date), sent
        /// to the host as SaveDictation.
        /// </summary>
        internal void SaveDictationFile()
        {
            GridViewHelper.DictationInfos infos = currentInfos;
            infos.AuthorName = cmbAuthor.Text;
            infos.File = cmbFile.Text;
            infos.Title = tbTitle.Text;
            infos.Priority = cmbPriority.Text;
            infos.Typist = cmbTypist.Text;
            infos.Column1 = cmbColumn1.Text;
            infos.Column2 = cmbColumn2.Text;
            infos.Notes = cmbNotes.Text;
            // A dictation saved without a due date gets today.
            infos.ScheduleTime = dpScheduleTime.SelectedDate ?? DateTime.Today;
            OnProcessingKey(ProcessingWFEOLMenuKeys.SaveDictation, infos);
        }

        internal void SetVisibleButton(EOLButtonList button, Visibility visibility)
        {
            // The button is found by the name "btn" plus the enum name. A value with no matching
            // Button is ignored.
            Button target = FindName("btn" + button.ToString()) as Button;
            if (target != null)
            {
                target.Visibility = visibility;
            }
        }

        internal void ControlIsVisible(bool isVisible)
        {
            Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        internal void Refresh()
        {
            InvalidateVisual();
            UpdateLayout();
            OnProcessingKey(ProcessingWFEOLMenuKeys.RepaintParentControl, "");
        }

        private void Command_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnSave)
            {
                SaveDictationFile();
            }
            else if (sender == btnSendToGo)
            {
                // Saved first, so the host sends the data just entered.
                SaveDictationFile();
                OnProcessingKey(ProcessingWFEOLMenuKeys.SendDictationEncrypted, "");
            }
            else if (sender == btnSendAsEmail)
            {
                SaveDictationFile();
                OnProcessingKey(ProcessingWFEOLMenuKeys.SendDictationUnencrypted, "");
            }
            else if (sender == btnNewClientFile)
            {
                // The host answers with the new client file's name.
                string newFile = Convert.ToString(OnProcessingKey(ProcessingWFEOLMenuKeys.CreateNewClientFile, ""));
                // An empty or null answer keeps the client file already entered.
                if (!string.IsNullOrEmpty(newFile))
                {
                    cmbFile.Text = newFile;
                }
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The host resizes its window to the menu's height (the bridge scales it for VB6).
            int height = (int)Math.Ceiling(ActualHeight);
            // Ceiling rounds a fractional height up, e.g. 120.2 gives 121. An unchanged whole
            // height is not reported again.
            if (height != lastReportedHeight)
            {
                lastReportedHeight = height;
                OnProcessingKey(ProcessingWFEOLMenuKeys.NewResizeOfEOLMenu, height);
            }
        }
    }
}
