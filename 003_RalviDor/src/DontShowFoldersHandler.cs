using System;
using System.Collections.Generic;
using System.Linq;

namespace RalviDor
{
    /// <summary>
    /// The dictation folders hidden from the tree (ValreRia.ini DontShowFolders). Each folder is kept as
    /// "*lower-case path*", the form BackgroundProcess.GetTreeListOfFolders skips.
    /// </summary>
    internal static class DontShowFoldersHandler
    {
        /// <summary>The stored list as it is now.</summary>
        public static string Entry
        {
            get { return ValreRiaIni.DontShowFolders ?? string.Empty; }
        }

        private static string Token(string path)
        {
            // The stars bound each path, so "c:\a" is not found inside "*c:\ab*".
            return "*" + path.ToLower() + "*";
        }

        /// <summary>True if the folder is hidden in the given list (a value of Entry).</summary>
        public static bool ContainsIn(string path, string entry)
        {
            // entry must not be null; Entry never is.
            return entry.IndexOf(Token(path), StringComparison.Ordinal) != -1;
        }

        public static void Add(string path)
        {
            string entry = Entry;
            if (!ContainsIn(path, entry))
                ValreRiaIni.DontShowFolders = entry + Token(path);
        }

        public static void Remove(string path)
        {
            // Removes every occurrence. A folder that is not in the list leaves it unchanged.
            ValreRiaIni.DontShowFolders = Entry.Replace(Token(path), string.Empty);
        }

        /// <summary>Replaces the list with the given folders.</summary>
        public static void Set(IEnumerable<string> paths)
        {
            // Distinct runs on the lower-case tokens, so paths that differ only in case are stored
            // once.
            ValreRiaIni.DontShowFolders = string.Concat(paths.Select(Token).Distinct());
        }
    }
}
