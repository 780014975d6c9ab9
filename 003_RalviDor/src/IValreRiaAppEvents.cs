/*
 * Dispatch event interface for COM clients; ProcessingKey passes keyValue by reference so that the
 * handler can return a value.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [Guid("F2D9DD45-6D75-46B9-B7AD-54F84749E205")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IValreRiaAppEvents
    {
        [DispId(1)]
        void ProcessingKey(string commandKey, string subKey, ref string keyValue);
    }
}
