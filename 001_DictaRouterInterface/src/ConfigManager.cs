/*
 * Holds the program's mail, account and update settings and stores them as a plain text file of
 * Name=Value lines at Global.GetConfigFilePath. SaveConfig rewrites the whole file from the
 * properties. LoadConfig reads the file back line by line, splits each line with ParseNameAndValue
 * and matches the lower-cased name against a fixed set of keys. A property whose key is absent or
 * has an empty value keeps what it held before loading. Errors in either method are logged and not
 * rethrown, so the caller cannot tell from the call whether it succeeded.
 */
using System;
using System.IO;
using System.Reflection;

namespace DictaRouterInterface
{
    /// <summary>
    /// Only the properties that SaveConfig writes survive a save and reload; DebugLevel and the
    /// Pass and Address properties exist in memory only.
    /// </summary>
    class ConfigManager
    {
        #region GettersAndSetters
        public int DebugLevel { get; set; }
        public object SMTPPass { get; set; }
        public object IMAPPass { get; set; }
        public object SMTPAddress { get; set;}
        public object IMAPAddress { get; set; }
        public object SMTPName { get; set; }
        public object IMAPName { get; set; }
        public string SMTPHost { get; set; }
        public string SMTPPort { get; set; }
        public object SMTPEncryption { get; set; }
        public string IMAPHost { get; set; }
        public string IMAPPort { get; set; }
        public object IMAPEncryption { get; set; }
        public string EmailPass { get; set; }
        public string EMailAddress { get; set; }
        public string RecipientName { get; set; }
        public string FENBETECCustomerNumber { get; set; }
        public int FENBETECUserNumber { get; set; }
        public string FENBETECUserPassword { get; set; }
        public string LastAboCheck { get; set; }
        public int AutoUpdate { get; set; } = 1;
        public string LastUpdateCheck { get; set; }
        #endregion GettersAndSetters

        /// <summary>
        /// These defaults are set before any LoadConfig, so a file with a non-empty encryption
        /// value replaces them, and a file without one leaves TLS for SMTP and SSL for IMAP.
        /// </summary>
        public ConfigManager()
        {
            SMTPEncryption = "TLS";
            IMAPEncryption = "SSL";
        }

        public void SaveConfig()
        {
            try
            {
                // The false argument truncates an existing file, so each save replaces the whole
                // configuration instead of appending to it.
                using (var outputFile = new StreamWriter(Global.GetConfigFilePath, false))
                {
                    outputFile.WriteLine("EmailPass=" + EmailPass);
                    outputFile.WriteLine("EmailAddress=" + EMailAddress);
                    outputFile.WriteLine("RecipientName=" + RecipientName);
                    // Writes SMTPName when it is set and IMAPName otherwise; when both are null
                    // the line reads "EmailLoginName=", which LoadConfig skips.
                    outputFile.WriteLine("EmailLoginName=" + (SMTPName ?? IMAPName)?.ToString());
                    outputFile.WriteLine("SMTPName=" + (SMTPName != null ? SMTPName.ToString() : null));
                    outputFile.WriteLine("SMTPHost=" + SMTPHost);
                    outputFile.WriteLine("SMTPPort=" + SMTPPort);
                    if (SMTPEncryption != null) outputFile.WriteLine("SMTPEncryption=" + SMTPEncryption.ToString());
                    outputFile.WriteLine("IMAPName=" + (IMAPName != null ? IMAPName.ToString() : null));
                    outputFile.WriteLine("IMAPHost=" + IMAPHost);
                    outputFile.WriteLine("IMAPPort=" + IMAPPort);
                    if (IMAPEncryption != null) outputFile.WriteLine("IMAPEncryption=" + IMAPEncryption.ToString());
                    outputFile.WriteLine("FENBETECCustomerNumber=" + FENBETECCustomerNumber);
                    // Zero or negative user numbers are not written, so loading leaves
                    // FENBETECUserNumber at its default of 0.
                    if (FENBETECUserNumber > 0) outputFile.WriteLine("FENBETECUserNumber=" + FENBETECUserNumber.ToString());
                    outputFile.WriteLine("FENBETECUserPassword=" + FENBETECUserPassword);
                    outputFile.WriteLine("LastAboCheck=" + LastAboCheck);
                    outputFile.WriteLine("AutoUpdate=" + AutoUpdate.ToString());
                    outputFile.WriteLine("LastUpdateCheck=" + LastUpdateCheck);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, "SaveConfig ->  " + ex.Message + " ");
            }
        }

