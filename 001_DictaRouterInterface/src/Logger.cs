/*
 * Writes timestamped log lines to a file in the log folder, without blocking the callers. The
 * first Log call creates the single instance, rotates an older log file, and starts a writer
 * thread. Callers only enqueue (date, severity, message) tuples and signal an AutoResetEvent; the
 * writer thread drains the queue, opens the file lazily in append mode, and flushes once per
 * batch. Shutdown enqueues a closing line and aborts the writer, whose finally block writes what
 * is still queued and closes the file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Diagnostics;

namespace DictaRouterInterface
{
    class Logger
    {
        private static Logger Instance = null;

        private const string LogFilename = "dnfloweditor";

        internal static bool LogRotation { get; set; } = true;

        /// <summary>
        /// A copy of the static LogRotation, taken at construction, so changing the property later
        /// has no effect on this instance.
        /// </summary>
        private readonly bool logRotation;
        private readonly string LogPath;
        private readonly string BaseName;
        private const string dotLog = ".log";
        private readonly string LogFile;

        public enum SeverityLevel { Info, Warning, Error, Debug };

        /// <summary>
        /// Filled by any calling thread and emptied only by the writer thread; this queue is the
        /// only hand-off between them.
        /// </summary>
        private readonly ConcurrentQueue<Tuple<string, string, string>> messages;
        private readonly Thread LoggerThread;
        /// <summary>
        /// Opened and used only on the writer thread, through WriteEntry, so no lock is needed
        /// around it.
        /// </summary>
        private StreamWriter sw;
        private readonly bool LogDebugLevel;

        /// <summary>
        /// Auto-reset, so a Set that arrives while the writer is draining makes the next WaitOne
        /// return at once, and no message is left waiting.
        /// </summary>
        readonly AutoResetEvent waitHandle = new AutoResetEvent(false);

        private Logger(string logPath, string baseName)
        {
            logRotation = LogRotation;

            LogPath = logPath;
            BaseName = baseName;

            if (!Directory.Exists(LogPath))
            {
                Directory.CreateDirectory(LogPath);
            }

            LogFile = Path.Combine(LogPath, BaseName + dotLog);

            if (logRotation)
            {
                // Rotation happens only here, so a process that runs past midnight keeps writing
                // to the same file until it restarts.
                Cleanup();
            }

            messages = new ConcurrentQueue<Tuple<string, string, string>>();

            LoggerThread = new Thread(Writer)
            {
                Name = "LoggerWriter",
                Priority = ThreadPriority.AboveNormal
            };
            LoggerThread.Start();
        }

        private void Writer()
        {
            bool retryAndNotDequeue = false;
            Tuple<string, string, string> messageTuple = null;

            try
            {
                while (true)
                {
                    if (!messages.IsEmpty)
                    {
                        while (!messages.IsEmpty)
                        {
                            if (messages.TryDequeue(out messageTuple))
                            {
                                // Marks the dequeued tuple as in flight, so the finally block can
                                // write it again if WriteEntry is interrupted, for example by the
                                // abort from Shutdown.
                                retryAndNotDequeue = true;
                                WriteEntry(messageTuple.Item1, messageTuple.Item2, messageTuple.Item3);
                                messageTuple = null;
                                retryAndNotDequeue = false;
                            }
                        }
                        sw.Flush();
                    }
                    waitHandle.WaitOne();
                }
            }
            catch (Exception)
            {
                // Exit loggerthread
                return;
            }
            finally
            {
                if (retryAndNotDequeue && messageTuple != null)
                {
                    WriteEntry(messageTuple.Item1, messageTuple.Item2, messageTuple.Item3);
                }

                // Writes whatever is still queued, including the "Log closed" line from Shutdown,
                // before the stream is closed.
                while(!messages.IsEmpty)
                {
                    if (messages.TryDequeue(out messageTuple))
                    {
                        WriteEntry(messageTuple.Item1, messageTuple.Item2, messageTuple.Item3);
                    }
                }

                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
            }
        }

        private void WriteEntry(string messageDate, string severity, string message)
        {

            if (sw == null)
            {
                if (!File.Exists(LogFile))
                {
                    File.Create(LogFile).Close();
                    // Stamps the new file with the current time so that Cleanup, on a later start,
                    // dates the file by when it was created.
                    File.SetCreationTime(LogFile, DateTime.Now);
                }

                sw = new StreamWriter(LogFile, true) { AutoFlush = false };
            }

            if (sw != null)
            {
                if (message.Contains('\n'))
                {
                    string[] lines = message.Split('\n');
                    for(int i = 0; i < lines.Length; i++)
                    {
                        if (i == 0)
                        {
                            // Continuation lines are indented to sit under the message text. The
                            // prefix is a 19-character timestamp, a space, the 7-character tag and
                            // a space, giving 28 columns; with LogDebugLevel the 27-character
                            // timestamp gives 36.
                            sw.WriteLine(messageDate + ' ' + severity + ' ' + lines[i]);
                        }
                        else
                        {
                            if (LogDebugLevel)
                            {
                                sw.WriteLine("                                    " + lines[i]);
                            }
                            else
                            {
                                sw.WriteLine("                            " + lines[i]);
                            }
                        }
                    }
                }
                else
                {
                    sw.WriteLine(messageDate + ' ' + severity + ' ' + message);
                }
            }
        }

        private void Cleanup()
        {
            if (File.Exists(LogFile))
            {
                DateTime tCreation = File.GetCreationTime(LogFile);
                if (tCreation.Date != DateTime.Now.Date)
                {
                    try
                    {
                        // use the day of week of the file creation
                        int iExtension = (int)tCreation.DayOfWeek;
                        // DayOfWeek counts Sunday as 0, so it is moved to 7. A file created on a
                        // Wednesday becomes dnfloweditor_3.log, and the slots 1 to 7 keep about
                        // one week of files.
                        if (iExtension == 0) { iExtension = 7; }
                        string sLogExtension = BaseName + "_" + iExtension.ToString() + dotLog;
                        string sNewPath = Path.Combine(LogPath, sLogExtension);
                        // The file from the same weekday a week earlier is deleted first, because
                        // File.Move will not overwrite.
                        if (File.Exists(sNewPath)) { File.Delete(sNewPath); }
                        File.Move(LogFile, sNewPath);
                    }
                    catch (Exception)
                    {
                        // that's bad but doesn't really matter
                    }
                }
            }
        }

        internal static void Shutdown()
        {
            if (Instance != null)
            {                
                Instance.LogInternal(SeverityLevel.Info, "Log closed");
                // The abort ends the WaitOne or the write in progress; the writer's finally block
                // then writes the queued lines, including the one just enqueued, and closes the
                // file.
                Instance.LoggerThread.Abort();
            }
        }

        internal static void Log( string message)
        {
            Log( SeverityLevel.Info, message);
        }

        internal static void Log(SeverityLevel severity, string message)
        {
            // create logger if not exists
            if (Instance == null)
            {
                var logFolder = Global.GetLogfolder;
                if(!Directory.Exists(logFolder))
                {
                    Directory.CreateDirectory(logFolder);
                }

                // Instance is set before the header is logged, so the nested Log calls below go
                // straight to LogInternal instead of creating the logger again.
                Instance = new Logger(logFolder, LogFilename);

                // Startup header of log file with startup of user process, so go in until find the executing application not just any dll
                var assembly = Assembly.GetExecutingAssembly();
                var fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
                Logger.Log(Logger.SeverityLevel.Info, "*********************************************************" + '\n' +
                                                       "Starting " + Path.GetFileName(fvi.FileName) + ", Version " +
                                                       fvi.FileVersion + '\n' +
                                                       "*********************************************************");
                // who started 
                assembly = Assembly.GetEntryAssembly();
                // GetEntryAssembly is null when the process was not started from a managed
                // executable, for example a COM host; then no "Started by" line is written.
                if(assembly != null)
                {
                    if(assembly != Assembly.GetExecutingAssembly())
                    {
                        fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
                        Logger.Log(Logger.SeverityLevel.Info, "Started by assembly " +
                            Path.GetFileName(fvi.FileName) + ", Version " + fvi.FileVersion);
                    }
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
                // Each tag is padded to seven characters so that the message text lines up; the
                // continuation indent in WriteEntry relies on that width.
                string tSeverity = "[     ]";
                switch (severity)
                {
                    case SeverityLevel.Info:
                        tSeverity = "[Info] ";
                        break;
                    case SeverityLevel.Warning:
                        tSeverity = "[Warn] ";
                        break;
                    case SeverityLevel.Error:
                        tSeverity = "[Error]";
                        break;
                    case SeverityLevel.Debug:
                        if (!LogDebugLevel)
                        {
                            return;
                        }
                        tSeverity = "[Dbg]  ";
                        break;
                }

                if(!LogDebugLevel)
                {
                    // The timestamp is taken at enqueue time, so entries keep the caller's time
                    // even when the writer runs later.
                    messages.Enqueue(Tuple.Create(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), tSeverity, message));
                }
                else
                {
                    messages.Enqueue(Tuple.Create(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fffffff"), tSeverity, message));
                }

                // signal writer thread that a new message is waiting to be processed
                if (waitHandle != null)
                {
                    waitHandle.Set();
                }
            }
            catch (Exception)
            {
                // in this case don't do anything
            }
        }
    }
}
