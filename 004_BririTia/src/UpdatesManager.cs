using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace BririTia
{
    internal class UpdatesManager
    {
        #region Rename
        
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public int wFunc;
            public string pFrom;
            public string pTo;
            public short fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        private const int FO_DELETE = 3;
        private const int FOF_ALLOWUNDO = 0x40;
        private const int FOF_NOCONFIRMATION = 0x0010;
        private const int FO_RENAME = 0x0004;
        #endregion
        private static string productVersionServer = string.Empty;
        private static string archiveFilepath = string.Empty;       
        private static string lockedFilepath { get; set; } = string.Empty;
        private static TimeSpan networkConnectionTimeout = TimeSpan.FromSeconds(30);

        public static void UpdateProduct()
        {
            try
            {
                string destinationTempPath = GetTempZipDataPath();
                DownloadProductUpdates(ProductData.DataUrl, destinationTempPath, networkConnectionTimeout).Wait();
            }
            catch (Exception e)
            {
                Logger.Log(Logger.SeverityLevel.Error, "GetNewVersionFilesFromServer ->  " + e.ToString() + ".");
            }
        }

        public static async Task DownloadProductUpdates(string url, string destinationTempPath, TimeSpan timeout)
        {
            bool finishedDownloading = false;
            try
            {
                Logger.Log(Logger.SeverityLevel.Info, "Proceeding to download " + ProductData.ProgramName + " version " + productVersionServer + " from " + ProductData.DataUrl + " to " + destinationTempPath);
                using (var wcl = new WebClient())
                {
                    wcl.Credentials = CredentialCache.DefaultNetworkCredentials;
                    DateTime? lastReceived = null;
                    wcl.DownloadProgressChanged += (o, e) =>
                    {
                        lastReceived = DateTime.Now;
                        if (e.ProgressPercentage == 100)
                        {
                            finishedDownloading = true;
                        }
                    };
                    // DownloadFileTaskAsync : https://learn.microsoft.com/en-us/dotnet/api/system.net.webclient.downloadfiletaskasync?view=net-7.0
                    Task download = wcl.DownloadFileTaskAsync(url, destinationTempPath);
                    while (lastReceived == null                         // download hasn't started
                        || DateTime.Now - lastReceived < timeout)       // or final download timeout
                    {
                        await Task.WhenAny(new Task[] { Task.Delay(1000), download });
                        if (download.IsCompleted || download.IsCanceled || download.Exception != null)
                            break;
                    }
                    // The 100% progress event is raised on another thread and may arrive after the download has completed.
                    if (download.Status == TaskStatus.RanToCompletion)
                        finishedDownloading = true;
                    if (!download.IsCompleted && download.Exception == null)
                    {
                        wcl.CancelAsync();
                        Logger.Log(Logger.SeverityLevel.Info, "............   Download from " + url + " cancelled  ..................");
                    }
                    if (!download.IsCompleted && download.Exception == null || download.Exception != null)
                    {
                        int fails = 0;
                        while (true)
                            try
                            {
                                System.IO.File.Delete(destinationTempPath);
                                break;
                            }
                            catch
                            {
                                if (++fails == 10)
                                    break;
                                await Task.Delay(1000);
                            }
                    }
                }
            }
            catch (Exception ex) 
            {
                Logger.Log(Logger.SeverityLevel.Error, "DownloadFile -> " + ex.Message);
            }
            finally
            {
                if (finishedDownloading)
                {
                    Logger.Log(Logger.SeverityLevel.Info, "Data from " + url + " successfully downloaded to " + destinationTempPath);
                    if (File.Exists(destinationTempPath) && Path.GetExtension(destinationTempPath) == ".zip")
                    {
                        if (ProductData.Md5Check == 0)
                        {
                            ExtractUpdatesData(destinationTempPath);
                        }
                        else
                        {
                            string serverHash = "NA";
                            serverHash = DownloadMD5File(ProductData.Md5Url);
                            if (VerifyMD5Hash(destinationTempPath, serverHash))
                            {
                                ExtractUpdatesData(destinationTempPath);
                            }
                        }
                    }
                    else
                    {
                        Logger.Log(Logger.SeverityLevel.Info, "Data " + destinationTempPath + " to be unzip does not exists or not in zip format.");
                        Global.TerminateProcess();
                    }
                }
            }
        }

        private static string GetTempZipDataPath() 
        {
            string tempZipdataPath = Path.Combine(Global.GetTempFolder, Path.GetFileName(ProductData.DataUrl));
            CleanTempData(tempZipdataPath);
            return tempZipdataPath;
        }

        private static void CleanTempData(string tempZipdata)
        {
            if (File.Exists(tempZipdata))
            {
                File.Delete(tempZipdata);
            }
        }

        private static void UnZipData(string source, string appdatafolder)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(source)) return;
                Logger.Log(Logger.SeverityLevel.Info, "Proceeding to extract data from " + source + " to " + appdatafolder);
                ExtractData(source, appdatafolder, true);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, "UnZipData -> " + ex.Message);
            }
            // Restarts the TorsaLioService which is stopped to proceed with the updates.
            finally
            {
                if (ProductData.ProgramName == "TorsaLio Editor") ServiceManager.StartService("TorsaLioService");
                if (File.Exists(source))
                {
                    File.Delete(source);
                    Logger.Log(Logger.SeverityLevel.Info, "Zipdata has been deleted from " + source);
                }
                Global.TerminateProcess();
            }
        }
              
        /// <summary>
        /// Extracts all files in the specified zip archive to a directory on the file system. Existing files are overwritten when overwrite is true.
        /// https://learn.microsoft.com/en-us/dotnet/api/system.io.compression.zipfile.extracttodirectory?view=net-7.0#system-io-compression-zipfile-extracttodirectory(system-string-system-string)
        /// </summary>
        /// <param name="archiveFileName"></param>
        /// <param name="destinationDirectoryName"></param>
        /// <param name="overwrite"></param>
        public static void ExtractData(string archiveFileName, string destinationDirectoryName, bool overwrite)
        {
            if (!overwrite)
            {       
                ZipFile.ExtractToDirectory(archiveFileName, destinationDirectoryName);
                Logger.Log(Logger.SeverityLevel.Info, "Extracted data from " + archiveFileName + " successfully to " + destinationDirectoryName);
            }
            else
            {
                Logger.Log(Logger.SeverityLevel.Info, "------------------- Begin to update " + ProductData.ProgramName + " data files ------------------------");
                string baseDirectory = Path.GetFullPath(string.IsNullOrEmpty(destinationDirectoryName) ? "." : destinationDirectoryName);
                if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDirectory += Path.DirectorySeparatorChar;
                }
                using (ZipArchive archive = ZipFile.OpenRead(archiveFileName))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string fileName = Path.Combine(destinationDirectoryName, entry.FullName);
                        string fullFileName = Path.GetFullPath(fileName);
                        if (!fullFileName.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException("Archive entry " + entry.FullName + " resolves outside of " + baseDirectory + ".");
                        }
                        string directoryName = Path.GetDirectoryName(fileName);
                        // create the directories if not exist.
                        if (!Directory.Exists(directoryName) && !string.IsNullOrEmpty(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        // extracts the file.
                        if (!string.IsNullOrWhiteSpace(entry.Name))
                        {
                            entry.ExtractToFile(fileName, true);
                        }
                        Logger.Log(Logger.SeverityLevel.Info, "File " + fileName + " has been updated.");
                    }
                }
                Logger.Log(Logger.SeverityLevel.Info, "------------------- Finished updating " + ProductData.ProgramName + " data files -----------------------");
                WriteLastcheckIntoRegistry();
            }
        }

        private static void ExtractUpdatesData(string destinationTempPath) 
        {          
            string exePath = GetAutoupdaterExeecutablePath;
            FileInfo f = new FileInfo(exePath);

            archiveFilepath = f.DirectoryName + Path.DirectorySeparatorChar + f.Name.Replace(f.Extension, "") + "_old" + f.Extension;

            if (ProductData.ProgramName == "TorsaLio Editor") ServiceManager.StopService("TorsaLioService");
            Rename(exePath, archiveFilepath);
            UnZipData(destinationTempPath, ProductData.ProgramDataFolder);
        }

        #region CheckMd5 
        public static string DownloadMD5File(string downloadURL)
        {
            string newMd5 = "NA";
            try
            {
                WebClient webClient = new WebClient();
                webClient.Encoding = Encoding.UTF8;
                Uri uri = new Uri(downloadURL);
                newMd5 = webClient.DownloadString(uri).Trim();
                Logger.Log(Logger.SeverityLevel.Info, "MD5 value from Server is " + newMd5);
            }
            catch (System.Net.WebException)
            {
                Logger.Log(Logger.SeverityLevel.Error, "Address " + downloadURL + " is not available or unreachable...");
                Global.TerminateProcess();
            }
            catch (Exception e)
            {
                Logger.Log(Logger.SeverityLevel.Error, "Error determining the Internet MD5 hash... " + e.ToString());
                Global.TerminateProcess();
            }
            return newMd5;
        }

        public static bool VerifyMD5Hash(string inputFile, string hash)
        {
            bool bPassOrFail = false;
            using (var md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                using (var stream = File.OpenRead(inputFile))
                {
                    byte[] hashBytes = md5.ComputeHash(stream);
                    for (int i = 0; i < hashBytes.Length; i++)
                    {
                        sb.Append(hashBytes[i].ToString("x2"));
                    }
                }
                StringComparer comparer = StringComparer.OrdinalIgnoreCase;
                if (0 == comparer.Compare(sb.ToString(), hash))
                {
                    Logger.Log(Logger.SeverityLevel.Info, "MD5 hash matches");
                    bPassOrFail = true;
                }
                else
                {
                    Logger.Log(Logger.SeverityLevel.Error, "MD5 does not match > " + sb.ToString() + " < > " + hash + " <");
                    Global.TerminateProcess();
                }

            }

            return bPassOrFail;
        }
        #endregion

        public static void CleanOldAutoupdaterExeFile()
        {
            string tempData = Path.Combine(ProductData.ProgramDataFolder, "BririTia_old.exe");
            if (File.Exists(tempData))
            {
                File.Delete(tempData);
                Logger.Log(Logger.SeverityLevel.Info, tempData + " has been deleted.");
            }
        }
        
        private static void Rename(string source, string destination)
        {
            try
            {
                if (File.Exists(source))
                {
                    SHFILEOPSTRUCT FileOp = new SHFILEOPSTRUCT();
                    FileOp.wFunc = FO_RENAME;
                    FileOp.pFrom = source + '\0' + '\0';
                    FileOp.pTo = destination + '\0' + '\0';
                    FileOp.fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION;
                    SHFileOperation(ref FileOp);
                    Logger.Log(Logger.SeverityLevel.Info, "Renamed file from " + source + " to " + destination + ".");
                }
                else
                {
                    Logger.Log(Logger.SeverityLevel.Info, "Rename : BririTia.exe file not found at " + source);
                }
            }
            catch (Exception e)
            {
                if (ProductData.ProgramName == "TorsaLio Editor") ServiceManager.StartService("TorsaLioService");
                Logger.Log(Logger.SeverityLevel.Error, "Rename -> " + e.ToString());
            }          
        }
               
        private static string[] GetExecutableFiles(string path)
        {
            // Full path names are always returned, so no DirectoryInfo object is needed.
            // References: https://learn.microsoft.com/en-us/dotnet/api/system.io.directory?view=net-7.0
            // https://learn.microsoft.com/en-us/dotnet/api/system.io.directory.getfiles?view=net-7.0#example
            return Directory.GetFiles(path, "*.exe", SearchOption.AllDirectories);
        }

        public static string[] GetFilesAtProgramDataFolder => Directory.GetFiles(ProductData.ProgramDataFolder, "*", SearchOption.AllDirectories);

        public static bool IsAnyProcessRunning()
        {
            string exeType = string.Empty;
            bool bIsAnyActiveProcessRunning = false;
            bool bServiceExists = false;
            if (!string.IsNullOrWhiteSpace(ProductData.ProgramDataFolder))
            {
                foreach (string fullExeFilePath in GetExecutableFiles(ProductData.ProgramDataFolder))
                {
                    exeType = Path.GetFileNameWithoutExtension(fullExeFilePath);
                    if (File.Exists(fullExeFilePath))
                    {
                        if (exeType != "BririTia")
                        {
                            bIsAnyActiveProcessRunning = IsProcessActive(exeType);
                            bServiceExists = ServiceManager.ServiceExists(exeType);
                            if (bIsAnyActiveProcessRunning && !bServiceExists)
                            {
                                ProductData.CurrentActiveProcess = fullExeFilePath;
                                return bIsAnyActiveProcessRunning;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Is Process running
        /// </summary>
        /// <param name="processname"></param>
        /// <returns></returns>
        private static bool IsProcessActive(string processname)
        {
            if (Process.GetProcessesByName(processname).Length == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static bool IsFileLocked
        {
            get
            {
                bool bServiceExists = false;
                string exeType = string.Empty;
                try
                {
                    foreach (string fullFilePath in GetFilesAtProgramDataFolder)
                    {
                        exeType = Path.GetFileNameWithoutExtension(fullFilePath);
                        bServiceExists = ServiceManager.ServiceExists(exeType);
                        if (exeType == "BririTia" || bServiceExists)
                            continue;
                        lockedFilepath = fullFilePath;
                        using (File.Open(fullFilePath, FileMode.Open))
                        {
                        };
                    }
                }
                catch (IOException)
                {
                    // BririTia's own files and service files were skipped, so any lock counts.
                    return true;
                }
                return false;
            }
        }

        public static void ProcessIsRunning()
        {
            Logger.Log(Logger.SeverityLevel.Info, "Process " + ProductData.CurrentActiveProcess + " is running, could not proceed with updates!");
            Global.TerminateProcess();
        }

        public static void CannotAccessFile()
        {
            Logger.Log(Logger.SeverityLevel.Info, "The process cannot access the file " + lockedFilepath + " because it is being used by another process.");
            Global.TerminateProcess();
        }

        public static bool IsUpdatesCheckPerformedToday
        {
            get
            {
                if (ProductData.LastCheck == 1)
                {
                    string productName = string.Empty;
                    if (ProductData.ProgramName == "TorsaLio Editor")
                    {
                        productName = "TorsaLio";
                    }
                    else
                    {
                        productName = ProductData.ProgramName;
                    }
                    return Global.GetLastCheckRegistryValue(productName) == Global.GetCurrentDate;
                }
                // Daily check disabled; check at every run.
                return false;
            }
        }

        /// <summary>
        /// Write last check based on productname variable
        /// </summary>
        public static void ProductIsUptoDate()
        {
            Logger.Log(Logger.SeverityLevel.Info, ProductData.ProgramName + " is up to date.");
            WriteLastcheckIntoRegistry();
            Global.TerminateProcess();
        }

        /// <summary>
        /// Write lastcheck based on productname in the registry
        /// </summary>        
        private static void WriteLastcheckIntoRegistry()
        {
            try
            {
                //Collecting pieces of information for last check registry            
                string productName = string.Empty;
                if (ProductData.ProgramName == "TorsaLio Editor")
                {
                    productName = "TorsaLio";
                }
                else
                {
                    productName = ProductData.ProgramName;
                }

                Global.WriteLastCheckDateToRegistry(productName);
            }
            catch (Exception ex) 
            {
                Logger.Log(Logger.SeverityLevel.Error, "WriteLastcheckIntoRegistry -> " + ex.ToString() + ".");
            }           
        }

        public static void UpdatesCheckPerformedAlready()
        {
            Logger.Log(Logger.SeverityLevel.Info, ProductData.ProgramName + " updates check has been already performed today.");
            Global.TerminateProcess();
        }

        /// <summary>
        /// Get this update process's executable path
        /// </summary>
        public static string GetAutoupdaterExeecutablePath => Path.Combine(ProductData.ProgramDataFolder, "BririTia.exe");
    }
}
