using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using DynamicExpresso;
using Microsoft.Win32;

namespace DictaRouter
{
    static class Utils
    {
        // Stands in for a space inside a quoted value while a condition is split into words.
        private const char QuotedSpace = '\uE000';

        /// <summary>
        /// Evaluates the translated rule conditions (C# expressions over strings, numbers, DateTime and DayOfWeek;
        /// names are case-insensitive, as the conditions write the booleans "True" and "False").
        /// </summary>
        internal static class eval
        {
            /// <summary>
            /// One interpreter serves all calls. Referencing DayOfWeek lets the conditions name
            /// values such as DayOfWeek.Monday.
            /// </summary>
            private static readonly Interpreter interpreter = new Interpreter(InterpreterOptions.DefaultCaseInsensitive).Reference(typeof(DayOfWeek));

            internal static object Evaluate(string expression)
            {
                // An expression that does not parse throws here. The result is an object that
                // callers cast.
                return interpreter.Eval(expression);
            }
        }

        /// <summary>
        /// The ValreRia base folder: the "ValreRiaPath" setting of the service's config file, else the ValreRiaPath value
        /// that the TorsaLio Editor reads from HKLM\SOFTWARE\WOW6432Node\Jaldelia\TorsaLio, else the program folder.
        /// </summary>
        internal static string ValreRiaBasePath = ReadValreRiaPath();

        /// <summary>
        /// This runs once, when the type initializes ValreRiaBasePath, so a changed setting or
        /// registry value takes effect only after a restart.
        /// </summary>
        private static string ReadValreRiaPath()
        {
            string path = ConfigurationManager.AppSettings["ValreRiaPath"];
            if (string.IsNullOrEmpty(path))
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Jaldelia\\TorsaLio"))
                    {
                        path = key?.GetValue("ValreRiaPath") as string;
                    }
                }
                catch (Exception)
                {
                    path = null;
                }
            }
            return string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory : path;
        }

        /// <summary>
        /// The folder of the rule files (*.rt active, *.rtp paused), dnflow.cfg and the flag files: <base>\_routes, as
        /// the editor and RalviDor name it.
        /// </summary>
        internal static string GetRoutesFolder => Path.Combine(ValreRiaBasePath, "_routes");

        /// <summary>
        /// The log folder is derived from the fixed base path and is not created here.
        /// </summary>
        internal static string GetLogFolder => Path.Combine(ValreRiaBasePath, "_log");

        internal static string GetMachineName => Environment.MachineName;

        /// <summary>
        /// Dictations made by the mobile apps may carry decomposed umlauts in their names; the rules hold composed ones.
        /// </summary>
        internal static string ConvertCaractersFromApps(string filename)
        {
            // Example: "a" followed by U+0308 (two chars) becomes "ä", U+00E4 (one char), which
            // matches the rule text.
            return filename.Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Hides the spaces inside double-quoted values, so that a split at spaces keeps such a value as one word.
        /// </summary>
        internal static string PreSplitSpaceHandler(string text)
        {
            var result = new StringBuilder(text.Length);
            bool quoted = false;
            foreach (char c in text)
            {
                // Example: in 14$ ist "A B", the space inside the quotes becomes U+E000, so a
                // split at spaces gives three words and "A B" stays whole.
                if (c == '"') quoted = !quoted;
                result.Append(quoted && c == ' ' ? QuotedSpace : c);
            }
            return result.ToString();
        }

        /// <summary>
        /// Gives the words of a split back the spaces that PreSplitSpaceHandler hid.
        /// </summary>
        internal static string[] PostSplitSpaceHandler(string[] words)
        {
            // A U+E000 that was already in the text also comes back as a space.
            return words.Select(w => w.Replace(QuotedSpace, ' ')).ToArray();
        }

        internal static double ConvertMinutesToSeconds(double minutes)
        {
            // Example: 2.5 minutes gives 150 seconds.
            return minutes * 60;
        }

        internal static bool IsPathUncFormat(string path)
        {
            // Both backslash and forward-slash share prefixes count.
            return path.StartsWith(@"\\") || path.StartsWith("//");
        }

        /// <summary>
        /// The drive or share of the target is there.
        /// </summary>
        internal static bool TargetDriveReady(string target)
        {
            try
            {
                // A relative path has an empty root and gives false, and a malformed path throws
                // and also gives false.
                string root = Path.GetPathRoot(target);
                return !string.IsNullOrEmpty(root) && Directory.Exists(root);
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static bool SourceFolderReady(string sourceFolder)
        {
            return Directory.Exists(sourceFolder);
        }

        /// <summary>
        /// The target already holds this file with the same content.
        /// </summary>
        internal static bool FilesMatch(string source, string destination)
        {
            var src = new FileInfo(source);
            var dst = new FileInfo(destination);
            // Lengths are compared first, so files of different size are never read; files of
            // equal size are read whole into memory.
            return src.Exists && dst.Exists && src.Length == dst.Length && File.ReadAllBytes(source).SequenceEqual(File.ReadAllBytes(destination));
        }

        /// <summary>
        /// The target holds another version of this file: it is being worked on there again, so it is not overwritten.
        /// </summary>
        internal static bool IsWiederInBearbeitung(string file, string target)
        {
            // Only the file name is used, looked up directly in the target; any file of that name
            // counts, whatever its content.
            return File.Exists(Path.Combine(target, Path.GetFileName(file)));
        }

        /// <summary>
        /// The target has already finished this dictation: the file is in its "erl" folder.
        /// </summary>
        internal static bool IsErledigt(string file, string targetErl)
        {
            // Only the file name is used, looked up directly in the "erl" folder given.
            return File.Exists(Path.Combine(targetErl, Path.GetFileName(file)));
        }
    }
}
