/*
 * Gathers the static helpers the editor shares: file paths, email checks, a registry lookup, an
 * administrator check, Windows service control, and extraction of text between tags. Config,
 * routes and flag paths come from the running App's RoutesFolderPath and fall back to Utils base
 * paths when it is empty. The static path fields are computed once, when Global is first touched;
 * AboFlagPath goes through GetRoutesDir at that moment, so Application.Current must already be the
 * App instance. Failures are written through Logger and turned into empty strings, false, or -1
 * rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Win32;
using ServiceController = System.ServiceProcess.ServiceController;

namespace DictaRouterInterface
{
    internal static class Global
    {
        #region "EmailHandling"
        public static string ProductFolderName = "DNFlow";
        public static string ProductID = "dnpcp";
        public static string Servicename = "TorsaLioService";
        public static string DNSERVICE = "TorsaLioService";
        public const string NO_ABO = "noabo";

        private const string _fenbetec = "SOFTWARE\\WOW6432Node\\SELVOLIO\\SELVOLIO\\Installation\\";
        private const string _registryName = "SOFTWARE\\WOW6432Node\\Jaldelia\\TorsaLio";

        /// <summary>
        /// Running and Stopped are fixed at 0 and 1, and the rest count on from there: Paused 2,
        /// Stopping 3, Starting 4. GetServiceStatus returns these as ints, plus 5 for any other
        /// state and -1 on error.
        /// </summary>
        public enum ServiceStatus
        {
            Running = 0,
            Stopped = 1,
            Paused,
            Stopping,
            Starting
        }

        private static int _languageFromValreRiaIniFile;

        public static string RoutesFolderPath { get; set; }
        public static string ArgSubscriptionStatus { get; set; }
        public static string ABO_STATUS { get; set; } = string.Empty;

        public static int LanguageFromValreRiaIniFile
        {
            get { return _languageFromValreRiaIniFile; }
            set { _languageFromValreRiaIniFile = value; }
        }

        /// <summary>
        /// Both paths sit in the per-user app data folder and are fixed for the life of the
        /// process; MoveConfigFileFromProgramData reads ArchivedConfigPath.
        /// </summary>
        public static string ArchivedConfigPath = Path.Combine(Utils.GetAppdataFolder, "dnflow.cfg");

        public static string LogPath = Path.Combine(Utils.GetAppdataFolder, "dnfloweditor.log");
        public static string AboFlagPath = Path.Combine(GetRoutesDir, "abostatus.flg");

        public static bool EnableSettingsIcon = false;
        /// <summary>
        /// Get the routes folder path saved in the settings.
        /// </summary>
        public static string GetConfigFilePath
        {
            get
            {
                // A missing Application.Current, for example when no WPF application is running,
                // leaves filePath empty, so the Utils routes base path is used.
                string filePath = string.Empty;
                if (Application.Current != null)
                    filePath = (Application.Current as App).RoutesFolderPath;

                Utils _utils = new Utils();

                if (string.IsNullOrEmpty(filePath))
                {
                    return Path.Combine(_utils.GetRoutesBasePath(), "dnflow.cfg");
                }

                return Path.Combine(filePath, "dnflow.cfg");
            }
        }

        public static string GetRoutesDir
        {
            get
            {
                // Requires Application.Current to be the App instance, because the result is
                // dereferenced without a null check.
                string filePath = (Application.Current as App).RoutesFolderPath;

                Utils _utils = new Utils();
                if (string.IsNullOrEmpty(filePath))
                {
                    return _utils.GetRoutesBasePath();
                }

                return filePath;
                
            }
        }

        public static string GetLogfolder
        {
            get
            {
                Utils _utils = new Utils();
                // The folder is created whenever it is missing, so callers such as Logger can
                // write into it straight away.
                var logFolder = Path.Combine(_utils.GetBasePath(), "_log");

                if (!Directory.Exists(logFolder))
                {
                    Directory.CreateDirectory(logFolder);
                }

                return logFolder;
            }
        }

        public static void MoveConfigFileFromProgramData()
        {
            try
            {
                if (File.Exists(ArchivedConfigPath))
                {
                    // File.Move throws if a config file already exists at the destination; that is
                    // caught below, so the archived file stays in place and only the error is
                    // logged.
                    File.Move(ArchivedConfigPath, GetConfigFilePath);

                    File.Delete(ArchivedConfigPath);
                }

            }
            catch (Exception exception)
            {
                Logger.Log(Logger.SeverityLevel.Error, "MoveConfigFileFromProgramData ->  " + exception.Message + ".");
            }
        }

        public static bool IsValidEmail(string email)
        {
            try
            {
                if (!string.IsNullOrEmpty(email) && (email != "-- Ordnerpfad auswählen --" || email != "-- Choose Directory Path --"))
                {
                    if (email.Contains("@"))
                    {
                        var addr = new MailAddress(email);
                        return addr.Address == email;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// To check that email is valid && Software has email address
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool IsUserEmailAvailableAndValid(string email)
        {
            try
            {
                // The configuration is reloaded on every call, so a newly saved address is seen at
                // once. A null or unparsable email makes MailAddress throw, which returns false.
                ConfigManager _config = new ConfigManager();
                _config.LoadConfig();

                var addr = new MailAddress(email);
                // The stored address must match the input exactly, with case counting, and an
                // empty stored address always gives false.
                return addr.Address == email && (!string.IsNullOrEmpty(_config.EMailAddress) && email == _config.EMailAddress);
            }
            catch
            {
                return false;
            }

        }

        public static string GetKeyValueFromRegistry(string key)
        {
            try
            {
                RegistryKey localMachine = Registry.LocalMachine;
                // Opens the product key under HKEY_LOCAL_MACHINE read-only; when the key is
                // absent, an empty string is returned.
                localMachine = localMachine.OpenSubKey(_registryName);

                if (localMachine != null)
                {
                    // A missing value makes GetValue return null, so ToString throws; the catch
                    // logs it and returns an empty string.
                    string KeyValue = localMachine.GetValue(key).ToString();
                    return localMachine.GetValue(key).ToString();
                }

                return string.Empty;
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.SeverityLevel.Error, "GetKeyValueFromRegistry ->  " + exception.Message + ".");
                return string.Empty;
            }
        }

        public static bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            // Checks the current process token; under UAC, a non-elevated process of an
            // administrator account gets false.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        #endregion
        #region "Dependant Services TorsaLioService & ValreRia"

        public static bool ServiceExists()
        {
            // Enumerates every installed service and compares names without regard to case, so the
            // fixed name matches whatever casing is registered.
            ServiceController oServiceController = ServiceController.GetServices().FirstOrDefault(s => string.Equals(s.ServiceName, "TorsaLioService", StringComparison.OrdinalIgnoreCase));
            return oServiceController != null;
        }

        public static int GetServiceStatus(string servicename)
        {
            try
            {
                ServiceController objserviceController = new ServiceController(servicename);
                // Refresh makes Status reflect the live state rather than a cached value.
                objserviceController.Refresh();

                switch (objserviceController.Status)
                {
                    case ServiceControllerStatus.Running:
                        return (int)ServiceStatus.Running;
                    case ServiceControllerStatus.Stopped:
                        return (int)ServiceStatus.Stopped;
                    case ServiceControllerStatus.Paused:
                        return (int)ServiceStatus.Paused;
                    case ServiceControllerStatus.StopPending:
                        return (int)ServiceStatus.Stopping;
                    case ServiceControllerStatus.StartPending:
                        return (int)ServiceStatus.Starting;
                }

                // Any other state, such as ContinuePending or PausePending, maps to 5; an unknown
                // service name throws and yields -1.
                return 5;
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.SeverityLevel.Error, "GetServiceStatus : " + exception.Message);
                return -1;
            }
        }

        public static void StartService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                int millisec1 = Environment.TickCount;
                int millisec2 = 0;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - millisec2);

                // Start throws if the service is already running. WaitForStatus throws when the
                // timeout passes. Both are only logged, so callers must check GetServiceStatus to
                // learn the outcome.
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.SeverityLevel.Error, "StartService : " + exception.Message);
            }
        }

        public static void StopService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                // Only a running service is stopped; paused or pending services are left as they
                // are.
                if (service.Status != ServiceControllerStatus.Running) return;
                int millisec1 = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.SeverityLevel.Error, "StopService : " + exception.Message);
            }
        }

        #endregion

        #region "XLMReader"

        /// <summary>
        /// Called without an argument, the C# CallerMemberName attribute fills caller with the name
        /// of the calling member.
        /// </summary>
        public static string GetCallerName([CallerMemberName] string caller = null)
        {
            return caller;
        }

        /// <summary>
        /// Each pattern is anchored at both ends. The first two match exactly one character: a
        /// digit, or a digit, "/" or "-". The customer number needs digits, a separator and two
        /// digits, as in "12345/01"; the user number needs digits only.
        /// </summary>
        private static readonly Regex _regexNumberChars = new Regex("^[0-9]$");

        private static readonly Regex _regexCustomerNumberChar = new Regex("^[0-9/-]$");
        private static readonly Regex _regexCustomerNumber = new Regex("^[0-9]+[/-][0-9]{2}$");
        private static readonly Regex _regexUserNumber = new Regex("^[0-9]+$");

        public static string GetXmlElementsTextByTagName(this string data, string iniTagName)
        {
            string dataText = string.Empty;
            string endTag = string.Empty;
            try
            {
                // The tag is passed with its brackets; inserting "/" after the first character
                // turns "<Name>" into "</Name>".
                endTag = iniTagName.Insert(1, "/");

                int Pos1 = data.IndexOf(iniTagName);
                if (Pos1 > -1)
                {
                    Pos1 = Pos1 + iniTagName.Length;
                    int Pos2 = data.IndexOf(endTag);
                    // Uses the first start tag and the first end tag. For "<a><Name>x</Name></a>",
                    // Pos1 is 3 + 6 = 9 and Pos2 is 10, so the result is "x". A missing end tag
                    // makes Pos2 -1, Substring throws, and an empty string comes back.
                    dataText = data.Substring(Pos1, Pos2 - Pos1);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.SeverityLevel.Error, "GetXmlElementsTextByTagName : " + exception.Message);
            }


            return dataText;
        }

        #endregion
    }
}
