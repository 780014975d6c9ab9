/*
 * Dispatch-only options callback. InitializeOptions takes DispId 1, so ProcessingKey here is
 * DispId 2 rather than 1 as in the sibling interfaces.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOptionsComHelperEvents
    {
        [DispId(1)]
        void InitializeOptions();
        [DispId(2)]
        void ProcessingKey(string commandKey ,string subKey ,ref string keyValue);
    }



}
