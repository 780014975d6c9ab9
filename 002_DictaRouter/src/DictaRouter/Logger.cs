/*
 * Writes timestamped log lines to a file in the log folder from one background thread, so callers
 * of the static Log methods only enqueue and return. The first Log call builds the single Logger
 * instance, which may rename an older file to a weekday archive, starts the writer thread and
 * queues a start banner ahead of the caller's message. LogInternal stamps each message when it is
 * queued and signals an AutoResetEvent; the writer empties the whole queue under swLock, flushes,
 * then waits again. The StreamWriter is static and opened lazily, so ArchiveLogFile can close it
 * under the same lock and the next write reopens a fresh file. Shutdown aborts the thread, whose
 * finally block writes what is still queued and closes the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using System.Globalization;

namespace DictaRouter
{
    class Logger
    {
        #region Constants
        private const string LogFilename = "TorsaLio";
        private readonly string LogPath = "";
        private readonly string BaseName = "";
        private const string DotLog = ".log";
        readonly string LogFile = null;
        /// <summary>
        /// Each entry is (formatted timestamp, seven-character severity tag, text); LogInternal
        /// fills it from any thread and only the writer thread drains it.
        /// </summary>
        private readonly ConcurrentQueue<Tuple<string, string, string>> messages;
        private readonly Thread LoggerThread;
        /// <summary>
        /// Static and opened by WriteEntry only when null, so closing it through
        /// DisposeStreamWriter makes the next write reopen LogFile in append mode.
        /// </summary>
        private static StreamWriter sw;
        /// <summary>
        /// Shared by the writer thread's drain-and-flush pass and ArchiveLogFile, so the file is
        /// not moved while a batch is being written.
        /// </summary>
        private static readonly object swLock = new object();
        private readonly bool LogDebugLevel;
        private readonly bool logRotation;
        #endregion

        private Logger (string logPath, string baseName)
        {
            // Copy of the static LogRotation flag taken once; changing the flag after the instance
            // exists has no effect on it.
            logRotation = LogRotation;

            // Prepare Log file
            LogPath = logPath;
            BaseName = baseName;

            if (!Directory.Exists(LogPath))
            {
                Directory.CreateDirectory(LogPath);
            }

            LogFile = Path.Combine(LogPath, BaseName + DotLog);

            messages = new ConcurrentQueue<Tuple<string, string, string>>();

            // Rotation runs before the writer thread starts, and any error from Cleanup is only
            // queued, to be written once the thread runs.
            if (logRotation)
            {
                Cleanup();
            }

            LoggerThread = new Thread(Writer)
            {
                Name = "LoggerWriter",
                Priority = ThreadPriority.AboveNormal
            };
            LoggerThread.Start();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so Cleanup's error path can already
        /// signal this. Several Set calls before one WaitOne collapse into a single wake-up, which
        /// is enough because the writer empties the whole queue each time.
        /// </summary>
        private readonly AutoResetEvent waitHandle = new AutoResetEvent(initialState:false);

        private void Writer()
        {
            // Marks a message that was dequeued but may not have been written when the thread is
            // aborted, so the finally block can write it.
            bool lastmessageNeedsProcessing = false;
            Tuple<string, string, string> message = null;
            try
            {
                while (true)
                {
                    lock (swLock)
                    if (!messages.IsEmpty)
                    {
                        while (!messages.IsEmpty)
                        {
                            if (messages.TryDequeue(out message))
                            {
                                lastmessageNeedsProcessing = true;

                                WriteEntry(message.Item1, message.Item2, message.Item3);
                                message = null;

                                lastmessageNeedsProcessing = false;
                            }
                        }
                        // AutoFlush is off, so this one flush per drained batch is what puts the
                        // lines on disk.
                        sw.Flush();
                    }
                    // If a message is queued after the emptiness check but before this wait, the
                    // event is already set and WaitOne returns at once, so no message is left
                    // waiting.
                    waitHandle.WaitOne();
                }
            }
            catch (Exception ex)
            {
                // Static Log only enqueues this notice; the draining loop in the finally block is
                // what writes it.
                Log(SeverityLevel.Error, $"Thread abort: {ex.Message}");
            }
            finally
            {
                // Log last message: "Thread abort"
                if (lastmessageNeedsProcessing && message != null)
                {
                    WriteEntry(message.Item1, message.Item2, message.Item3);
                }

                // Writes everything still queued, including the abort notice, before the writer is
                // closed.
                while (!messages.IsEmpty)
                {
                    if (messages.TryDequeue(out message))
                    {
                        WriteEntry(message.Item1, message.Item2, message.Item3);
                    }
                }
                // Try to flush, only ones when thread is finished
                DisposeStreamWriter();
            }
        }

        private static void DisposeStreamWriter()
        {
            if (sw != null)
            {
                sw.Close();
                sw.Dispose();
                sw = null;
            }
        }

        /// <summary>
        /// When sw is null it creates a missing file and stamps its creation time with now, the
        /// date Cleanup later compares with today to decide on rotation.
        /// </summary>
        private void WriteEntry(string messageDate, string severity, string message)
        {
            // Prepare StreamWriter
            if (sw == null)
            {
                // File not exists, create it
                if (!File.Exists(LogFile))
                {
                    // Create log and close it
                    File.Create(LogFile).Close();

                    // Set file creation time if it was sucessfully created
                    File.SetCreationTime(LogFile, DateTime.Now);
                }

                // Prepare StreamWriter
                sw = new StreamWriter(LogFile, append: true)
                {
                    AutoFlush = false
                };
            }

            // Write
            if (sw != null)
            {
                // Text is split on '\n'; only the first line gets timestamp and tag, later lines
                // get a blank indent instead, the longer indent when the longer debug timestamps
                // are in use.
                if (message.Contains('\n'))
                {
                    // multiple lines
                    var messages = message.Split('\n');

                    for (int i = 0; i < messages.Length; i++)
                    {
                        if (i == 0)
                        {
                            // first message contains sender timestamp and message
                            sw.WriteLine($"{messageDate} {severity} {messages[i]}");
                        }
                        else
                        {
                            if (LogDebugLevel)
                            {
                                // indent the following messages
                                sw.WriteLine($"                                    {(messages[i])}");
                            }
                            else
                            {
                                sw.WriteLine($"                            {(messages[i])}");
                            }

                        }
                    }
                }
                else
                {
                    // single line message
                    sw.WriteLine($"{messageDate} {severity} {message}");
                }
            }
        }

        private void Cleanup()
        {
            if (File.Exists(LogFile))
            {
                DateTime creationDate = File.GetCreationTime(LogFile);

                // A file created earlier today is kept as is. Example: a file created on a Sunday
                // and found on Monday has DayOfWeek 0, mapped to 7, so it is moved to
                // TorsaLio_7.log, replacing any file of that name.
                if (creationDate.Date != DateTime.Now.Date)
                {
                    try
                    {
                        var weekday = (int)creationDate.DayOfWeek;
                        // DayOfWeek numbers Sunday as 0; mapping it to 7 gives Monday=1 through
                        // Sunday=7, the same numbering GetArchiveLogName produces.
                        if (weekday == 0)
                            weekday = 7;

                        // Rename Logfile to generic weekday file
                        var RenamedLogfile = Path.Combine(LogPath, $"{BaseName}_{weekday}{DotLog}");
                        if (File.Exists(RenamedLogfile))
                        {
                            File.Delete(RenamedLogfile);
                        }
                        File.Move(LogFile, RenamedLogfile);
                    }
                    catch (Exception ex)
                    {
                        // This runs inside the constructor while Instance is still null, so the
                        // line is queued on this instance directly.
                        LogInternal(DictaRouter.Logger.SeverityLevel.Error, $"Fehler beim Sichern der alten Log - Datei: {ex.Message}");
                    }
                }
            }
        }

        internal static void Shutdown()
        {
            if (DictaRouter.Logger.Instance != null)
            {
                // Aborting raises an exception inside Writer, whose catch and finally blocks then
                // write the remaining queue and close the file.
                DictaRouter.Logger.Instance.LoggerThread.Abort();
            }
        }

        internal static void Log(string message)
        {
            Log(SeverityLevel.Info, message);
        }

        internal static void Log(SeverityLevel severity, string message)
        {
            // Logger not valid (thread shut down or not initialized)
            if (Instance == null)
            {
                var logPath = Utils.GetLogFolder;

                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }

                // The base name LogFilename makes the active file TorsaLio.log in the log folder.
                Instance = new DictaRouter.Logger(logPath, LogFilename);


                // Log timestamp and version for assembly currently executing this code
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(myAssembly.Location);

                // Instance is already set, so this nested call skips initialization and queues the
                // banner before the caller's own message; Substring(0, 3) takes the first three
                // characters of Utils.ValreRiaBasePath.
                Log(SeverityLevel.Info, "************************************************************************************\n" +
                    $"{Path.GetFileName(myFileVersionInfo.FileName)}, Version {myFileVersionInfo.FileVersion} gestartet auf Laufwerk {Utils.ValreRiaBasePath.Substring( 0, 3 )} von {Utils.GetMachineName}\n" +
                    $"************************************************************************************");


                // determine assembly that started this process (will be the same as current executing process if we are standalone
                System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();

                // if we where started from another assembly than the current executable -> debug the original caller
                if (entryAssembly != null && entryAssembly != myAssembly)
                {
                    // Only when another assembly started the process are its file name and version
                    // logged as well.
                    myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(entryAssembly.Location);
                    Log(SeverityLevel.Info, $"Started by assembly {Path.GetFileName(myFileVersionInfo.FileName)}, Version {myFileVersionInfo.FileVersion}");
                }
            }

            if (Instance != null)
            {
                Instance.LogInternal(severity, message);
            }
        }

        private void LogInternal(SeverityLevel severity, string message)
        {
            try
            {
                // Every tag is seven characters wide, so message text starts in the same column on
                // each line.
                string sev = "[     ]";
                switch (severity)
                {
                    case SeverityLevel.Info:
                        sev = "[Info] "; break;
                    case SeverityLevel.Warning:
                        sev = "[Warn] "; break;
                    case SeverityLevel.Error:
                        sev = "[Error]"; break;
                    case SeverityLevel.Debug:
                        // Debug messages are dropped before reaching the queue unless
                        // LogDebugLevel is on.
                        if (LogDebugLevel)
                        {
                            sev = "[Dbg]  ";
                        }
                        else
                        {
                            return;
                        }
                        break;

                }

                if (!LogDebugLevel)
                {
                    // The timestamp is taken at enqueue time, so a line keeps the time of the call
                    // even if the writer thread writes it later.
                    messages.Enqueue(Tuple.Create(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), sev, message));
                }
                else
                {
                    messages.Enqueue(Tuple.Create(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fffffff"), sev, message));
                }

                if (waitHandle != null)
                    waitHandle.Set();

            }
            catch (Exception ex)
            {
                Log(DictaRouter.Logger.SeverityLevel.Error, $"Error adding message to logger queue: {ex.Message}");
            }
        }

        //determine the name of a log file for a day of a week -> archiving logFile to for example TorsaLio_1.log if it is Monday
        public static string GetArchiveLogName(DateTime dt)
        {
            System.Globalization.CultureInfo en = new CultureInfo("en-EN");

            // Same Monday=1 to Sunday=7 numbering as Cleanup; for example a Wednesday gives
            // "TorsaLio_3".
            switch (dt.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return $"{DictaRouter.Logger.LogFilename}_1";
                case DayOfWeek.Tuesday:
                    return $"{DictaRouter.Logger.LogFilename}_2";
                case DayOfWeek.Wednesday:
                    return $"{DictaRouter.Logger.LogFilename}_3";
                case DayOfWeek.Thursday:
                    return $"{DictaRouter.Logger.LogFilename}_4";
                case DayOfWeek.Friday:
                    return $"{DictaRouter.Logger.LogFilename}_5";
                case DayOfWeek.Saturday:
                    return $"{DictaRouter.Logger.LogFilename}_6";
                case DayOfWeek.Sunday:
                    return $"{DictaRouter.Logger.LogFilename}_7";
                default:
                    return $"{DictaRouter.Logger.LogFilename}";
            }
        }

        public static void ArchiveLogFile()
        {
            try
            {
                // Built from the same folder and the name LogFilename plus DotLog that the running
                // Logger writes to.
                string logFilename = Path.Combine(Utils.GetLogFolder, "TorsaLio.log");
                // Holding swLock keeps the writer thread out while the writer is closed and the
                // file moved; the next WriteEntry then creates a new file with a fresh creation
                // time.
                lock (swLock)
                if (File.Exists(logFilename))
                {
                    // release the current file
                    Logger.DisposeStreamWriter();

                    // get LastModifiedDate for later comparison
                    FileInfo fileInfo = new FileInfo(logFilename);
                    // The archive name comes from the last write time, whereas Cleanup uses the
                    // creation time.
                    DateTime fileLastModified = fileInfo.LastWriteTime;

                    // build the new target filename
                    string newFileName = logFilename.Replace(fileInfo.Name, Logger.GetArchiveLogName(fileLastModified) + Logger.DotLog);

                    // move file only IF original file is from last week (or longer) and
                    // only if the archive file does NOT already exist (should never happen but if the service was stopped
                    // and started on the same day we would overwrite and lose log info -> better not to do so )
                    if ((DateTime.Now.Date > fileLastModified.Date || !File.Exists(newFileName)))
                    {
                        // The move happens when the log was last written before today or no
                        // archive of that name exists yet; for example, called on Wednesday for a
                        // file last written Tuesday, it replaces TorsaLio_2.log, while a same-day
                        // file whose archive exists stays put.
                        if (File.Exists(newFileName))
                        {
                            // remove old file
                            File.Delete(newFileName);
                        }

                        // rename old log to archive log
                        fileInfo.MoveTo(newFileName);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Log(DictaRouter.Logger.SeverityLevel.Error, "ArchiveLog : " + ex.Message);
            }

        }

        #region Properties
        /// <summary>
        /// Read only when the instance is built, so it has to be set before the first Log call to
        /// take effect.
        /// </summary>
        internal static bool LogRotation { get; set; } = true;
        #endregion

        /// <summary>
        /// Assigned only by the first Log call that finds it null, and never set back to null in
        /// this class.
        /// </summary>
        private static Logger Instance = null;

        /// <summary>
        /// Each level maps to a fixed tag in LogInternal; Debug entries are written only when
        /// LogDebugLevel is on.
        /// </summary>
        internal enum SeverityLevel
        {
            Info = 0,
            Warning = 1,
            Error = 2,
            Debug = 3,
        }
    }
}
