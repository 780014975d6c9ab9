using System.Windows;

namespace RalviDor
{
    /// <summary>
    /// "All worklists" (WorkFlowListDialog.ShowDialog): the dictation grid in its work-list mode
    /// over the worklist directory; "Create Worklist" prints that list through the grid.
    /// </summary>
    public partial class WorkListView : Window
    {
        public WorkListView()
        {
            InitializeComponent();
        }

        public void InitializeWorkList(string workListDirectory)
        {
            ucWFGrid1.InitializeGridView(GridViewHelper.GridViewType.GridViewWorkList, workListDirectory ?? "");
        }

        private void btnCreateWorklist_Click(object sender, RoutedEventArgs e)
        {
            ucWFGrid1.SetSpecificOption(SetGridViewOptions.PrintListView, "");
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
