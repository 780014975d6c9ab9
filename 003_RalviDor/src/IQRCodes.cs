/*
 * COM-visible QR code helper that opens a connect dialog with a password and renders data into a
 * picture object.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IQRCodes
    {
        void LaunchQRCodeConnectWithPW(int ownerHwnd, string userName, string emailAddress, string productCode, string initialPassword = null);
        /// <summary>
        /// eccLevel defaults to "Q", and the ECCLevel getters supply the four level strings.
        /// </summary>
        object CreateAsIPictureDisp(string data, string eccLevel = "Q", int maxSize = 0);

        string ECCLevelLow { get; }
        string ECCLevelMedium { get; }
        string ECCLevelQuartile { get; }
        string ECCLevelHigh { get; }
    }
}
