using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace RalviDor
{
    /// <summary>
    /// Dictation info panel: shows the infos a dictation's file name carries (author, dates,
    /// length, priority, client file, title, typist, notes).
    /// </summary>
    public partial class ucWFDictationInfo : UserControl
    {
        public event ProcessingToolbarKeyDel ProcessingKey;

        public ucWFDictationInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeFileBox: optionValue is the dictation's file name (with or without folder);
        /// an empty value clears the panel.
        /// </summary>
        public void SetSpecificFunctions(DictationInfoFunctions keyOption, ref object optionValue)
        {
            switch (keyOption)
            {
                case DictationInfoFunctions.InitializeFileBox:
                    // Convert.ToString turns a null value into "", which clears the panel.
                    ShowDictation(Convert.ToString(optionValue));
                    break;
                case DictationInfoFunctions.RepaintView:
                    InvalidateVisual();
                    break;
            }
        }

        private void ShowDictation(string fileName)
        {
            // With no file name, every field shows the values of a new DictationInfos.
            GridViewHelper.DictationInfos infos = string.IsNullOrEmpty(fileName) ? new GridViewHelper.DictationInfos() : GridViewHelper.FilterDictationInfos(fileName);
            // Backslashes become the platform separator, so Path.GetFileName strips a Windows
            // folder on any platform.
            tblFileName.Text = string.IsNullOrEmpty(fileName) ? "" : Path.GetFileName(fileName.Replace('\\', Path.DirectorySeparatorChar));
            // The tooltip keeps the full value as given, folder included.
            tblFileName.ToolTip = fileName;
            tblAuthor.Text = infos.AuthorName;
            // The default DateTime stands for no date and is shown blank. "g" is the current
            // culture's short date and time.
            tblCreateDate.Text = infos.CreateDate == default(DateTime) ? "" : infos.CreateDate.ToString("g");
            tblLength.Text = infos.Length;
            tblPriority.Text = infos.Priority;
            tblFile.Text = infos.File;
            tblTitle.Text = infos.Title;
            tblTypist.Text = infos.Typist;
            tblNotes.Text = infos.Notes;
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ToolbarHelper.ProcessingWFToolbarKeys.GotFocus, "");
        }

        protected object OnProcessingKey(ToolbarHelper.ProcessingWFToolbarKeys processKey, object keyValue)
        {
            ProcessingToolbarKeyDel handler = ProcessingKey;
            return handler != null ? handler(processKey, keyValue) : null;
        }
    }
}
