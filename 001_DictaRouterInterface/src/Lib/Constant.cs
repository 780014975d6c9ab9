using System.Collections.Generic;
using System.Linq;

namespace DictaRouterInterface.Lib
{
    /// <summary>
    /// The words of the rule files and what the editor shows for them. Every map goes from the form written to the
    /// rule file (the words TorsaLioService's JobInfo and DictationInfo understand: the N$ fields of the dictation
    /// file names, Heute$/Stunde$/Minute$, the weekday and flag keywords, ist/nicht/gleich/ungleich/ab/bis/enthaelt,
    /// und/oder) to the German or English text of the editor's pick lists.
    /// </summary>
    internal static class Constant
    {
        /// <summary>
        /// DNFLOW_IMPRINT takes this value, so changing the title changes the imprint too.
        /// </summary>
        public const string APP_TITLE = "TorsaLio Editor";

        // The last line of a rule file; TorsaLioService skips lines starting with rem.
        public const string CREATED_TAG = "rem created by ";
        /// <summary>
        /// Both tags start with "rem", which Utils.IsCommentOrBlank also drops when a rule file is
        /// read back.
        /// </summary>
        public const string MODIFIED_TAG = "rem modified by ";
        public const string DNFLOW_IMPRINT = APP_TITLE;

        public const string DN_FLOW_FILENAME_PREFIX = "Jobs_";
        /// <summary>
        /// This pattern also matches .rtp (paused) and any other extension starting with .rt, so
        /// the file list is narrowed to .rt and .rtp afterwards, as GetRTFiles does.
        /// </summary>
        public const string DN_FLOW_FILENAME_SEARCH_PATTERN = "*.rt*";
        /// <summary>
        /// This gives 15 characters: eight date digits, an underscore and six time digits, which
        /// sort as text in time order.
        /// </summary>
        public const string DNFLOW_FILENAME_DATETIME_FORMAT = "yyyyMMdd_HHmmss";

        // File key -> German placeholder. The N$ keys are the fields of the dictation file names.
        public static readonly Dictionary<string, string> DE_TWO_DOLLAR_KEYPAIRS = new Dictionary<string, string>
        {
            { "2$", "Audiostatus" },
            { "3$", "Autor" },
            { "4$", "Fertig" },
            { "5$", "Priorität" },
            { "6$", "Länge" },
            { "8$", "Akte" },
            { "9$", "Spalte 1" },
            { "10$", "Spalte 2" },
            { "11$", "Notiz" },
            { "12$", "Nummer" },
            { "14$", "Titel" },
            { "16$", "Bearbeiter" },
            { "29$", "Bearbeitet" },
            { "91$", "Diktat-ID" },
            { "92$", "BGSR ID" },
            { "Heute$", "Heute" },
            { "Stunde$", "Stunde" },
            { "Minute$", "Minute" },
            { "Alarm$", "Alarm" },
            { "Warnung$", "Warnung" },
            { "Überfällig$", "Überfällig" },
            { "ENC$", "Verschlüsselt" },
            { "!ENC$", "Unverschlüsselt" },
        };

        /// <summary>
        /// This map has the same keys as the German map. Values must stay unique in each map, since
        /// GetKeyByValuePair maps a shown text back to the first key with that value.
        /// </summary>
        public static readonly Dictionary<string, string> EN_TWO_DOLLAR_KEYPAIRS = new Dictionary<string, string>
        {
            { "2$", "Audio status" },
            { "3$", "Author" },
            { "4$", "Finished by" },
            { "5$", "Priority" },
            { "6$", "Length" },
            { "8$", "File reference #" },
            { "9$", "Column 1" },
            { "10$", "Column 2" },
            { "11$", "Note" },
            { "12$", "Number" },
            { "14$", "Title" },
            { "16$", "Typist" },
            { "29$", "Date and time updated" },
            { "91$", "Dictation ID" },
            { "92$", "BGSR ID" },
            { "Heute$", "Today" },
            { "Stunde$", "Hour" },
            { "Minute$", "Minute" },
            { "Alarm$", "Alarm" },
            { "Warnung$", "Warning" },
            { "Überfällig$", "Overdue" },
            { "ENC$", "Encrypted" },
            { "!ENC$", "Unencrypted" },
        };

