using System;
using System.IO;
using Microsoft.Win32;

namespace BririTia
{
    internal static class Global
    {
        // The product's registry key, as the TorsaLio Editor reads it (ValreRiaPath); "LastCheck" holds the day of the last update check.
        private const string _registryName = "SOFTWARE\\WOW6432Node\\Jaldelia\\";
        private const string LastCheckValue = "LastCheck";

        public static void TerminateProcess()
        {
            Logger.Log(Logger.SeverityLevel.Info, "BririTia finished.");
            // Every path ends here with exit code 0, so the exit code never tells an update from a
            // skipped or failed one; the log line is written before the process ends.
            Environment.Exit(0);
        }

        public static string GetTempFolder => Path.GetTempPath();

        /// <summary>
        /// Date only, local time, in yyyy-MM-dd, so a stored value marks a day and two checks on
        /// the same day give the same text.
        /// </summary>
        public static string GetCurrentDate => DateTime.Now.ToString("yyyy-MM-dd");

        public static string GetLastCheckRegistryValue(string product)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(_registryName + product))
                {
                    // A missing key, a missing value and a read error all give an empty string.
                    return key?.GetValue(LastCheckValue)?.ToString() ?? string.Empty;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.SeverityLevel.Error, "GetLastCheckRegistryValue -> " + e.Message);
                return string.Empty;
            }
        }

        public static void WriteLastCheckDateToRegistry(string product)
        {
            // CreateSubKey makes the key when it is missing; an exception here, such as missing
            // write access to HKLM, is not caught and reaches the caller.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(_registryName + product))
            {
                key.SetValue(LastCheckValue, GetCurrentDate);
            }
            Logger.Log(Logger.SeverityLevel.Info, "Last check " + GetCurrentDate + " written for " + product + ".");
        }
    }
}
