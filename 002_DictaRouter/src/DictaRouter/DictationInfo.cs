/*
 * Parses a file name into numbered fields and decides, from a list of condition strings, whether
 * the file should be transmitted. The constructor splits the name on "@@" and stores each
 * "N$"-prefixed token in the matching D field. It reformats some of those fields through fixDate.
 * NeedsToTransmit folds the condition list into AND-ed entries of OR-ed clauses and calls eval on
 * each. eval normalizes placeholder tokens, substitutes field values and clock or weekday
 * expressions, then passes the text to Utils.eval.Evaluate, either directly or through the
 * Contains, "~~" or audio-length rewriters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace DictaRouter
{
    /// <summary>
    /// Holds the parsed fields of one file and evaluates conditions against them; all fields are
    /// public, so values changed after construction are what eval substitutes.
    /// </summary>
    class DictationInfo
    {
        /// <summary>
        /// Assigned only when the constructor's existence check passes; otherwise it stays null.
        /// </summary>
        public FileInfo fileInfo;

        public int TransmitRetryCount = 0;//this is used to keep track of the retry count

        /// <summary>
        /// Set by the constructor from the extension; eval exposes it through the ENC$ and !ENC$
        /// placeholders as "True" or "False".
        /// </summary>
        public bool Encrypted = false;
        /// <summary>
        /// Defaults to false and is not assigned anywhere in this class.
        /// </summary>
        public bool EraseAudioOnMove = false;

        /// <summary>
        /// Each D field holds the token whose prefix is its number plus "$", e.g. token "9$abc"
        /// gives D9 = "abc"; fields without a matching token stay "", so eval substitutes an empty
        /// quoted string for them.
        /// </summary>
        public string D2 = "";
        public string D3 = "";
        public string D4 = "";
        public string D5 = "";
        public string D6 = "";
        public string D7 = "";
        public string D8 = "";
        public string D9 = "";
        public string D10 = "";
        public string D11 = "";
        public string D12 = "";
        public string D14 = "";
        public string D16 = "";
        public string D17 = "";
        public string D28 = "";
        public string D29 = "";
        public string D30 = "";
        public string D31 = "";
        public string D33 = "";
        public string D34 = "";
        public string D38 = "";
        public string D42 = "";
        public string D91 = "";
        public string D92 = "";
        public string D95 = "";
        public string D98 = "";
        public string D99 = "";
        /// <summary>
        /// Source is not assigned in this class; FullName keeps the path exactly as passed, before
        /// character conversion.
        /// </summary>
        public string Source = "";
        public string FullName = "";

        /// <summary>
        /// Read only by evalEntsprichtFunction, which rewrites each D8_CHAR_SEPERATOR to SLASH and
        /// each D3_CHAR_SEPERATOR to UNDERSCORE in the finished expression.
        /// </summary>
        public string D8_CHAR_SEPERATOR = "²2";
        public string SLASH = "/";
        public string D3_CHAR_SEPERATOR = "²a";
        public string UNDERSCORE = "_";


        public DictationInfo(string filename)
        {
            // Parsing runs only for an existing file or a name containing "#Kontaktanfrage";
            // otherwise every field keeps its default.
            if (File.Exists(filename) || filename.Contains("#Kontaktanfrage"))
            {
                try
                {
                    FullName = filename;
                    fileInfo = new FileInfo(filename);
                    // Comparison is case-insensitive through ToLower, e.g. a name ending in ".ENC"
                    // yields ".enc" and sets Encrypted.
                    if (fileInfo.Extension.ToLower().Replace(".wav.enc", ".enc") == ".enc")//fix to ignore eWav.enc as encrypted audiofile (it is encpryted at client)
                    {
                        Encrypted = true;
                    }

                    // Conversion happens after FullName and fileInfo were set, so those keep the
                    // original characters while token parsing uses the converted name.
                    filename = Utils.ConvertCaractersFromApps(filename);
                    // Tokens are separated by "@@"; a single "@" stays inside a token, and fixDate
                    // later turns it into a space.
                    String[] tokens = Regex.Split(filename, "@@");
                    if (tokens.Length > 0)
                    {
                        // The first token still carries the folder path; removing DirectoryName
                        // and then every separator char leaves just the name part.
                        tokens[0] = tokens[0].Replace(fileInfo.DirectoryName, "");
                        tokens[0] = tokens[0].Replace(Path.DirectorySeparatorChar.ToString(), "");
                    }

                    // Every token is tested against every prefix with independent ifs; no two
                    // prefixes overlap (e.g. "28$x" does not start with "2$"), so a token fills at
                    // most one field and a later token with the same prefix overwrites an earlier
                    // one.
                    foreach (string s in tokens)
                    {
                        if (s.StartsWith("2$"))
                        {
                            // Replace removes every "2$" in the token, not only the prefix, e.g.
                            // "2$a2$b" gives "ab"; the fixDate fields use Remove, which drops only
                            // the prefix.
                            D2 = s.Replace("2$", "");
                        }
                        if (s.StartsWith("3$"))
                        {
                            D3 = s.Replace("3$", "");
                        }
                        if (s.StartsWith("4$"))
                        {
                            // Example: token "4$a-b@c$d" becomes "a-b@c$d" and then "a.b c:d".
                            D4 = fixDate(s.Remove(0, 2));
                        }
                        if (s.StartsWith("5$"))
                        {
                            D5 = s.Replace("5$", "");
                        }
                        if (s.StartsWith("6$"))
                        {
                            // PreProcessAudiolengthCondition later splits D6 on ":", e.g. token
                            // "6$03$20" gives "03:20", which is read as 3 and 20.
                            D6 = fixDate(s.Remove(0, 2));
                        }
                        if (s.StartsWith("7$"))
                        {
                            D7 = fixDate(s.Remove(0, 2));

                        }
                        if (s.StartsWith("8$"))
                        {
                            D8 = s.Replace("8$", "");
                        }
                        if (s.StartsWith("9$"))
                        {
                            D9 = s.Replace("9$", "");
                        }
                        if (s.StartsWith("10$"))
                        {
                            D10 = s.Replace("10$", "");
                        }
                        if (s.StartsWith("11$"))
                        {
                            D11 = s.Replace("11$", "");
                        }
                        if (s.StartsWith("12$"))
                        {
                            D12 = s.Replace("12$", "");
                        }
                        if (s.StartsWith("14$"))
                        {
                            D14 = s.Replace("14$", "");

                        }
                        if (s.StartsWith("16$"))
                        {
                            D16 = s.Replace("16$", "");
                        }

                        if (s.StartsWith("17$"))
                        {
                            D17 = s.Replace("17$", "");
                        }

                        if (s.StartsWith("28$"))
                        {
                            D28 = s.Replace("28$", "");
                        }
                        if (s.StartsWith("29$"))
                        {
                            // The prefix "29$" is three characters long, hence Remove(0, 3).
                            D29 = fixDate(s.Remove(0, 3));
                        }
                        if (s.StartsWith("30$"))
                        {
                            D30 = s.Replace("30$", "");

                        }
                        if (s.StartsWith("31$"))
                        {
                            D31 = s.Replace("31$", "");
                        }
                        if (s.StartsWith("33$"))
                        {
                            D33 = s.Replace("33$", "");
                        }
                        if (s.StartsWith("34$"))
                        {
                            D34 = s.Replace("34$", "");
                        }
                        if (s.StartsWith("38$"))
                        {
                            D38 = s.Replace("38$", "");
                        }
                        if (s.StartsWith("42$"))
                        {
                            D42 = s.Replace("42$", "");
                        }
                        if (s.StartsWith("91$"))
                        {
                            D91 = s.Replace("91$", "");
                        }
                        if (s.StartsWith("92$"))
                        {
                            D92 = s.Replace("92$", "");

                        }
                        if (s.StartsWith("95$"))
                        {
                            D95 = s.Replace("95$", "");
                        }
                        if (s.StartsWith("98$"))
                        {
                            D98 = s.Replace("98$", "");
                        }
                        if (s.StartsWith("99$"))
                        {
                            D99 = s.Replace("99$", "");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After a failure, fields assigned before the exception keep their values and
                    // the rest stay "".
                    Logger.Log(Logger.SeverityLevel.Error, "DictationInfo : " + ex.ToString());
                }


            }
        }

        private string fixDate(string dt)
        {
            // Replaces every "@", "$" and "-" in the string, not only the first.
            return dt.Replace("@", " ").Replace("$", ":").Replace("-", ".");
        }

        //Return TRUE if all Conditions are ok
        public bool NeedsToTransmit(List<string> conditionList)
        {
            // Each entry of this list is ANDed; a "||" glues the following element onto the
            // previous entry, e.g. ["A", "&&", "B", "||", "C"] becomes ["A", "B || C"].
            List<string> reducedConditionList = new List<string>();

            for (int i = 0; i < conditionList.Count; i++)
            {
                if (conditionList[i].ToString().Trim() == "&&")
                {
                    // "&&" elements add nothing because every remaining entry is ANDed anyway.
                    continue;
                }
                else
                {
                    if (conditionList[i].ToString().Trim() == "||")
                    {
                        // A "||" at the end of the list, or one followed by another operator, is
                        // dropped.
                        if (i < conditionList.Count - 1) // ist noch was da?
                        {
                            if (conditionList[i + 1].ToString().Trim() != "||" && conditionList[i + 1].ToString().Trim() != "&&")
                            {
                                if (reducedConditionList.Count > 0)
                                {
                                    // The merged entry is later evaluated as one string, so eval
                                    // sees "B || C" whole; i++ skips the element just consumed.
                                    reducedConditionList[reducedConditionList.Count - 1] += " || " + conditionList[i + 1].ToString().Trim();
                                    i++;
                                }
                                else
                                {
                                    reducedConditionList.Add(conditionList[i + 1].ToString().Trim());
                                }
                            }
                        }

                    }
                    else
                    {
                        reducedConditionList.Add(conditionList[i].Trim());
                    }
                }
            }

            // An empty or operator-only list means no transmission.
            if (reducedConditionList.Count < 1)
                return false;

            for (int i = 0; i < reducedConditionList.Count; i++)
            {
                // Stops at the first false entry; an exception inside eval also counts as false.
                if (!eval(reducedConditionList[i].ToString()))
                {
                    return false; // because && so all have to be true
                }
            }

            return true;//because we checked them all
        }

        private string preProcessConditionString(string condition)
        {
            //IMPORTANT:
            //this function is bugged: when the splitting does not work - wrong results as a consquence:
            // e.g.:      20$ = "TEST$" && ENC$ = "true" 
            //                ^------wrong-----^
            // the CLIENT_NAME@@20$90$TEST$$@@ID@@MODUS@@TRANSCEIVER@@ENCRYPT? is ok cause its a special case


            string[] tok = Utils.PreSplitSpaceHandler(condition.Trim()).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            tok = Utils.PostSplitSpaceHandler(tok);

            // Tokens come from splitting on spaces through Utils.PreSplitSpaceHandler and
            // PostSplitSpaceHandler, and they are rejoined with single spaces; only tokens
            // containing "$" are changed.
            for (int i = 0; i < tok.Length; i++)
            {
                tok[i] = tok[i].Trim();
                if (tok[i].Contains("$"))
                {
                    // e.g. "$enc" becomes "enc$", which is then uppercased to "ENC$" below.
                    if (tok[i].StartsWith("$"))
                        tok[i] = tok[i].Substring(1) + "$";//move the $ to the end
                    // Each pass strips two characters: "x$$$" ends as "x$", while "x$$" ends as
                    // "x" and is then left uncased.
                    while (tok[i].EndsWith("$$"))
                    {
                        tok[i] = tok[i].Substring(0, tok[i].Length - 2);//remove the ending $ as long as there is $$$ found

                    }

                    //its ok to uppercase here because all tokens contain a $ and this is used to replace later on
                    if (tok[i].EndsWith("$"))
                    {
                        // Only tokens ending in "$" are uppercased, so quoted literals keep their
                        // case; the umlaut replacements let e.g. "überfällig$" match
                        // "UEBERFAELLIG$".
                        tok[i] = tok[i].ToUpper();

                        //uppercase only the dollar tokens - special chars must be converted too
                        tok[i] = tok[i].Replace("Ä", "AE");
                        tok[i] = tok[i].Replace("Ö", "OE");
                        tok[i] = tok[i].Replace("Ü", "UE");
                        tok[i] = tok[i].Replace("ß", "SS");
                    }
                }
            }

            return string.Join(" ", tok);
        }

        //Return TRUE if a condition is ok
        public bool eval(string condition)
        {
            // Placeholders are normalized first so that the plain string replacements below find
            // them.
            string safe_cond = preProcessConditionString(condition);

            // Two-digit codes are replaced before one-digit ones; otherwise "2$" would hit the
            // tail of "12$" and leave a stray "1". Example: with D12 = "X", `12$ == "X"` becomes
            // `"X" == "X"`.
            safe_cond = safe_cond.Replace("10$", "\"" + D10 + "\"");
            safe_cond = safe_cond.Replace("11$", "\"" + D11 + "\"");
            safe_cond = safe_cond.Replace("12$", "\"" + D12 + "\"");
            safe_cond = safe_cond.Replace("14$", "\"" + D14 + "\"");
            safe_cond = safe_cond.Replace("16$", "\"" + D16 + "\"");
            safe_cond = safe_cond.Replace("17$", "\"" + D17 + "\"");
            safe_cond = safe_cond.Replace("28$", "\"" + D28 + "\"");
            safe_cond = safe_cond.Replace("29$", "\"" + D29 + "\"");
            safe_cond = safe_cond.Replace("30$", "\"" + D30 + "\"");
            safe_cond = safe_cond.Replace("31$", "\"" + D31 + "\"");
            safe_cond = safe_cond.Replace("33$", "\"" + D33 + "\"");
            safe_cond = safe_cond.Replace("34$", "\"" + D34 + "\"");
            safe_cond = safe_cond.Replace("38$", "\"" + D38 + "\"");
            safe_cond = safe_cond.Replace("42$", "\"" + D42 + "\"");
            safe_cond = safe_cond.Replace("91$", "\"" + D91 + "\"");
            safe_cond = safe_cond.Replace("92$", "\"" + D92 + "\"");
            safe_cond = safe_cond.Replace("95$", "\"" + D95 + "\"");
            safe_cond = safe_cond.Replace("98$", "\"" + D98 + "\"");
            safe_cond = safe_cond.Replace("99$", "\"" + D99 + "\"");
            safe_cond = safe_cond.Replace("2$", "\"" + D2 + "\"");
            safe_cond = safe_cond.Replace("3$", "\"" + D3 + "\"");
            safe_cond = safe_cond.Replace("4$", "\"" + D4 + "\"");
            safe_cond = safe_cond.Replace("5$", "\"" + D5 + "\"");
            safe_cond = safe_cond.Replace("6$", "\"" + D6 + "\"");
            safe_cond = safe_cond.Replace("7$", "\"" + D7 + "\"");
            safe_cond = safe_cond.Replace("8$", "\"" + D8 + "\"");
            safe_cond = safe_cond.Replace("9$", "\"" + D9 + "\"");

            // 4$
            safe_cond = safe_cond.Replace("DATUM$", "DateTime.Now.ToShortDateString()".Replace("\"", ""));
            // WARNUNG$ is true once now plus two days is later than D4, ALARM$ with one day, and
            // UEBERFAELLIG$ once now itself is later than D4.
            safe_cond = safe_cond.Replace("WARNUNG$", "(DateTime.Compare(DateTime.Now.AddDays(2), DateTime.Parse(\"" + D4 + "\")) > 0)");
            safe_cond = safe_cond.Replace("ALARM$", "(DateTime.Compare(DateTime.Now.AddDays(1), DateTime.Parse(\"" + D4 + "\")) > 0)");
            safe_cond = safe_cond.Replace("UEBERFAELLIG$", "(DateTime.Compare(DateTime.Now, DateTime.Parse(\"" + D4 + "\")) > 0)");

            // Clock and weekday placeholders become expressions, so a comparison such as "HEUTE$
            // == MONTAG$" is computed at evaluation time.
            safe_cond = safe_cond.Replace("STUNDE$", "DateTime.Now.Hour");
            safe_cond = safe_cond.Replace("MINUTE$", "DateTime.Now.Minute");
            safe_cond = safe_cond.Replace("HEUTE$", "DateTime.Now.DayOfWeek".Replace("\"", ""));
            safe_cond = safe_cond.Replace("SONNTAG$", "DayOfWeek.Sunday".Replace("\"", ""));
            safe_cond = safe_cond.Replace("MONTAG$", "DayOfWeek.Monday".Replace("\"", ""));
            safe_cond = safe_cond.Replace("DIENSTAG$", "DayOfWeek.Tuesday".Replace("\"", ""));
            safe_cond = safe_cond.Replace("MITTWOCH$", "DayOfWeek.Wednesday".Replace("\"", ""));
            safe_cond = safe_cond.Replace("DONNERSTAG$", "DayOfWeek.Thursday".Replace("\"", ""));
            safe_cond = safe_cond.Replace("FREITAG$", "DayOfWeek.Friday".Replace("\"", ""));
            safe_cond = safe_cond.Replace("SAMSTAG$", "DayOfWeek.Saturday".Replace("\"", ""));
            // ALLE$, ALLES$ and IMMER$ all become True, making the clause unconditional.
            safe_cond = safe_cond.Replace("ALLE$", "True");
            safe_cond = safe_cond.Replace("ALLES$", "True");
            safe_cond = safe_cond.Replace("IMMER$", "True");

            // The negated form is handled first and becomes a single literal, e.g. with Encrypted
            // false, "!ENC$" gives "True".
            safe_cond = safe_cond.Replace("!ENC$", (!(Encrypted)).ToString());
            safe_cond = safe_cond.Replace("ENC$", Encrypted.ToString());

            bool result = false;
            try
            {
                // The choice is made on the rewritten text: ".Contains" wins over "~~", and the
                // audio-length rewrite applies only when neither is present.
                if (safe_cond.Contains(".Contains"))
                {
                    result = evalContainsFunction(safe_cond);
                }
                else if (safe_cond.Contains("~~"))
                {
                    result = evalEntsprichtFunction(safe_cond);
                }
                else
                {
                    if (condition.Contains("6$"))
                    {
                        // Passes the original condition because the duration number must be read
                        // before D fields were substituted.
                        safe_cond = PreProcessAudiolengthCondition(condition, safe_cond);
                    }
                    // The result of Utils.eval.Evaluate is cast to bool; a non-bool result throws,
                    // and the catch turns that into false.
                    result = (bool)(Utils.eval.Evaluate(safe_cond));
                }

            }
            catch (Exception ex)
            {
                // Also logs the rewritten condition, so the substituted values can be inspected.
                Logger.Log(Logger.SeverityLevel.Error, ex.ToString());
                Logger.Log(Logger.SeverityLevel.Info, "Condition from eval Method : " + safe_cond);
                return false;
            }
            return result;
        }

        private string PreProcessAudiolengthCondition(string condition, string s)
        {
            // Expects the condition as `6$ <operator> "N"` with single spaces and D6 in "m:s"
            // form. Trace: D6 "03:20" and `6$ > "5"` give 3 and 20, file total 20 +
            // ConvertMinutesToSeconds(3); the 5 also goes through ConvertMinutesToSeconds, so it
            // is taken as minutes.
            string mode = condition.Split(' ')[0];
            double condition_durationInSeconds = double.Parse(condition.Split(' ')[2].Replace("\"", ""));
            double currentFileDurationInMinutes = double.Parse((this.D6.Split(':')[0]));
            double currentFile_durationInSeconds = double.Parse((this.D6.Split(':')[1]));

            double currentFileDurationInMinutesToSeconds = Utils.ConvertMinutesToSeconds(currentFileDurationInMinutes);
            double conditionDurationInMinutesToSeconds = Utils.ConvertMinutesToSeconds(condition_durationInSeconds);

            double currentFileDurationInSeconds = currentFile_durationInSeconds + currentFileDurationInMinutesToSeconds;


            // Swaps the quoted D6 value that eval inserted for the numeric total, so the
            // comparison is numeric.
            s = s.Replace("\"" + D6 + "\"", string.Format("{0}", currentFileDurationInSeconds));
            // Matches the literal only when it is written the way double.ToString prints it, e.g.
            // "5" but not "5.0".
            s = s.Replace("\"" + condition_durationInSeconds.ToString() + "\"", string.Format("{0}", conditionDurationInMinutesToSeconds));

            return s;
        }

        private bool evalContainsFunction(string s)
        {
            // Uses the same tokenization as preProcessConditionString.
            s = Utils.PreSplitSpaceHandler(s);
            string[] tok = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            tok = Utils.PostSplitSpaceHandler(tok);

            //wandelt "boHAllo" .Contains HALLO ==> "bohallo" .Contains ("hallo")
            for (int i = 0; i < tok.Length - 1; i++)
            {
                // Only the tokens directly beside ".Contains" change; the right operand is
                // lowercased, quoted if needed and parenthesized, so the test is case-insensitive.
                // A trailing ".Contains" is skipped because the loop stops before the last token.
                if (tok[i] == ".Contains")
                {
                    if (i > 0)
                        tok[i - 1] = tok[i - 1].ToLower();

                    s = tok[i + 1].ToLower();

                    if (!s.StartsWith("\""))
                        s = "\"" + s;
                    if (!s.EndsWith("\""))
                        s += "\"";

                    s = "(" + s + ")";

                    tok[i + 1] = s;
                }
            }
            // Rejoining with single spaces leaves a space between ".Contains" and its parenthesis.
            s = string.Join(" ", tok);

            return (bool)(Utils.eval.Evaluate(s));
        }

        private bool evalEntsprichtFunction(string s)
        {
            s = Utils.PreSplitSpaceHandler(s);
            string[] tok = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            tok = Utils.PostSplitSpaceHandler(tok);

            //wandelt d3 ~~ "Pfad/FILE.wav" ==> d3 == "pfad/file.wav"
            //wandelt "Pfad/FILE.wav" ~~ d3 ==> "pfad/file.wav" == d3
            for (int i = 0; i < tok.Length - 1; i++)
            {
                // Each "~~" becomes "==" and both neighbours are lowercased; unlike Contains, the
                // right operand is quoted but not parenthesized.
                if (tok[i].Trim() == "~~")
                {
                    tok[i] = "==";

                    if (i > 0)
                        tok[i - 1] = tok[i - 1].ToLower();

                    s = tok[i + 1].ToLower();

                    if (!s.StartsWith("\""))
                        s = "\"" + s;
                    if (!s.EndsWith("\""))
                        s += "\"";

                    tok[i + 1] = s;
                }
            }
            s = string.Join(" ", tok);

            // The separator rewrite runs after lowercasing and over the whole expression, so both
            // operands are affected; D8_CHAR_SEPERATOR is handled before D3_CHAR_SEPERATOR.
            if (s.Contains(D8_CHAR_SEPERATOR))
            {
                s = s.Replace(D8_CHAR_SEPERATOR, SLASH);
            }

            if (s.Contains(D3_CHAR_SEPERATOR))
            {
                s = s.Replace(D3_CHAR_SEPERATOR, UNDERSCORE);
            }

            return (bool)(Utils.eval.Evaluate(s));
        }
    }
}
