/*
 * COM-visible dialog that is shown for a given work list directory path.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface IWorkFlowListDialog
    {
        void ShowDialog(string workListDirectory);
    }
}
