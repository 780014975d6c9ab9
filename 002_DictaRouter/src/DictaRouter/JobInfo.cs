using System;
using System.Collections.Generic;
using System.Linq;

namespace DictaRouter
{
    /// <summary>
    /// Holds one routing rule: source and target folder plus its conditions, rewritten from the
    /// German rule words into comparison expressions.
    /// </summary>
    class JobInfo
    {
        /// <summary>
        /// The RTNAME$ substitution below reads the route file name given here; setting
        /// RouteFileName later has no effect on Conditions.
        /// </summary>
        public JobInfo( string source, string target, List<string> conditions, string routeFileName = "" )
        {
            RouteFileName = routeFileName;
            // Each input line yields at most one entry in Conditions; blank lines and comment
            // lines (rem, ;, #, //) are dropped, so Conditions.Count can be smaller than
            // conditions.Count.
            foreach( string cond in conditions )
            {
                // condition format for Empfänger$:
                //      EMPFÄNGER$(0) =,<>,ist "StringOLD"

                // conditions containing Empfänger$ have to be prepared for the way the files will be checked

                if( cond.Trim().StartsWith("Empfänger$") && conditions.Count == 1)
                {
                    // Empfänger settings can be assumed to be like "Empfänger$  ist "!!blabla" -> since it is the only condition
                    // so we translate to the recipient position 16$

                    Conditions.Add( string.Join( " ", Utils.PostSplitSpaceHandler( Utils.PreSplitSpaceHandler( cond.Replace( "Empfänger$", "16$" ) ).Split( ' ' ) ).Select( w => w == "ist" ? "~~" : w ) ) );
                }
                else if( (cond.Trim().StartsWith( "Empfänger$" ) || cond.Trim().StartsWith( "Empfaenger$" )) && conditions.Count > 1 )
                {
                    // ensure same whitespace around operators
                    string conditionstring = cond.Replace( "  ", " " ).Trim();

                    // Utils.PreSplitSpaceHandler and Utils.PostSplitSpaceHandler are used as a
                    // pair around every split on spaces in this class, keeping the same word
                    // boundaries in all three branches.
                    conditionstring = Utils.PreSplitSpaceHandler( conditionstring );

                    string[] words = conditionstring.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );

                    words = Utils.PostSplitSpaceHandler( words );

                    for( int i = 0; i < words.Length; i++ )
                    {
                        // Only ODER and the standalone word "ist" are mapped in this branch; UND, = and <> stay as written,
                        // unlike the general branch below.
                        if( words[i].ToUpper() == "ODER" )
                            words[i] = "||";        // special condition...
                        if( words[i] == "ist" )
                            words[i] = "~~";
                    }

                    conditionstring = string.Join( " ", words );
                    // A line holding only a connector is padded with spaces so it stays separated
                    // when the conditions are joined.
                    if( conditionstring == "&&" ) conditionstring = " && ";
                    if( conditionstring == "||" ) conditionstring = " || ";

                    // The standalone operator "ist" was already turned into "~~" in the word loop above.
                    conditionstring = conditionstring.Replace( "Empfänger$", "16$" );
                    Conditions.Add( conditionstring );
                }
                else
                {
                    // ensure same whitespace around operators
                    string conditionstring = cond.Replace( "  ", " " ).Trim();

                    // Lines starting with "Empfänger$" are skipped here, so such a line only gets
                    // through via the two branches above.
                    if( !string.IsNullOrEmpty( conditionstring ) && !conditionstring.ToLower().StartsWith( "rem" ) && !conditionstring.StartsWith( ";" ) && !conditionstring.StartsWith( "#" ) && !conditionstring.StartsWith( "//" ) && !conditionstring.StartsWith( "Empfänger$" ))
                    {
                        conditionstring = Utils.PreSplitSpaceHandler( conditionstring );

                        string[] words = conditionstring.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );

                        words = Utils.PostSplitSpaceHandler( words );

                        for( int i = 0; i < words.Length; i++ )
                        {
                            // Word checks are exact after Trim: "=" and "<>" must stand alone,
                            // while the word operators are matched case-insensitively.
                            words[i] = words[i].Trim();
                            if( words[i] == "=" )
                                words[i] = "~~";

                            if( words[i] == "<>" )
                                words[i] = "!=";

                            if( words[i].ToUpper() == "UND" )
                                words[i] = "&&";

                            if( words[i].ToUpper() == "ODER" )
                                words[i] = "||";

                            if( words[i].ToUpper() == "NICHT" )
                                words[i] = "!=";

                            if( words[i].ToUpper() == "UNGLEICH" )
                                words[i] = "!=";

                            if( words[i].ToUpper() == "IST" )
                                words[i] = "~~";

                            if( words[i].ToUpper() == "GLEICH" )
                                words[i] = "==";

                            if( words[i].ToUpper() == "AB" )
                                words[i] = ">=";

                            if( words[i].ToUpper() == "BIS" )
                                words[i] = "<=";

                            if( words[i].ToUpper() == "ENTHÄLT" )
                                words[i] = ".Contains";

                            if( words[i].ToUpper() == "ENTHAELT" )
                                words[i] = ".Contains";

                            // Normalises any casing of RTNAME$ so the case-sensitive Replace calls
                            // below find it.
                            if(words[i].ToUpper() == "RTNAME$")
                                words[i] = "RTNAME$";

                            // Keeps the suffix from index 7 onward, so "rtname$2" becomes
                            // "RTNAME$" + "2".
                            if( words[i].Length > 7 &&  words[i].ToUpper().StartsWith("RTNAME$") )
                                words[i] = "RTNAME$" + words[i].Substring( 7 );

                        }

                        // After the loop a word mapped to ".Contains" stays separated from its
                        // neighbours by a space.
                        conditionstring = string.Join( " ", words );
                        if( conditionstring == "&&" ) conditionstring = " && ";
                        if( conditionstring == "||" ) conditionstring = " || ";

                        // what routeFileName can we expect?
                        // MaxRouteFileNameWords * '$' means multiple values 1$ to X$ so assume MaxRouteFileNameWords and fill all word$ variables
                        // if NO $ the assume there is only one routing name so everytime routename$ entries should be replaces with routeFileName
                        if( routeFileName.Contains( "$" ) )
                        {
                            // Numbered forms must be replaced before the bare "RTNAME$", otherwise
                            // "RTNAME$1" would turn into the first word followed by "1".
                            conditionstring = conditionstring.Replace( "RTNAME$1", routeFileNameWords[0] );
                            conditionstring = conditionstring.Replace( "RTNAME$2", routeFileNameWords[1] );
                            conditionstring = conditionstring.Replace( "RTNAME$3", routeFileNameWords[2] );
                            conditionstring = conditionstring.Replace( "RTNAME$4", routeFileNameWords[3] );
                            conditionstring = conditionstring.Replace( "RTNAME$5", routeFileNameWords[4] );
                            conditionstring = conditionstring.Replace( "RTNAME$6", routeFileNameWords[5] );
                            conditionstring = conditionstring.Replace( "RTNAME$7", routeFileNameWords[6] );
                            conditionstring = conditionstring.Replace( "RTNAME$8", routeFileNameWords[7] );
                            conditionstring = conditionstring.Replace( "RTNAME$9", routeFileNameWords[8] );
                            // A bare RTNAME$ means the first route name part.
                            conditionstring = conditionstring.Replace( "RTNAME$", routeFileNameWords[0] );
                        }
                        else
                        {
                            // Without '$' in the route name there is only one part, so every
                            // numbered form collapses to the bare form and then to the whole name.
                            conditionstring = conditionstring.Replace( "RTNAME$1", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$2", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$3", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$4", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$5", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$6", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$7", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$8", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$9", "RTNAME$" );
                            conditionstring = conditionstring.Replace( "RTNAME$", routeFileName );
                        }

                        // working with date fields
                        conditionstring = FixDateTimeCompare( conditionstring );

                        // Add new Condition to the current list
                        Conditions.Add( conditionstring );
                    }
                }
            }
            // Source and Target are assigned only after the conditions are built.
            this.Source = source;
            this.Target = target;
        }

        /// <summary>
        /// Rewrites "a op b" into "( DateTime.Compare(DateTime.Parse( a ), DateTime.Parse( b )) op
        /// 0)" whenever a or b is a date field. Example: 4$ &gt;= "2024-01-01" becomes (
        /// DateTime.Compare(DateTime.Parse( 4$ ), DateTime.Parse( "2024-01-01" )) &gt; -1).
        /// </summary>
        string FixDateTimeCompare( string s1 )
        {
            string[] Words = Utils.PreSplitSpaceHandler( s1 ).Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
            Words = Utils.PostSplitSpaceHandler( Words );

            // avoid checking last word -> no compare value provided
            for( int i = 0; i < Words.Length - 1; i++ )
            {
                // "~~", "==" and "!=" are not compare operators here, so equality on dates stays a
                // plain comparison.
                if( isCompareOperator( Words[i] ) )
                {
                    // i > 0 is required because Words[i - 1] is read; the loop bound already keeps
                    // i + 1 in range.
                    if (i > 0 && i < Words.Length - 1)
                    {
                        // relevant fields
                        string fld1 = Words[i - 1].ToLower().Trim();
                        string fld2 = Words[i + 1].ToLower().Trim();

                        if (isDateField(fld1) || isDateField(fld2))
                        {
                            // user wants to run a date compare so we need to transform this
                            string compvalue = "DateTime.Compare(DateTime.Parse( $1 ), DateTime.Parse( $2 ))";

                            // replace date field values
                            compvalue = compvalue.Replace("$1", Words[i-1]);
                            compvalue = compvalue.Replace("$2", Words[i+1]);

                            // check operator we need 0 from compare -> that is the only way to get a proper equal
                            string opvalue = "0";

                            // DateTime.Compare returns negative, zero or positive, so ">= x"
                            // becomes "> -1" and "<= x" becomes "< 1"; these match the integer
                            // result exactly.
                            switch (Words[i].Trim())
                            {
                                case ">":
                                    opvalue = "> 0";
                                    break;
                                case ">=":    // dont need any datatype difference means everything after the timestamp comes after
                                    opvalue = "> -1";
                                    break;
                                case "<":
                                    opvalue = "< 0";
                                    break;
                                case "<=":
                                    opvalue = "< 1";
                                    break;
                            }
                             
                            // The three words are rewritten in place, so the word count never
                            // changes and i keeps pointing at the same position.
                            Words[i-1] = "(";
                            Words[i] = compvalue;
                            Words[i+1] = opvalue + ")";
                        }
                    }
                }
            }
            return string.Join( " ", Words );
        }

        bool isCompareOperator(string s)
        {
            switch( s.Trim() )
            {
                case ">":
                    return true;
                case "<":
                    return true;
                case "<=":
                    return true;
                case ">=":
                    return true;
                default:
                    return false;

            }
        }

        /// <summary>
        /// Known date placeholders plus any literal that DateTime.Parse accepts under the current
        /// culture; quotes are stripped first so quoted dates count as well.
        /// </summary>
        bool isDateField(string s)
        {
            string val = s.Trim().ToLower().Replace("\"", "");

            if (val == "4$")    // jjjj-mm-dd
                return true;

            if (val == "7$")    // hh:mm:ss
                return true;

            if (val == "20$")   // "yyyy-mm-dd hh:mm:ss"
                return true;

            if (val == "datum$")   // placeholder Datum$
                return true;

            // is this a date / timestamp value ?
            try
            {
                // Parsing is only a test here; the parsed value is discarded.
                System.DateTime.Parse(val);
                return true;
            }
            catch ( Exception )
            {
                return false;
            }
        }

        // No check for recipient. You can't check if recipient should match in the registry
        public bool IsEquivalentTo( JobInfo testObject )
        {
            // Source, Target and each condition are compared case-insensitively, and the
            // conditions only in the same order; the same conditions in another order do not
            // match.
            if (this.Source.ToLower() == testObject.Source.ToLower() &&
                this.Target.ToLower() == testObject.Target.ToLower() &&
                this.Conditions.Count == testObject.Conditions.Count)
            {
                // sizes are identical ... check content

                for (int i = 0; i < this.Conditions.Count; i++)
                {
                    if (this.Conditions[i].ToLower() != testObject.Conditions[i].ToLower())
                    {
                        // different !!
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

        public string RouteFileName
        {
            get { return routeFileName; }
            set
            {
                // The loop stops one short, so routeFileNameWords[8] stays null until a split
                // fills it.
                routeFileNameWords = new string[9];
                for (int i = 0; i < routeFileNameWords.Length - 1; i++)
                { routeFileNameWords[i] = ""; };

                routeFileName = value;
                if (routeFileName.Contains( "$" ))
                {
                    // split route file name at '$'

                    string[] routeWords = routeFileName.Split( new char[] { '$' } );

                    // The part after the last '$' is left out: "A$B$C" fills only words 0 and 1
                    // with "A" and "B".
                    for (int i = 0; i < routeWords.Length - 1; i++)
                    {
                        if (i<routeFileNameWords.Length)
                            routeFileNameWords[i] = routeWords[i];
                    }
                }


            }
        }

        public string Source = "";
        public string Target = "";
        public bool EraseAudioOnMove = false;

        private string routeFileName = "";
        private string[] routeFileNameWords = new string[9];

        public List<string> Conditions = new List<string>();
    }
}
