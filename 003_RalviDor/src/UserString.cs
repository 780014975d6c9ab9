using System;

namespace RalviDor
{
        /// <summary>
        /// Per-user settings record; Individuell and Registered are stored as ints, and FENBETEC numbers
        /// as strings.
        /// </summary>
        public struct UserString
        {
            public string Path;
            public string File;
            public string OwnEMailAdress;
            public string ShortName;
            public string Group;
            public string Correspondence;
            public DateTime CreationDate;
            public int Individuell;
            public int Registered;
            public int ClipsPerMinute;
            public int ClipsPerDay;
            public string Extension;
            public string Version;
            public string LicenseValue;
            public string Holidyschedule;
            public string FENBETECCustomerNumber;
            public string FENBETECUserNumber;
        }
}
