using System;
using System.IO;

namespace BririTia
{
    /// <summary>
    /// The updater's own log, BririTia.log beside the executable. The editor's and the service's loggers
    /// are not shared: each keeps its log file open in its own running process.
    /// </summary>
    internal static class Logger
    {
        public enum SeverityLevel { Info, Warning, Error }

        private static readonly object sync = new object();

        public static void Log(SeverityLevel severity, string message)
        {
            try
            {
                // The lock orders appends only within this process; other processes writing the
                // same file are not covered by it.
                lock (sync)
                {
                    // The file is opened, appended to and closed for every line, so it is never
                    // held open between calls.
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BririTia.log"),
                        $"{DateTime.Now:dd.MM.yyyy HH:mm:ss} [{severity}] {message}{Environment.NewLine}");
                }
            }
            catch (Exception)
            {
                // Logging never stops an update.
            }
        }
    }
}
