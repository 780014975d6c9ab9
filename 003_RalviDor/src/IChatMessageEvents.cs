/*
 * Dispatch-only event interface for COM clients; ProcessingKey passes keyValue by reference so
 * that the handler can return a value to the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [Guid("0AFFB420-E885-4820-ADC1-B11CE5016E02")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IChatMessageEvents
    {
        [DispId(1)]
        void ProcessingKey(string commandKey, string subKey, ref string keyValue);
    }
}
