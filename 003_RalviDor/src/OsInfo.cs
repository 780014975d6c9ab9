/*
 * Collects operating-system details from the WMI class Win32_OperatingSystem into an OSInfo object
 * that the DeviceGroupInfo base can identify and print. Compile reads every instance and builds
 * one OSInfo per instance with Import. It keeps the first as the result and hangs any further ones
 * on ExcessInstances. ToString renders a German report, with a warning header when more than one
 * instance was found. The identification is derived from the serial number alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace RalviDor
{
    public class OSInfo : DeviceGroupInfo
    {
        // According to https://learn.microsoft.com/en-us/windows/win32/cimwin32prov/win32-operatingsystem.
        #region Internal constants

        private const string initials = "O";

        #endregion

        #region Properties

        public string Caption { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// Computer name.
        /// </summary>
        public string CSName { get; private set; }

        public string InstallDate { get; private set; }

        public string LocalDateTime { get; private set; }

        public override string Initials
        {
            get
            {
                return initials;
            }
        }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// Filled only when WMI returns more than one instance. It stays null for a single instance
        /// and for the empty result, and ToString relies on that to decide whether to print the
        /// warning and the extra blocks.
        /// </summary>
        public OSInfo[] ExcessInstances { get; private set; }

        #endregion

        /// <summary>
        /// Opening WMI class Win32_OperatingSystem and getting a list of instances of that class.
        /// </summary>
        /// <returns>The first instance (or new instance if list is empty) without the rest of instances.</returns>
        public static OSInfo Compile()
        {
            using (ManagementClass osInfo = new ManagementClass("Win32_OperatingSystem"))
            {
                using (ManagementObjectCollection osInfoCol = osInfo.GetInstances())
                {
                    if (osInfoCol.Count > 0)
                    {
                        // Capacity is Count - 1 because the first instance becomes the result;
                        // with exactly one instance no list is made, so excess stays null.
                        // Example: 3 instances give a list of capacity 2.
                        List<OSInfo> excess = osInfoCol.Count > 1 ? new List<OSInfo>(osInfoCol.Count - 1) : null;
                        OSInfo os = null;
                        foreach (ManagementBaseObject _os in osInfoCol)
                        {
                            if (os == null)
                                os = Import(_os);
                            else
                                excess.Add(Import(_os));
                            // Each WMI object is disposed right after Import has copied its values
                            // out.
                            _os.Dispose();
                        }
                        if (excess != null)
                            os.ExcessInstances = excess.ToArray();
                        // initialized is set only on this path; the empty fallback below returns
                        // an object with initialized untouched and all properties null.
                        os.initialized = true;
                        return os;
                    }
                    else
                        return new OSInfo();
                }                
            }
        }

        #region Overridden methods

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The number printed is the total count of instances, Length + 1, so two extra
            // instances print as 3.
            if (ExcessInstances != null)
                sb.Append("! ").Append(ExcessInstances.Length + 1).AppendLine(" OperatingSystem-Instanzen gefunden!");
            sb.Append(Initials).
                Append(" Betriebssystem: ").
                Append(TSN(Caption)).
                Append(" Version ").
                Append(TSN(Version)).
                Append(" auf \"").
                Append(TSN(CSName)).
                AppendLine("\"");
            sb.Append("\tInstallation: ").
                Append(TSN(InstallDate)).
                Append(", lokale Zeit: ").
                AppendLine(TSN(LocalDateTime));
            sb.Append("\tSerialNumber: ").
                AppendLine(TSN(SerialNumber));
            if (ExcessInstances != null)
                for (int i = 0; i < ExcessInstances.Length; i++)
                {
                    // Each extra instance appends its own full ToString after a zero-based index;
                    // imported instances have no ExcessInstances, so no nested warning appears.
                    sb.Append("#").Append(i).Append(" ").Append(ExcessInstances[i]);
                }
            return sb.ToString();
        }

        protected override byte[] CreateIdentification()
        {
            return Encoding.UTF8.GetBytes(CreateIdentificationString());
        }

        protected override string CreateIdentificationString()
        {
            // Only SerialNumber feeds the identification; CreateIdentification above turns this
            // string into UTF-8 bytes.
            return TSN(SerialNumber);
        }

        
        #endregion

        #region Private/internal methods

        private static OSInfo Import(ManagementBaseObject system)
        {
            OSInfo osInfo = new OSInfo();
            osInfo.Caption = system["Caption"] as string;
            osInfo.Version = system["Version"] as string;
            osInfo.CSName = system["CSName"] as string;
            // The `as string` cast yields null for a missing or non-string property; the date
            // values stay raw WMI datetime strings and are not parsed.
            osInfo.InstallDate = system["InstallDate"] as string;
            osInfo.LocalDateTime = system["LocalDateTime"] as string;
            osInfo.SerialNumber = system["SerialNumber"] as string;
            return osInfo;
        }

        #endregion
    }
}
