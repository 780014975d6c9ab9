using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using DictaRouterInterface;
using DictaRouterInterface.Lib;
using Microsoft.Win32;

/// <summary>
/// The editor's helpers: the ValreRia folders (the same places TorsaLioService reads), the rule files, the pick
/// lists from the data files, and the language and popup of the windows.
/// </summary>
public class Utils
{
    /// <summary>
    /// Lookups return this for an unknown key or value, and callers compare against it.
    /// </summary>
    public const string OutOfContext = "outofcontext";
    /// <summary>
    /// Both prefixes are compared case-sensitively, after leading whitespace is trimmed.
    /// </summary>
    private const string BackupPrefix = "backup$";
    private const string MagnetPrefix = "magnet$";

    #region Folders

    /// <summary>
    /// The ValreRia base folder: the appSetting "ValreRiaPath", else the ValreRiaPath value of
    /// HKLM\SOFTWARE\WOW6432Node\Jaldelia\TorsaLio (as TorsaLioService reads it), else the program folder.
    /// </summary>
    public string GetBasePath()
    {
        // A non-empty appSetting wins even when the registry holds a path.
        string path = ConfigurationManager.AppSettings["ValreRiaPath"];
        if (string.IsNullOrEmpty(path))
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Jaldelia\\TorsaLio"))
                {
                    // A missing key yields null through ?., and a value that is not a string
                    // yields null through as; both fall back to the program folder.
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
    /// The folder of the rule files, dnflow.cfg and the flag files: TorsaLioService's routes folder, <base>\_routes,
    /// where RalviDor looks for the rules and the flags.
    /// </summary>
    public string GetRoutesBasePath()
    {
        string routes = Path.Combine(GetBasePath(), "_routes");
        // This creates the folder on each call if it is missing, so callers can write to it at
        // once. Unlike this one, the DN data folder is never created.
        Directory.CreateDirectory(routes);
        return routes;
    }

    /// <summary>
    /// The folder of dnAuthorList.dn, dnTypistList.dn and dnDgnUs.dn.
    /// </summary>
    public string GetDNDataFolder()
    {
        return Path.Combine(GetBasePath(), "_DNData");
    }

    /// <summary>
    /// The folder where the mails of an e-mail source are delivered: the source folder of such a rule.
    /// </summary>
    public string GetUserInboxDir(string email)
    {
        return Path.Combine(GetDNDataFolder(), "EMail", email, "Inbox");
    }

    /// <summary>
    /// The editor's folder under ProgramData, which held dnflow.cfg in former versions.
    /// </summary>
    public static string GetAppdataFolder
    {
        get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DNFlow"); }
    }

    public static string GetFileVersion
    {
        get { return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion; }
    }

    public bool IsPathValid(string path)
    {
        try
        {
            return !string.IsNullOrWhiteSpace(path) && Directory.Exists(path);
        }
        catch (Exception)
        {
            return false;
        }
    }

    #endregion

    #region Rule files

    /// <summary>
    /// The active (*.rt) and paused (*.rtp) rule files of the folder.
    /// </summary>
    public List<string> GetRTFiles(string folder)
    {
        if (!Directory.Exists(folder))
            return new List<string>();
        // The extension check ignores case, so ".RT" and ".Rtp" are kept and ".rtx" is dropped.
        return Directory.GetFiles(folder, "*.rt*")
                        .Where(f => Path.GetExtension(f).ToLower() == ".rt" || Path.GetExtension(f).ToLower() == ".rtp")
                        .ToList();
    }

    public static string GetFilenameWithoutExtension(string path)
    {
        return Path.GetFileNameWithoutExtension(path);
    }

    /// <summary>
    /// Line 0 of the rule file.
    /// </summary>
    public static string GetSourcePath(string rulePath)
    {
        List<string> lines = ReadRuleLines(rulePath);
        // A missing or unreadable file gives an empty list in ReadRuleLines, so this returns ""
        // rather than throwing.
        return lines.Count > 0 ? lines[0].Trim() : string.Empty;
    }

    /// <summary>
    /// Line 1 of the rule file, without its backup$ or magnet$ prefix.
    /// </summary>
    public static string GetTargetPath(string rulePath)
    {
        List<string> lines = ReadRuleLines(rulePath);
        if (lines.Count < 2)
            return string.Empty;
        string target = lines[1].Trim();
        // Only one prefix is removed. Example: "backup$X:\Out" gives "X:\Out", and "BACKUP$X:\Out"
        // stays as it is.
        foreach (string prefix in new[] { BackupPrefix, MagnetPrefix })
        {
            if (target.StartsWith(prefix))
                return target.Substring(prefix.Length).Trim();
        }
        return target;
    }

    public List<string> GetSourceNTargetPaths(List<string> ruleFiles, bool source)
    {
        if (ruleFiles == null)
            return new List<string>();
        // Empty paths are dropped, and paths differing only in case collapse to the first one.
        return ruleFiles.Select(f => source ? GetSourcePath(f) : GetTargetPath(f))
                        .Where(p => !string.IsNullOrEmpty(p))
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .ToList();
    }

    /// <summary>
    /// Source, target and the condition lines, without blank and comment lines (the created/modified tag), as the
    /// editor builds them again on save.
    /// </summary>
    public List<string> GetRuleData(string rulePath)
    {
        List<string> lines = ReadRuleLines(rulePath);
        return lines.Take(2).Concat(lines.Skip(2).Where(l => !IsCommentOrBlank(l))).ToList();
    }

    public bool IsBackup(string targetLine)
    {
        return targetLine != null && targetLine.Trim().StartsWith(BackupPrefix);
    }

    public bool IsMagnet(string targetLine)
    {
        return targetLine != null && targetLine.Trim().StartsWith(MagnetPrefix);
    }

    /// <summary>
    /// The placeholder of each condition line (from line 2 on), as the German editor shows it; " " for an und/oder
    /// line, "outofcontext" for an unknown key.
    /// </summary>
    public List<string> ExtractPlaceholders(List<string> rtdata)
    {
        // There is one entry per condition line. ExtractKeywords and ExtractUserParams walk the
        // same lines, so the three lists line up by index.
        return ConditionLines(rtdata).Select(words =>
        {
            if (IsConnector(words))
                return " ";
            string key = words[0];
            if (Constant.DE_TWO_DOLLAR_KEYPAIRS.ContainsKey(key))
                return Constant.DE_TWO_DOLLAR_KEYPAIRS[key];
            // "Empfänger$" gives "Empfänger"; any other unknown key gives "outofcontext".
            return GetValueByKeyPair(Constant.DE_EMAIL_PLACEHOLDERS_KEYPAIRS, key);
        }).ToList();
    }

    /// <summary>
    /// The keyword of each condition line as written in the file (ist, enthaelt, gleich, und ...); " " when there is none.
    /// </summary>
    public List<string> ExtractKeywords(List<string> rtdata)
    {
        // Example: 14$ enthaelt "Brief an" gives "Titel", "enthaelt" and "Brief an". A lone "und"
        // line gives " ", "und" and " ".
        return ConditionLines(rtdata).Select(words => IsConnector(words) ? words[0] : words.Length > 1 ? words[1] : " ").ToList();
    }

    /// <summary>
    /// The value of each condition line without its double quotes; " " when there is none.
    /// </summary>
    public List<string> ExtractUserParams(List<string> rtdata)
    {
        // The words after the second are joined with single spaces and every double quote is
        // removed, so runs of spaces outside quotes collapse to one.
        return ConditionLines(rtdata).Select(words => !IsConnector(words) && words.Length > 2 ? string.Join(" ", words.Skip(2)).Replace("\"", "") : " ").ToList();
    }

    /// <summary>
    /// Pausing and activating a rule only changes its extension (.rt / .rtp); a missing file is left alone.
    /// </summary>
    public void UpdateRuleStatus(string rulePath, string newExtension)
    {
        string newPath = Path.ChangeExtension(rulePath, newExtension);
        // If a file with the new extension already exists, nothing is moved and no error is
        // raised.
        if (File.Exists(rulePath) && !File.Exists(newPath))
            File.Move(rulePath, newPath);
    }

    public void ModifyRtFile(string rulePath, List<string> lines)
    {
        // This replaces the whole file, tags and comments included.
        File.WriteAllLines(rulePath, lines);
    }

    /// <summary>
    /// Writes a new rule file; an existing file is not overwritten.
    /// </summary>
    public bool CreateRuleFile(string rulePath, List<string> lines)
    {
        try
        {
            // The .rtp twin is checked too, so a paused rule of the same name blocks creating an
            // active one.
            if (File.Exists(rulePath) || File.Exists(Path.ChangeExtension(rulePath, ".rtp")))
                return false;
            File.WriteAllLines(rulePath, lines);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Log(Logger.SeverityLevel.Error, "CreateRuleFile : " + ex.Message);
            return false;
        }
    }

    private static List<string> ReadRuleLines(string rulePath)
    {
        try
        {
            // Any read error becomes an empty list, which callers see as an empty rule.
            return File.ReadAllLines(rulePath).ToList();
        }
        catch (Exception)
        {
            return new List<string>();
        }
    }

    private static bool IsCommentOrBlank(string line)
    {
        string l = line.Trim();
        // Any line whose first letters are "rem", in any case, counts as a comment.
        return l.Length == 0 || l.ToLower().StartsWith("rem") || l.StartsWith(";") || l.StartsWith("#") || l.StartsWith("//");
    }

    private static bool IsConnector(string[] words)
    {
        // A connector is a line of exactly one word, und or oder in any case. "und x" is read as a
        // condition.
        return words.Length == 1 && Constant.DE_AND_OR_KEYPAIR_VALUES.Contains(words[0].ToLower());
    }

    /// <summary>
    /// The condition lines split into words; a double-quoted value with spaces stays one word.
    /// </summary>
    private static IEnumerable<string[]> ConditionLines(List<string> rtdata)
    {
        foreach (string line in rtdata.Skip(2).Where(l => !IsCommentOrBlank(l)))
        {
            var words = new List<string>();
            string word = string.Empty;
            bool quoted = false;
            foreach (char c in line.Trim())
            {
                // The quote character stays in the word. An unclosed quote keeps the rest of the
                // line as one word.
                if (c == '"') quoted = !quoted;
                if (c == ' ' && !quoted)
                {
                    if (word.Length > 0) words.Add(word);
                    word = string.Empty;
                }
                else
                {
                    word += c;
                }
            }
            if (word.Length > 0) words.Add(word);
            yield return words.ToArray();
        }
    }

    #endregion

    #region Pick lists

    public string GetValueByKeyPair(Dictionary<string, string> pairs, string key)
    {
        string value;
        // A null key gives outofcontext instead of the ArgumentNullException TryGetValue would
        // throw.
        return key != null && pairs.TryGetValue(key, out value) ? value : OutOfContext;
    }

    public string GetKeyByValuePair(Dictionary<string, string> pairs, string value)
    {
        // This returns the first pair whose value matches exactly and case-sensitively.
        foreach (KeyValuePair<string, string> pair in pairs)
        {
            if (pair.Value == value)
                return pair.Key;
        }
        return OutOfContext;
    }

    public string SurroundWithDoubleQuotes(string value)
    {
        value = value ?? string.Empty;
        // Examples: abc gives "abc", "abc" stays, null gives "", and a lone " is wrapped to """
        // because it has a length of 1.
        return value.StartsWith("\"") && value.EndsWith("\"") && value.Length > 1 ? value : "\"" + value + "\"";
    }

    /// <summary>
    /// The non-blank lines of a data file of the DN data folder; none when the file is missing.
    /// </summary>
    public List<string> GetDataFromFile(string path)
    {
        if (!File.Exists(path))
            return new List<string>();
        // Lines are trimmed and blank ones dropped; duplicates are kept.
        return File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
    }

    /// <summary>
    /// The recipients an e-mail rule can name: everyone ("Alle" / "All") and the typists of dnTypistList.dn.
    /// </summary>
    public List<string> GetAvailableRecipients()
    {
        // "All" or "Alle" comes first, and a typist named exactly like it is not added a second
        // time.
        var recipients = new List<string> { Global.LanguageFromValreRiaIniFile == 1 ? "All" : "Alle" };
        recipients.AddRange(GetDataFromFile(Path.Combine(GetDNDataFolder(), "dnTypistList.dn")).Where(r => !recipients.Contains(r)));
        return recipients;
    }

    #endregion

    #region Windows

    /// <summary>
    /// The string resources of the language chosen in ValreRia (Global.LanguageFromValreRiaIniFile: 0 German, 1 English).
    /// </summary>
    public static ResourceDictionary GetLanguageDictionary()
    {
        string culture = Global.LanguageFromValreRiaIniFile == 1 ? "en-US" : "de-DE";
        // Setting Source loads the file at once, so a culture without its Strings file fails here.
        return new ResourceDictionary { Source = new Uri("/src/Resources/Lang/Strings." + culture + ".xaml", UriKind.Relative) };
    }

    public void setCurrentLang(Window window)
    {
        ResourceDictionary strings = GetLanguageDictionary();
        // Language sets the culture that bindings in this window use for formatting.
        window.Language = XmlLanguage.GetLanguage(Global.LanguageFromValreRiaIniFile == 1 ? "en-US" : "de-DE");
        // Each call merges another copy, so calling it twice on one window adds the strings twice.
        window.Resources.MergedDictionaries.Add(strings);
    }

    /// <summary>
    /// Shows a message with its OK button only.
    /// </summary>
    public void ActivatePopUp(DialogWindow dw, string message, string title, Brush foregroundcolor, Brush titlecolor)
    {
        // Invoke runs synchronously on the dialog's thread, so worker threads may call this. The
        // dialog is only filled here, not shown.
        dw.Dispatcher.Invoke((Action)(() =>
        {
            dw.btnCancel.Visibility = Visibility.Collapsed;
            dw.btnConfirmOK.Visibility = Visibility.Collapsed;
            dw.btnInfoOK.Visibility = Visibility.Visible;
            dw.lblTitle.Content = title;
            dw.lblTitle.Foreground = titlecolor;
            dw.tb_message.Foreground = foregroundcolor;
            dw.btnInfoOK.Foreground = foregroundcolor;
            // CDATA markers are removed and "\n" becomes a space; "\r" stays.
            dw.tb_message.Text = (message ?? string.Empty).Replace("<![CDATA[", "").Replace("]]>", "").Replace("\n", " ");
        }));
    }

    #endregion
}
