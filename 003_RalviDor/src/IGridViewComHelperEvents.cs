/*
 * Dispatch event interface whose ProcessingKey lets a COM handler return keyValue through the
 * reference parameter.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IGridViewComHelperEvents
    {
        [DispId(1)]
        void ProcessingKey(string commandKey, string subKey, ref string keyValue);
    }
}