        // The recipient of an e-mail source; TorsaLioService reads Empfänger$ as field 16$.
        public static readonly Dictionary<string, string> DE_EMAIL_PLACEHOLDERS_KEYPAIRS = new Dictionary<string, string> { { "Empfänger$", "Empfänger" } };
        public static readonly Dictionary<string, string> EN_EMAIL_PLACEHOLDERS_KEYPAIRS = new Dictionary<string, string> { { "Empfänger$", "Recipient" } };

        /// <summary>
        /// The keys are the digits written to the rule file; the values are only shown.
        /// </summary>
        public static readonly Dictionary<string, string> DE_PRIORITY_KEYPAIRS = new Dictionary<string, string> { { "0", "Normal" }, { "1", "Hoch" }, { "2", "Sehr hoch" } };
        public static readonly Dictionary<string, string> EN_PRIORITY_KEYPAIRS = new Dictionary<string, string> { { "0", "Normal" }, { "1", "High" }, { "2", "Very high" } };

        public static readonly Dictionary<string, string> DE_WEEKDAYS_KEYPAIRS = new Dictionary<string, string>
        {
            { "MONTAG$", "Montag" }, { "DIENSTAG$", "Dienstag" }, { "MITTWOCH$", "Mittwoch" }, { "DONNERSTAG$", "Donnerstag" },
            { "FREITAG$", "Freitag" }, { "SAMSTAG$", "Samstag" }, { "SONNTAG$", "Sonntag" },
        };
        public static readonly Dictionary<string, string> EN_WEEKDAYS_KEYPAIRS = new Dictionary<string, string>
        {
            { "MONTAG$", "Monday" }, { "DIENSTAG$", "Tuesday" }, { "MITTWOCH$", "Wednesday" }, { "DONNERSTAG$", "Thursday" },
            { "FREITAG$", "Friday" }, { "SAMSTAG$", "Saturday" }, { "SONNTAG$", "Sunday" },
        };

        // Weekday, hour and minute compare as values, so the file takes gleich/ungleich (==, !=), not ist (text compare).
        public static readonly Dictionary<string, string> DE_EQUALS_KEYPAIR = new Dictionary<string, string> { { "gleich", "ist" }, { "ungleich", "nicht" }, { "ab", "ab" }, { "bis", "bis" } };
        /// <summary>
        /// In English both gleich and ist show as "is", so only the map used tells which file word
        /// a shown "is" stands for.
        /// </summary>
        public static readonly Dictionary<string, string> EN_EQUALS_KEYPAIR = new Dictionary<string, string> { { "gleich", "is" }, { "ungleich", "is not" }, { "ab", "from" }, { "bis", "until" } };

        // The status field 2$: "x" is a dictation not yet speech recognized, "mai" one that came by mail.
        public static readonly Dictionary<string, string> DE_AUDIO_STATUS_ASSOCIATED_KEYPAIRS = new Dictionary<string, string> { { "x", "Nicht spracherkannt" }, { "wav", "Diktat" }, { "stop", "Angehalten" } };
        public static readonly Dictionary<string, string> EN_AUDIO_STATUS_ASSOCIATED_KEYPAIRS = new Dictionary<string, string> { { "x", "Not speech recognized" }, { "wav", "Dictation" }, { "stop", "Stopped" } };
        /// <summary>
        /// Its value equals the one for "x" above. Kept in its own map, a reverse lookup by the
        /// shown text finds a single key in either map.
        /// </summary>
        public static readonly Dictionary<string, string> DE_AUDIO_STATUS_ASSOCIATED_MAIL_FLAG_KEYPAIRS = new Dictionary<string, string> { { "mai", "Nicht spracherkannt" } };
        public static readonly Dictionary<string, string> EN_AUDIO_STATUS_ASSOCIATED_MAIL_FLAG_KEYPAIRS = new Dictionary<string, string> { { "mai", "Not speech recognized" } };

