using System;
using System.IO;
using System.Net;
using System.ServiceProcess;

namespace BririTia
{
    class VersionInfo
    {
        private static string localExecutablePath = string.Empty;

        /// <summary>
        /// Get a specific assembly's version being checked
        /// Returns empty string if unable to download the version information
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string GetProductServerVersion(string filepath)
        {
            string productVersion = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(filepath))
                {
                    Logger.Log(Logger.SeverityLevel.Info, "Checking " + ProductData.ProgramName + " updates availability.");
                    System.Net.WebClient wc = new System.Net.WebClient();
                    productVersion = wc.DownloadString(filepath);
                    if (string.IsNullOrWhiteSpace(productVersion))
                        Logger.Log(Logger.SeverityLevel.Info, ProductData.ProgramName + " version information is not available at " + ProductData.VersionUrl + ".");
                }
                return productVersion;
            }
            catch (System.Net.WebException ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, "WebException : GetProductServerVersion -> : " + ex.Message + ".");
                return productVersion;
            }
            catch (System.Threading.ThreadAbortException abex)
            {
                Logger.Log(Logger.SeverityLevel.Error, "ThreadAbortException : GetProductServerVersion -> " + abex.Message + ".");
                return productVersion;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.SeverityLevel.Error, "GetProductServerVersion -> " + e.ToString() + ".");
                return productVersion;
            }
        }

        public static string GetProductLocalVersion
        {
            get
            {
                localExecutablePath = Path.Combine(ProductData.ProgramDataFolder, ProductData.ProgramName + ".exe");
                if (!File.Exists(localExecutablePath)) 
                {
                    return string.Empty;
                }                    
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(localExecutablePath).FileVersion;
            }
        }

        public static bool IsAnUpdateAvailable
        {
            get 
            {
                string localVersion = GetProductLocalVersion;
                string onlineVersion = GetProductServerVersion(ProductData.VersionUrl);
                if (!string.IsNullOrWhiteSpace(localVersion) && !string.IsNullOrWhiteSpace(onlineVersion))
                {
                    Logger.Log(Logger.SeverityLevel.Info, "Local version is " + localVersion + " and version available at Server is " + onlineVersion + ".");
                    Version lv = new Version(localVersion);
                    Version ov = new Version(onlineVersion);
                    return (ov.CompareTo(lv) > 0);
                }
                else 
                {
                    if (string.IsNullOrWhiteSpace(localVersion))
                        Logger.Log(Logger.SeverityLevel.Error, "Cannot determine local version beacuse local executbale file at " + localExecutablePath + " is not found.");

                    if (string.IsNullOrWhiteSpace(onlineVersion))
                        Logger.Log(Logger.SeverityLevel.Error, "Cannot determine Server version at " + ProductData.VersionUrl + ".");

                    Logger.Log(Logger.SeverityLevel.Warning, "File version info missing, could not proceed with updates!");
                    Global.TerminateProcess();
                    return false;
                }                
            }
        }

        /// <summary>
        /// Check availability of setup file at server
        /// </summary>
        /// <returns></returns>
        public static bool IsProductDataFileAvailableAtServer
        {
            get
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(ProductData.DataUrl);
                    using (var response = (HttpWebResponse)request.GetResponse())
                        return response.StatusDescription == "OK";
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
       
    }
}
