/*
 * Dispatch-only COM callback for the tree view. ProcessingKey is DispId 1 and can return a value
 * through ref keyValue.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITreeViewComHelperEvents
    {
        [DispId(1)]
        void ProcessingKey(string commandKey, string subKey, ref string keyValue);
    }
}
