/*
 * Looks up the current user's Windows account in the WMI class Win32_UserAccount and turns it into
 * a WinUserInfo whose SID serves as identification. Compile first queries for an exact
 * domain-and-name match. If that finds nothing, it scans all accounts and collects those matching
 * the domain or the name without regard to case, falling back to all accounts. Import converts the
 * matching accounts; one becomes the result and the rest go into ExcessInstances. ToString prints
 * a German report that lists the extra accounts after the main one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security;
using System.Text;
using System.Windows;

namespace RalviDor
{
    public class WinUserInfo : DeviceGroupInfo
    {
        #region Internal constants

        private const string initials = "U";

        #endregion

        #region Properties

        /// <summary>
        /// Domain, die für die Authentisierung verwendet wurde (Lokaler oder AD-Name, wenn Nutzer ein AD-Konto ist).
        /// </summary>
        /// <value>The domain.</value>
        public string Domain { get; private set; }
        
        /// <summary>
        /// Username.
        /// </summary>
        public string Name { get; private set; }

        public string Caption { get; private set; }

        public string SID { get; private set; }

        /// <summary>
        /// Holds the accounts not chosen as the result; null when exactly one account was imported
        /// as the result or when the search found nothing.
        /// </summary>
        public WinUserInfo[] ExcessInstances { get; private set; }

        #region DeviceGroupInfo override

        public override string Initials
        {
            get
            {
                return initials;
            }
        }

        #endregion

        #endregion

        public static WinUserInfo Compile()
        {
            WinUserInfo user = null;
            List<ManagementBaseObject> userAccounts;
            // The same column list is reused for the unfiltered fallback query.
            string select = @"SELECT Domain, Name, Caption, SID FROM Win32_UserAccount";
            // Domain and user name come from the process environment. ToWQLStringLiteral turns
            // them into WQL literals before they are joined into the WHERE clause.
            using (ManagementObjectSearcher wmi = new ManagementObjectSearcher(select + @" WHERE Domain = " + ToWQLStringLiteral(Environment.UserDomainName) + @" AND Name = " + ToWQLStringLiteral(Environment.UserName)))
            {
                using (ManagementObjectCollection userAccountCol = wmi.Get())
                {
                    if (userAccountCol.Count > 0)
                    {
                        userAccounts = new List<ManagementBaseObject>(userAccountCol.Count);
                        userAccounts.AddRange(userAccountCol.Cast<ManagementBaseObject>());
                    }
                    else
                    {
                        using (ManagementObjectSearcher wmi2 = new ManagementObjectSearcher(select))
                        {
                            using (ManagementObjectCollection userAccountCol2 = wmi2.Get())
                            {
                                if (userAccountCol2.Count > 0)
                                {
                                    userAccounts = new List<ManagementBaseObject>(userAccountCol2.Count);
                                    string me = Environment.UserDomainName;
                                    string myself = Environment.UserName;
                                    bool domainHit = false;
                                    foreach (ManagementBaseObject userAccount in userAccountCol2)
                                    {
                                        // A domain match is checked first and sets domainHit, but
                                        // accounts matching only the name are collected too; both
                                        // comparisons ignore case.
                                        if (string.Equals(userAccount["Domain"] as string, me, StringComparison.OrdinalIgnoreCase))
                                        {
                                            domainHit = true;
                                            userAccounts.Add(userAccount);
                                        }
                                        else if (string.Equals(userAccount["Name"] as string, myself, StringComparison.OrdinalIgnoreCase))
                                            userAccounts.Add(userAccount);
                                    }
                                    // If any account shares the domain, the result is an empty
                                    // WinUserInfo and every collected account goes to
                                    // ExcessInstances. If nothing matched, the same happens with
                                    // all accounts. Only when just names matched does user stay
                                    // null, so the first match becomes the result.
                                    if (domainHit) 
                                        user = new WinUserInfo(); 
                                    else if (userAccounts.Count == 0)
                                    {
                                        user = new WinUserInfo();
                                        userAccounts.AddRange(userAccountCol2.Cast<ManagementBaseObject>());
                                    }
                                }
                                else
                                    return new WinUserInfo(); 
                            }
                        }
                    }
                }
            }
            // A list is needed when more accounts exist than will become the result. With user
            // still null the first account is the result, so 3 accounts give 2 extras. With an
            // empty user already set, 2 accounts give 2 extras.
            List<WinUserInfo> excess = userAccounts.Count > (user == null ? 1 : 0) ? new List<WinUserInfo>(userAccounts.Count) : null;
            foreach (ManagementBaseObject _user in userAccounts)
            {
                if (user == null)
                    user = Import(_user);
                else
                    excess.Add(Import(_user));
                _user.Dispose();
            }
            if (excess != null)
                user.ExcessInstances = excess.ToArray();
            // This is set on every path that reaches here, including the empty-result cases from
            // the fallback; only the no-accounts return above skips it.
            user.initialized = true;
            return user;
        }

        #region Overridden methods

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Unlike OSInfo, the number printed counts only the extra accounts, not the total.
            if (ExcessInstances != null)
                sb.Append("! ").Append(ExcessInstances.Length).AppendLine(" weitere UserAccount-Instanzen mit passenden Domänen- und/oder Nutzernamen gefunden!");
            sb.Append(Initials).
                Append(" Windows-Benutzer: ").
                Append(TSN(Caption)).
                Append(" Domäne: \"").
                Append(TSN(Domain)).
                Append("\" Name: \"").
                Append(TSN(Name)).
                AppendLine("\"");
            sb.Append("\tSID: ").
                AppendLine(TSN(SID));
            if (ExcessInstances != null)
                for (int i = 0; i < ExcessInstances.Length; i++)
                {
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
            // The SID alone identifies the user; an empty result object passes a null SID to TSN.
            return TSN(SID);
        }

        #endregion

        #region Private/internal methods

        private static WinUserInfo Import(ManagementBaseObject userAccount)
        {
            WinUserInfo user = new WinUserInfo();
            user.Domain = userAccount["Domain"] as string;
            user.Name = userAccount["Name"] as string;
            user.Caption = userAccount["Caption"] as string;
            // Only the four selected columns are read; the `as string` cast gives null for
            // anything missing.
            user.SID = userAccount["SID"] as string;
            return user;
        }

        #endregion
    }
}
