using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RalviDor
{
    /// <summary>
    /// Private-profile ini file ("[section]" lines, "key=value" lines), read and written the way
    /// GetPrivateProfileString/WritePrivateProfileString do it: section and key names match
    /// without regard to case, values are trimmed and lose one pair of enclosing quotes, a bare
    /// file name means the file in the Windows folder. The file is read anew on every call, so
    /// values written by another process are seen at once.
    /// </summary>
    public class Ini
    {
        /// <summary>
        /// One lock shared by all instances and paths makes the read-modify-write in WriteValue
        /// atomic within this process only; other processes writing the file are not held off.
        /// </summary>
        private static readonly object fileLock = new object();

        public string Path { get; }

        public Ini(string path)
        {
            // The path is resolved once, so a later change of the current directory does not move
            // the file.
            Path = FullPath(path);
        }

        public string IniReadValue(string section, string key, string defaultValue, int maxLength)
        {
            return ReadValue(section, key, defaultValue, Path, maxLength);
        }

        public void IniWriteValue(string section, string key, string value)
        {
            WriteValue(section, key, value, Path);
        }

        public void IniDeleteValue(string section, string key)
        {
            WriteValue(section, key, null, Path);
        }

        /// <summary>
        /// Windows caches ini files and this flushes that cache; the file is read anew on every
        /// call here, so there is nothing to flush.
        /// </summary>
        public static void ClearSystemCache()
        {
        }

        /// <summary>
        /// Value of key in section, or defaultValue ("" for null) when the file, the section or
        /// the key is missing. A maxLength above 0 is the buffer size: at most maxLength - 1
        /// characters come back.
        /// </summary>
        public static string ReadValue(string section, string key, string defaultValue, string path, int maxLength)
        {
            string value = defaultValue ?? "";
            string[] lines;
            try
            {
                lines = ReadLines(FullPath(path));
            }
            catch (IOException)
            {
                // An unreadable file counts as missing and yields the default. Exceptions other
                // than IOException, such as denied access, still propagate.
                lines = new string[0];
            }
            int keyLine = FindKey(lines, FindSection(lines, section), key);
            if (keyLine >= 0)
            {
                string line = lines[keyLine];
                // Everything after the first '=' is the value, so values may contain '='. For
                // example "a = b=c" gives "b=c".
                value = line.Substring(line.IndexOf('=') + 1).Trim();
                // One pair of matching quotes is removed: "'x'" gives x, while a value that opens
                // with " and closes with ' is kept as it stands.
                if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                    value = value.Substring(1, value.Length - 2);
            }
            // maxLength counts the terminating character of the buffer: 5 turns "abcdefg" into
            // "abcd". A maxLength of 0 or below means no limit.
            if (maxLength > 0 && value.Length > maxLength - 1)
                value = value.Substring(0, maxLength - 1);
            return value;
        }

        /// <summary>
        /// Sets key in section, adding the section and the file when missing. A null value
        /// deletes the key.
        /// </summary>
        public static void WriteValue(string section, string key, string value, string path)
        {
            path = FullPath(path);
            lock (fileLock)
            {
                List<string> lines = new List<string>(ReadLines(path));
                int sectionLine = FindSection(lines.ToArray(), section);
                int keyLine = FindKey(lines.ToArray(), sectionLine, key);
                if (value == null)
                {
                    if (keyLine < 0)
                        return;
                    // Deleting a key that is not there writes nothing, so no file or directory is
                    // created.
                    lines.RemoveAt(keyLine);
                }
                else if (keyLine >= 0)
                {
                    // The whole line is replaced, so the key's spelling and spacing become those
                    // of the caller.
                    lines[keyLine] = key + "=" + value;
                }
                else if (sectionLine >= 0)
                {
                    // The new key goes after the last non-blank line of the section, so any blank
                    // lines separating it from the next section stay after it.
                    int insertAt = sectionLine + 1;
                    for (int i = sectionLine + 1; i < lines.Count && !IsSectionLine(lines[i]); i++)
                    {
                        if (lines[i].Trim().Length > 0)
                            insertAt = i + 1;
                    }
                    lines.Insert(insertAt, key + "=" + value);
                }
                else
                {
                    // A new section is set off from the previous text by one blank line, unless
                    // the file already ends with a blank line.
                    if (lines.Count > 0 && lines[lines.Count - 1].Trim().Length > 0)
                        lines.Add("");
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                string directory = System.IO.Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                // Written with the same encoding that ReadLines uses, so values read back
                // unchanged.
                File.WriteAllLines(path, lines, Encoding.Default);
            }
        }

        private static string FullPath(string path)
        {
            // Only a bare name goes to the Windows folder. A relative path with a directory is
            // resolved against the current directory.
            if (System.IO.Path.GetFileName(path) == path)
                path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows, Environment.SpecialFolderOption.DoNotVerify), path);
            return System.IO.Path.GetFullPath(path);
        }

        private static string[] ReadLines(string path)
        {
            lock (fileLock)
            {
                return File.Exists(path) ? File.ReadAllLines(path, Encoding.Default) : new string[0];
            }
        }

        private static bool IsSectionLine(string line)
        {
            line = line.Trim();
            // "[]" also counts as a section line, one with an empty name.
            return line.StartsWith("[") && line.IndexOf(']') > 0;
        }

        private static int FindSection(string[] lines, string section)
        {
            // For duplicate sections only the first is searched.
            for (int i = 0; i < lines.Length; i++)
            {
                if (IsSectionLine(lines[i]))
                {
                    string line = lines[i].Trim();
                    string name = line.Substring(1, line.IndexOf(']') - 1).Trim();
                    if (string.Equals(name, section, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }
            return -1;
        }

        private static int FindKey(string[] lines, int sectionLine, string key)
        {
            if (sectionLine < 0)
                return -1;
            // The search stops at the next section line, so a key is found only in its own
            // section, and for duplicate keys the first one wins.
            for (int i = sectionLine + 1; i < lines.Length && !IsSectionLine(lines[i]); i++)
            {
                string line = lines[i].TrimStart();
                int equals = line.IndexOf('=');
                // Lines starting with '=' or ';' are never keys; key names are compared trimmed
                // and without regard to case.
                if (equals > 0 && !line.StartsWith(";") && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