        public void LoadConfig()
        {
            try
            {
                string configFilePath = Global.GetConfigFilePath;

                // A missing file is not treated as an error: every property keeps its current
                // value.
                if (File.Exists(configFilePath))
                {
                    using (StreamReader sr = new StreamReader(configFilePath))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            string name, value;
                            ParseNameAndValue(line, out name, out value);
                            // Lines without '=', or with an empty name or value, are skipped, so
                            // keys that were saved from null properties never overwrite existing
                            // values with empty strings.
                            if (name != "" && value != "")
                            {
                                // Names are compared in lower case, so "SMTPHost" and "smtphost"
                                // are the same key, and unknown names are ignored. SaveConfig
                                // writes EmailLoginName before SMTPName and IMAPName, so a
                                // non-empty SMTPName or IMAPName line later in the file overrides
                                // the shared login name for that protocol. Int32.Parse also throws
                                // on out-of-range values such as AutoUpdate=3000000000.
                                if (name == "emailpass")
                                    EmailPass = value;
                                else if (name == "emailaddress")
                                    EMailAddress = value;
                                else if (name == "recipientname")
                                    RecipientName = value;
                                else if (name == "emailloginname")
                                    IMAPName = SMTPName = value;
                                else if (name == "smtpname")
                                    SMTPName = value;
                                else if (name == "smtphost")
                                    SMTPHost = value;
                                else if (name == "smtpport")
                                    SMTPPort = value;
                                else if (name == "smtpencryption")
                                    SMTPEncryption = value;
                                else if (name == "imapname")
                                    IMAPName = value;
                                else if (name == "imaphost")
                                    IMAPHost = value;
                                else if (name == "imapport")
                                    IMAPPort = value;
                                else if (name == "imapencryption")
                                    IMAPEncryption = value;
                                else if (name == "fenbeteccustomernumber")
                                    FENBETECCustomerNumber = value;
                                else if (name == "fenbetecusernumber" && string.IsNullOrEmpty(value) == false)
                                    FENBETECUserNumber = Int32.Parse(value);
                                else if (name == "fenbetecuserpassword")
                                    FENBETECUserPassword = value;
                                else if (name == "lastabocheck")
                                    LastAboCheck = value;
                                else if (name == "autoupdate")
                                    AutoUpdate = Int32.Parse(value);
                                else if (name == "lastupdatecheck")
                                    LastUpdateCheck = value;
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // A non-numeric FENBETECUserNumber or AutoUpdate throws out of the loop, so lines after
                // it are not applied.
                Logger.Log(Logger.SeverityLevel.Error, "LoadConfig ->  " + ex.Message + " ");
            }
        }

        /// <summary>
        /// Splits on the first '=' only, so a value may itself contain '='; for "SMTPHost = mail=x
        /// " the result is name "smtphost" and value "mail=x". A line with no '=' leaves both
        /// outputs empty.
        /// </summary>
        private void ParseNameAndValue(string nameValuePair, out string name, out string value)
        {
            name = value = string.Empty;
            string[] parts = nameValuePair.Split(new[] { '=' }, 2);
            if (parts.Length < 2)
                return;

            name = parts[0].Trim().ToLower();
            value = parts[1].Trim();
        }

        /// <summary>
        /// Returns false for null, blank text, any integer equal to zero and "false" in any letter
        /// case, and true for everything else. For example, "0" and "False" give false, while "5",
        /// "true" and "yes" give true, because text that is neither a number nor a boolean falls
        /// through to true.
        /// </summary>
        private bool ParseBoolean(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                long result;
                if (!long.TryParse(value, out result) || result != 0)
                {
                    bool bValue;
                    if (!bool.TryParse(value, out bValue) || bValue)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns a bare file name, not a full path, so it resolves against the current working
        /// directory. Path.ChangeExtension replaces everything after the last dot, so an assembly
        /// named "My.App" yields "My.cfg".
        /// </summary>
        private string ConfigFilePath()
        {
            string appName = Assembly.GetEntryAssembly().GetName().Name;
            return Path.ChangeExtension(appName, ".cfg");

        }
    }
}
