/*
 * COM interface for a device's registration data. DictationPaths is read-only, so callers replace
 * the paths through SetDictationPaths, which takes the array by reference.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [Guid("5275DDD3-1CFA-48BE-BE16-B1FB95463470")]
    [ComVisible(true)]
    public interface IDeviceRegistration
    {
        string DeviceId { get; set; }
        string DeviceName { get; set; }
        bool IsRegistered { get; set; }        
        string[] DictationPaths { get; }
        void SetDictationPaths(ref string[] value);
    }
}
