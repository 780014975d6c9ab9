// The DNFramework's log: levels in ascending verbosity, topic flags, a log file in the folder set by
// SetLogging (DNFramework.log) and an optional echo to the console.
using System;
using System.IO;
using System.Threading;

namespace ValreRia.Core.Device
{
    public static class Logging
    {
        public enum Level { None, Always, Error, Exceptions, Info, Debug, Verbose, Diagnostic, Detailed }

        [Flags]
        public enum Topic { None = 0, Device = 1, Exception = 2, Exc = 4, Info = 8, Error = 16, LED = 32, Unexpected = 64 }

        const string LogFileName = "DNFramework.log";
        static readonly object Sync = new object();
        static string LogPath;
        static Topic Topics;
        static Level FileLevel, ConsoleLevel;

        /// <summary>The level checked last on this thread; Log(string) writes at it.</summary>
        [ThreadStatic] static Level CheckedLevel;

        /// <summary>The most verbose level written anywhere.</summary>
        public static Level LogLevel { get; private set; }

        /// <summary>The level errors and exceptions are written at, None if they are not.</summary>
        public static Level ErrorsLogLevel => (Topics & (Topic.Error | Topic.Exception)) != 0 ? LogLevel : Level.None;

        /// <summary>The level informational exceptions (Topic.Exc) are written at, None if they are not.</summary>
        public static Level WarningsLogLevel => (Topics & Topic.Exc) != 0 ? LogLevel : Level.None;

        public static void SetLogging(string path, Level masterLevel, Topic masterTopics, Level? fileLevel, Level? consoleLevel)
        {
            lock (Sync)
            {
                LogPath = path;
                Topics = masterTopics;
                FileLevel = string.IsNullOrEmpty(path) ? Level.None : Min(fileLevel ?? masterLevel, masterLevel);
                ConsoleLevel = Min(consoleLevel ?? Level.None, masterLevel);
                LogLevel = FileLevel > ConsoleLevel ? FileLevel : ConsoleLevel;
            }
        }

        static Level Min(Level a, Level b) => a < b ? a : b;

        /// <summary>Whether a message of this level and topic is written; remembers the level for <see cref="Log(string)"/>.</summary>
        public static bool Log(Level level, Topic topic)
        {
            CheckedLevel = level;
            return level != Level.None && level <= LogLevel && (topic == Topic.None || (Topics & topic) != 0);
        }

        /// <summary>Writes a message whose level was checked with <see cref="Log(Level, Topic)"/>.</summary>
        public static void Log(string message)
        {
            Write(CheckedLevel == Level.None ? Level.Always : CheckedLevel, message);
        }

        public static void Log(Level level, Topic topic, string message)
        {
            if (Log(level, topic))
                Write(level, message);
        }

        public static void Log(Level level, string message)
        {
            if (level != Level.None && level <= LogLevel)
                Write(level, message);
        }

        /// <summary>Renames a non-empty log file to DNFramework_yyyyMMdd_HHmmss.log; returns the new name, or null.</summary>
        public static string RenameLogFileToArchive()
        {
            lock (Sync)
            {
                if (string.IsNullOrEmpty(LogPath))
                    return null;
                var file = new FileInfo(Path.Combine(LogPath, LogFileName));
                if (!file.Exists || file.Length == 0)
                    return null;
                var archive = Path.Combine(LogPath, "DNFramework_" + file.LastWriteTime.ToString("yyyyMMdd_HHmmss") + ".log");
                if (File.Exists(archive))
                    File.Delete(archive);
                file.MoveTo(archive);
                return archive;
            }
        }

        public static void LogLoggingState(string prefix, string suffix)
        {
            Log(Level.Always, prefix + "log level " + LogLevel + " (file " + FileLevel + ", console " + ConsoleLevel + "), topics " + Topics + suffix);
        }

        static void Write(Level level, string message)
        {
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + (Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString()) + "] " + level + ": " + message;
            lock (Sync)
            {
                if (level <= FileLevel)
                    File.AppendAllText(Path.Combine(LogPath, LogFileName), line + Environment.NewLine);
                if (level <= ConsoleLevel)
                    Console.WriteLine(line);
            }
        }
    }
}
