/*
 * COM interface for an external device. Callers check an id with IsSupported, Open it on a port
 * with message and main window handles passed as int, set LED lamps, and query the connection or
 * client update status. Close and GetClientUpdateResult can also close a virtual channel.
 */
using System.Net.Cache;
using System.Net.Sockets;
using System.Management;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IDNFrameworkDevice
    {
        bool IsSupported(int extDeviceId);
        bool Open(int extDeviceId, string port, int messageHwnd, int mainWindowHwnd);
        int OpenDevice { get; }
        bool Close(bool closeVirtualChannel = false);
        void SetLEDLight(int lampNr, int state, int cmd = 0);
        string GetConnectStatus();
        bool StartClientUpdate();
        string GetClientUpdateResult(int ownerHwnd, bool closeVirtualChannel = false);
    }
}
