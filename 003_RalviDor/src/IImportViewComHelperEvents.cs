/*
 * Dispatch-only COM callback for the import view. ProcessingKey is DispId 1, and the implementer
 * can write a value back through ref keyValue.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImportViewComHelperEvents 
    {
        [DispId(1)]
        void ProcessingKey(string commandKey, string subKey, ref string keyValue);
    }



}