        // File keyword -> English keyword.
        public static readonly Dictionary<string, string> EN_ALL_CONDITIONAL_KEYPAIRS = new Dictionary<string, string>
        {
            { "ist", "is" }, { "nicht", "is not" }, { "enthaelt", "contains" }, { "ab", "from" }, { "bis", "until" },
            { "gleich", "is" }, { "ungleich", "is not" }, { "und", "and" }, { "oder", "or" },
        };
        /// <summary>
        /// In EN_ALL_CONDITIONAL_KEYPAIRS "is" stands for both ist and gleich, and "is not" for
        /// both nicht and ungleich. A reverse lookup there cannot tell them apart; the narrower
        /// maps here hold one meaning each.
        /// </summary>
        public static readonly Dictionary<string, string> EN_CONDITIONAL_KEYPAIRS = new Dictionary<string, string> { { "ist", "is" }, { "nicht", "is not" } };
        public static readonly Dictionary<string, string> EN_AUTHOR_KEYWORDS_KEYPAIRS = new Dictionary<string, string> { { "ist", "is" }, { "nicht", "is not" } };
        public static readonly Dictionary<string, string> EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS = new Dictionary<string, string> { { "ist", "is" }, { "nicht", "is not" } };
        public static readonly Dictionary<string, string> EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS = new Dictionary<string, string> { { "ist", "is" }, { "ab", "from" }, { "bis", "until" } };
        /// <summary>
        /// Unlike the other maps, the keys here are English display texts, not file words.
        /// </summary>
        public static readonly Dictionary<string, string> EN_ASSOCIATED_PLACEHOLDERS_KEYPAIRS = new Dictionary<string, string> { { "Priority", "Priority" }, { "Today", "Today" } };

        // Placeholders written as a bare key, without keyword and value.
        public static readonly List<string> DE_SPECIAL_PLACEHOLDERS_CHECKLIST = new List<string> { "Alarm", "Warnung", "Überfällig", "Verschlüsselt", "Unverschlüsselt" };
        public static readonly List<string> EN_SPECIAL_PLACEHOLDERS_CHECKLIST = new List<string> { "Alarm", "Warning", "Overdue", "Encrypted", "Unencrypted" };
        /// <summary>
        /// This is the checklist plus the e-mail recipient "Empfänger".
        /// </summary>
        public static readonly List<string> DE_SPECIAL_PLACEHOLDERS = DE_SPECIAL_PLACEHOLDERS_CHECKLIST.Concat(new[] { "Empfänger" }).ToList();

        /// <summary>
        /// This holds every placeholder, including the flag ones (Alarm to Unverschlüsselt) and
        /// Heute, Stunde and Minute.
        /// </summary>
        public static readonly List<string> DE_DICTAINFO_PLACEHOLDERS = DE_TWO_DOLLAR_KEYPAIRS.Values.ToList();
        public static readonly List<string> EN_DICTAINFO_PLACEHOLDERS = EN_TWO_DOLLAR_KEYPAIRS.Values.ToList();

        // An e-mail rule has no time conditions.
        public static readonly List<string> DE_UNWANTED_PLACEHOLDERS_FOR_EMAIL = new List<string> { "Heute", "Stunde", "Minute" };
        public static readonly List<string> EN_UNWANTED_PLACEHOLDERS_FOR_EMAIL = new List<string> { "Today", "Hour", "Minute" };
        /// <summary>
        /// Example: "Empfänger", then the 23 dictation placeholders without Heute, Stunde and
        /// Minute, gives 1 + 20 = 21 entries. Except is a set difference, so it would also drop
        /// repeated values.
        /// </summary>
        public static readonly List<string> DE_EMAIL_PLACEHOLDERS_VALUES = DE_EMAIL_PLACEHOLDERS_KEYPAIRS.Values.Concat(DE_DICTAINFO_PLACEHOLDERS.Except(DE_UNWANTED_PLACEHOLDERS_FOR_EMAIL)).ToList();
        public static readonly List<string> EN_EMAIL_PLACEHOLDERS_VALUES = EN_EMAIL_PLACEHOLDERS_KEYPAIRS.Values.Concat(EN_DICTAINFO_PLACEHOLDERS.Except(EN_UNWANTED_PLACEHOLDERS_FOR_EMAIL)).ToList();

