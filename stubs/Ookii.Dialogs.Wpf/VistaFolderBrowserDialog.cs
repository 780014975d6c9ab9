// Stand-in for Ookii.Dialogs.Wpf (not served by any registry here): the folder dialog that 001 opens,
// shown through the Windows Forms FolderBrowserDialog.
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public VistaFolderBrowserDialog()
        {
        }

        /// <summary>The dialog opens at the given folder.</summary>
        public VistaFolderBrowserDialog(string selectedPath)
        {
            SelectedPath = selectedPath;
        }

        public string SelectedPath { get; set; }

        /// <summary>True when a folder was chosen; SelectedPath then holds it.</summary>
        public bool? ShowDialog(Window owner)
        {
            using (var dialog = new Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = SelectedPath ?? string.Empty;
                dialog.ShowNewFolderButton = true;
                Forms.DialogResult result;
                if (owner != null)
                    result = dialog.ShowDialog(new OwnerWindow(new WindowInteropHelper(owner).Handle));
                else
                    result = dialog.ShowDialog();
                if (result != Forms.DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }

        private sealed class OwnerWindow : Forms.IWin32Window
        {
            public OwnerWindow(System.IntPtr handle) { Handle = handle; }
            public System.IntPtr Handle { get; }
        }
    }
}
