using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RalviDor
{
    /// <summary>
    /// Drops on the dictation grid (AllowDrop follows AllowDropIsChecked): dictations dragged from
    /// a grid move to the shown folder, documents go to its document folder, other files into the
    /// folder; the host does the work (ucGridViewWFBridge DropMoveData, DropToDocumentFolder,
    /// DropToFolder with the folder as sub-key).
    /// </summary>
    public partial class ucWFGrid
    {
        private void MainGrid_Drop(object sender, DragEventArgs e)
        {
            // Path is "" when no folder is shown, and the host still gets the drop.
            var drop = new GridViewHelper.DropField { Path = thisFolder?.FolderPath ?? "" };
            if (e.Data.GetDataPresent(typeof(List<string>)))
            {
                // Dictations dragged from a grid arrive as a List<string>; this format is checked
                // before the file list.
                drop.Field = (List<string>)e.Data.GetData(typeof(List<string>));
                OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.DropMoveData, drop);
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                drop.Field = ((string[])e.Data.GetData(DataFormats.FileDrop)).ToList();
                // Only the first file decides for the whole drop; an empty list gives "" and so
                // the folder branch.
                string first = drop.Field.FirstOrDefault() ?? "";
                // A trailing ".enc" is cut off so "a.docx.enc" is judged by ".docx".
                if (first.ToLower().EndsWith(".enc"))
                    first = first.Substring(0, first.Length - 4);
                string extension = System.IO.Path.GetExtension(first).ToLower();
                OnProcessingKey(TreeViewHelper.strArrAllowedDropExtensions.Contains(extension)
                    ? GridViewHelper.ProcessingWFGridKeys.DropToDocumentFolder
                    : GridViewHelper.ProcessingWFGridKeys.DropToFolder, drop);
            }
            // Set even when neither format is present, so no drop goes further up.
            e.Handled = true;
        }
    }
}