        // The keyword pick lists, as shown.
        public static readonly List<string> DE_ALL_CONDITIONAL_KEYPAIR_VALUES = new List<string> { "ist", "nicht", "enthält", "ab", "bis" };
        public static readonly List<string> EN_ALL_CONDITIONAL_KEYPAIR_VALUES = new List<string> { "is", "is not", "contains", "from", "until" };
        public static readonly List<string> DE_CONDITIONAL_KEYPAIRS_VALUES = new List<string> { "ist", "nicht" };
        public static readonly List<string> EN_CONDITIONAL_KEYPAIRS_VALUES = EN_CONDITIONAL_KEYPAIRS.Values.ToList();
        public static readonly List<string> DE_AND_OR_KEYPAIR_VALUES = new List<string> { "und", "oder" };
        public static readonly List<string> EN_AND_OR_KEYPAIR_VALUES = new List<string> { "and", "or" };
        public static readonly List<string> DE_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES = new List<string> { "ist", "nicht" };
        public static readonly List<string> EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS_VALUES = EN_AUDIO_PRIO_TODAY_KEYWORDS_KEYPAIRS.Values.ToList();
        public static readonly List<string> DE_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES = new List<string> { "ist", "ab", "bis" };
        public static readonly List<string> EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS_VALUES = EN_DONE_LENGTH_HOUR_MIN_KEYWORDS_KEYPAIRS.Values.ToList();
        /// <summary>
        /// The edited date and time only takes a range, never an exact match.
        /// </summary>
        public static readonly List<string> DE_EDITED_DATETIME_KEYPAIRS_VALUES = new List<string> { "ab", "bis" };
        public static readonly List<string> EN_EDITED_DATETIME_KEYPAIRS_VALUES = new List<string> { "from", "until" };
        /// <summary>
        /// These show "ist", "nicht", "ab" and "bis", which DE_EQUALS_KEYPAIR maps back to gleich,
        /// ungleich, ab and bis.
        /// </summary>
        public static readonly List<string> DE_EQUALS_KEYPAIR_VALUES = DE_EQUALS_KEYPAIR.Values.ToList();
        public static readonly List<string> EN_EQUALS_KEYPAIR_VALUES = EN_EQUALS_KEYPAIR.Values.ToList();

        // The value pick lists, as shown.
        public static readonly List<string> DE_ASSOCIATED_PLACEHOLDERS_KEYPAIR_VALUES = new List<string> { "Priorität", "Heute" };
        public static readonly List<string> EN_ASSOCIATED_PLACEHOLDERS_KEYPAIR_VALUES = EN_ASSOCIATED_PLACEHOLDERS_KEYPAIRS.Values.ToList();
        public static readonly List<string> DE_PRIORITY_KEYPAIR_VALUES = DE_PRIORITY_KEYPAIRS.Values.ToList();
        public static readonly List<string> EN_PRIORITY_KEYPAIR_VALUES = EN_PRIORITY_KEYPAIRS.Values.ToList();
        public static readonly List<string> DE_WEEKDAYS_KEYPAIR_VALUES = DE_WEEKDAYS_KEYPAIRS.Values.ToList();
        public static readonly List<string> EN_WEEKDAYS_KEYPAIR_VALUES = EN_WEEKDAYS_KEYPAIRS.Values.ToList();
        public static readonly List<string> DE_AUDIO_STATUS_ASSOCIATED_KEYPAIR_VALUES = DE_AUDIO_STATUS_ASSOCIATED_KEYPAIRS.Values.ToList();
        public static readonly List<string> EN_AUDIO_STATUS_ASSOCIATED_KEYPAIR_VALUES = EN_AUDIO_STATUS_ASSOCIATED_KEYPAIRS.Values.ToList();

        /// <summary>
        /// These are written without leading zeros: "0" to "23" here and "0" to "59" below, 24 and
        /// 60 entries.
        /// </summary>
        public static readonly List<string> TIME_HOURLY = Enumerable.Range(0, 24).Select(h => h.ToString()).ToList();
        public static readonly List<string> TIME_MINS = Enumerable.Range(0, 60).Select(m => m.ToString()).ToList();
    }
}
