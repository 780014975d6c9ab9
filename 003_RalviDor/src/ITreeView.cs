/*
 * COM-visible tree view. A TreeViewFunctions key picks the action, and ref optionValue carries
 * data both ways.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface ITreeView
    {
        void SetSpecificFunctions(TreeViewFunctions keyOption,ref object optionValue);
    }
}
