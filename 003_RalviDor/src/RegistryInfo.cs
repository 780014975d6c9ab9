/*
 * Reads the machine GUID and the Windows product ID from the local machine's registry into a
 * RegistryInfo object. Compile creates the object and fills it through CompileInfo. Only
 * MachineGuid feeds the identification, while ProductId appears just in the German text from
 * ToString.
 */
using System.Linq;
using System.Management;
using System.Security;
using System.Text;
using System.Windows;
using Microsoft.Win32;

namespace RalviDor
{
    public class RegistryInfo : DeviceGroupInfo
    {
        #region Internal constants

        private const string initials = "D";

        #endregion

        #region Properties

        /// <summary>
        /// Geräte-GUID, siehe https://learn.microsoft.com/de-de/windows/win32/cryptography/how-to-work-with-machine-keys.<br/>
        /// Hinweis: Beim Zurücksetzen des Gerätes wirksam (siehe https://admx.help/?Category=Windows_7_2008R2&amp;Policy=Microsoft.Policies.Cryptography::EnforceCSP_MachineKeys_ResetMachineGuid).
        /// </summary>
        public string MachineGuid { get; private set; }

        public string ProductId { get; private set; }

        public override string Initials
        {
            get
            {
                return initials;
            }
        }

        #endregion

        public static RegistryInfo Compile()
        {
            RegistryInfo data = new RegistryInfo();
            data.CompileInfo();
            return data;
        }

        public void CompileInfo()
        {
            // The 64-bit registry view is requested explicitly so that a 32-bit process reads the
            // same keys as a 64-bit one instead of the redirected 32-bit view.
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey cryptography = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    // GetValue returns null when the value is absent, and the `as string` cast
                    // turns any non-string value into null as well.
                    MachineGuid = cryptography.GetValue("MachineGuid") as string;
                }
                using (RegistryKey currentWinVer = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    ProductId = currentWinVer.GetValue("ProductId") as string;
                }
            }
            // initialized is set only after both reads, so it stays unset if opening or reading a
            // key throws.
            initialized = true;
        }

        #region Overridden methods

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Initials).Append(" Geräte-GUID: ").AppendLine(DeviceGroupInfo.TSN(MachineGuid));
            sb.Append(Initials).Append(" Produkt-ID: ").AppendLine(DeviceGroupInfo.TSN(ProductId));
            return sb.ToString();
        }

        protected override byte[] CreateIdentification()
        {
            return Encoding.UTF8.GetBytes(CreateIdentificationString());
        }

        protected override string CreateIdentificationString()
        {
            // The identification is only the machine GUID; CreateIdentification encodes this
            // string as UTF-8 bytes.
            return TSN(MachineGuid);
        }

        #endregion


    }
}
