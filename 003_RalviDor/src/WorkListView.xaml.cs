using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RalviDor
{
    /// <summary>
    /// "All worklists" (WorkFlowListDialog.ShowDialog): the files of the worklist directory, newest
    /// first; a double click opens one with its program.
    /// </summary>
    public partial class WorkListView : Window
    {
        public WorkListView()
        {
            InitializeComponent();
        }

        public void InitializeWorkList(string workListDirectory)
        {
            lstWorkLists.Items.Clear();
            if (string.IsNullOrEmpty(workListDirectory) || !Directory.Exists(workListDirectory))
                return;
            foreach (FileInfo file in new DirectoryInfo(workListDirectory).GetFiles().OrderByDescending(f => f.LastWriteTime))
                lstWorkLists.Items.Add(file);
        }

        private void lstWorkLists_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FileInfo file = lstWorkLists.SelectedItem as FileInfo;
            if (file == null)
                return;
            try
            {
                Process.Start(file.FullName);
            }
            catch
            {
                // no program for this kind of file
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
