/*
 * Dispatch event interface for scanner events: connect, disconnect and ready each carry a success
 * flag, a scan delivers the barcode text, and an error delivers an integer code.
 */
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [Guid("4D4E6264-9338-4918-B818-9053B2B2A16D")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDPMBarcodeScanEvents
    {
        void DeviceConnected(bool Success);
        void DeviceDisconnected(bool Success);
        void DeviceReady(bool Success);
        void DeviceBarcodeScanned(string BarcodeString);
        void DeviceEventError(int ErrorCode);
    }
}
