/*
 * Converts a user profile file name to and from its fields, where the name encodes values as
 * "@@"-separated segments of the form key$value. FilterFileProperties resets the shared _prop
 * field to defaults, then fills it either from those segments or from the simpler "short^rest"
 * form. SetUserString rebuilds a name from whatever _prop currently holds. GetUserString(string)
 * parses first and then rebuilds, while GetUserString() rebuilds from the current _prop as it
 * stands. The nested enum and DropFilesList only declare values and data; they hold no logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace RalviDor
{
    /// <summary>
    /// Holds the processing-key enumeration and the DropFilesList data class.
    /// </summary>
    public class UserImageListHelper
    {
        #region enums
        //---------------------------------------------------------
        ///<summary>
        /// Enumeration für Aufruf der Bearbeitungsroutine für die Benutzerliste
        ///</summary>
        //---------------------------------------------------------
        public enum ProcessingUserImageListKeys
        {
            /// <summary>
            /// Each member has an explicit integer value from 0 to 8, so the numbers do not depend
            /// on the order of declaration.
            /// </summary>
            InitializeDataContext = 0,
            MouseLeftButtonClick = 1,
            MouseRightButtonClick = 2,
            MouseButtonDoubleClick = 3,
            MouseLeftButtonUp = 4,
            MouseRightButtonUp = 5,
            DropFiles = 6,
            GotFocus = 7,
            RefreshImageList = 8,
        }
        #endregion
        #region class DropFilesList
        //---------------------------------------------------------
        ///<summary>
        /// Klasse DropFilesList.
        /// Auflistung von Files, die per Drag and Drop in die Benutzerliste kopiert wurden.
        ///</summary>
        //---------------------------------------------------------
        internal class DropFilesList
        {
            /// <summary>
            /// FolderPath and UserName start as empty strings rather than null.
            /// </summary>
            private string folderPath = "";
            /// <summary>
            /// Dateipfad, in den gespeichert werden soll.
            /// </summary>
            public string FolderPath
            {
                get { return folderPath; }
                set { folderPath = value; }
            }
            private string userName = "";
            /// <summary>
            /// Name des Benutzers, dessen Dateien verarbeitet werden sollen.
            /// </summary>
            public string UserName
            {
                get { return userName; }
                set { userName = value; }
            }
            /// <summary>
            /// Has no initializer, so FileList stays null until a caller assigns a list.
            /// </summary>
            private List<string> filesList;
            /// <summary>
            /// Zeichenkettenliste, der zu verarbeitenden Dateien.
            /// </summary>
            public List<string> FileList
            {
                get { return filesList; }
                set { filesList = value; }
            }
        }
        #endregion
    }

    //==============================================================================================
    /// <summary>
    /// Klasse UserStringProperties.
    /// Beinhaltet die Informationen einer Benutzer bezogenen Zeichenkette.
    /// </summary>
    //==============================================================================================
    public class UserStringProperties
    {
        //---------------------------------------------------------
        ///<summary>
        /// Dokumenteneigenschaften als Struktur 
        ///</summary>
        //---------------------------------------------------------
        public UserString _prop;
        //---------------------------------------------------------
        ///<summary>
        /// Extrahieren  der Dateieigenschaften aus der Zeichenkette, in Struktur speichern
        ///</summary>
        //---------------------------------------------------------
        public UserString FilterFileProperties(string fileName)
        {
            // Resets every field on each call, so a key that is missing from the input keeps its
            // default rather than a value from an earlier call. The defaults are 99 clips per day,
            // 30 per minute, license "0" and the current time as creation date.
            _prop.File = "";
            _prop.Path = "";
            _prop.CreationDate = DateTime.Now;
            _prop.OwnEMailAdress = "";
            _prop.ShortName = "";
            _prop.Group = "";
            _prop.Correspondence = "";
            _prop.Individuell = 0;
            _prop.Registered = 0;
            _prop.ClipsPerDay = 99;
            _prop.ClipsPerMinute = 30;
            _prop.Extension = "";
            _prop.Version = "";
            _prop.Holidyschedule = "";
            _prop.LicenseValue = "0";
            _prop.FENBETECCustomerNumber = "";
            _prop.FENBETECUserNumber = "";

            // Leere IST-Benutzer-Datei
            if (fileName.IndexOf("@@") > -1)
            {
                // File keeps the full input, including its directory part.
                _prop.File = fileName;

                // The directory part, with its trailing backslash, goes to Path and is removed
                // from fileName, so only the bare name is split into segments.
                if (fileName.IndexOf("\\") > -1)
                {
                    _prop.Path = fileName.Substring(0, fileName.LastIndexOf("\\") + 1);
                    fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
                }
                // The extension is taken from the last dot, so a dot inside a segment value
                // survives as long as a later dot exists.
                if (fileName.ToLower().IndexOf(".") > -1)
                {
                    _prop.Extension = fileName.Substring(fileName.ToLower().LastIndexOf("."));
                    fileName = fileName.Substring(0, fileName.ToLower().LastIndexOf("."));
                }
                string[] result = Regex.Split(fileName, "@@");

                if (result.ToList().Count > 0)
                {
                    foreach (string word in result.ToList())
                    {
                        if (word.IndexOf("$") > -1)
                        {
                            // The key is the text before the first "$". Unknown keys fall through
                            // to default and are ignored.
                            string split = word.Substring(0, word.IndexOf("$"));

                            switch (split)
                            {
                                case "1":
                                    // Replace removes every occurrence of the key prefix, not only
                                    // the leading one, so the same text inside the value is
                                    // removed as well.
                                    _prop.OwnEMailAdress = word.Replace("1$", "");
                                    break;
                                case "2":
                                    _prop.ShortName = word.Replace("2$", "");
                                    break;
                                case "6":
                                    _prop.Group = word.Replace("6$", "");
                                    break;
                                case "9":
                                    if (word != "")
                                    {
                                        string testCreationDate = word.Replace("9$", "");
                                        DateTime CreationDate = DateTime.Now;
                                        if (testCreationDate != "")
                                        {
                                            try
                                            {
                                                // A 10-character value is read as yyMMddHHmm and any
                                                // other length as yyMMddHHmmss. A parse failure
                                                // falls back to the current time instead of
                                                // throwing.
                                                if (testCreationDate.Length == 10)
                                                { CreationDate = DateTime.ParseExact(testCreationDate, "yyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture); }
                                                else
                                                { CreationDate = DateTime.ParseExact(testCreationDate, "yyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture); }
                                            }
                                            catch
                                            {
                                                CreationDate = DateTime.Now;
                                            }
                                        }
                                        _prop.CreationDate = CreationDate;
                                    }
                                    break;
                                case "11":
                                    _prop.Holidyschedule = word.Replace("11$", "");
                                    break;
                                case "13":
                                    if (word != "")
                                    {
                                        string CorrespondenceValue = word.Replace("13$", "");
                                        _prop.Correspondence = CorrespondenceValue;
                                    }
                                    break;
                                case "14":
                                    if (word != "")
                                    {
                                        string Individuell = word.Replace("14$", "");
                                        if (Individuell != "")
                                        {
                                            // Convert.ToInt16 throws a FormatException for
                                            // non-numeric text, and the exception leaves this
                                            // method. An empty value keeps the default of 0.
                                            _prop.Individuell = Convert.ToInt16(Individuell);
                                        }
                                    }
                                    break;
                                case "18":
                                    if (word != "")
                                    {
                                        string TestRegistered = word.Replace("18$", "");
                                        // A blank value resets Registered to 0. Otherwise the text
                                        // is converted as for key 14, with the same exception on
                                        // non-numeric input.
                                        if (TestRegistered.Trim() != "")
                                            _prop.Registered = Convert.ToInt16(TestRegistered);
                                        else
                                            _prop.Registered = 0;
                                    }
                                    break;
                                case "19":
                                    if (word != "")
                                    {
                                        string ClipValue = word.Replace("19$", "");
                                        string _x = "";
                                        string _y = "";
                                        // Only a value containing "-" is used. Each side overrides
                                        // its default only if it is non-blank, so "19$-5" keeps 99
                                        // per day and sets 5 per minute.
                                        if (ClipValue.IndexOf("-") > -1)
                                        {
                                            _x = ClipValue.Substring(0, ClipValue.IndexOf("-"));
                                            _y = ClipValue.Substring(ClipValue.IndexOf("-") + 1);
                                            if (_x.Trim() != "")
                                            {
                                                _prop.ClipsPerDay = Convert.ToInt32(_x);
                                            }
                                            if (_y.Trim() != "")
                                            {
                                                _prop.ClipsPerMinute = Convert.ToInt32(_y);
                                            }
                                        }
                                    }
                                    break;
                                case "30":
                                    if (word != "")
                                    {
                                        // An explicit but blank "30$" segment sets LicenseValue to
                                        // "", which makes SetUserString omit the license segment.
                                        // A file with no key 30 keeps the default "0", which is
                                        // written back as "@@30$0".
                                        string LicenseValue = word.Replace("30$", "");
                                        if (LicenseValue.Trim() != "")
                                            _prop.LicenseValue = LicenseValue;
                                        else
                                            _prop.LicenseValue = "";
                                    }
                                    break;
                                case "53":
                                    if (word != "")
                                    {
                                        string FENBETECNummer = word.Replace("53$", "");
                                        if (FENBETECNummer.Trim() != "")
                                        {
                                            // The value is split at "!" into a customer part
                                            // before it and a user part after it.
                                            _prop.FENBETECCustomerNumber = FENBETECNummer.Substring(0, FENBETECNummer.IndexOf("!"));
                                            _prop.FENBETECUserNumber = FENBETECNummer.Substring(FENBETECNummer.IndexOf("!") + 1);
                                        }
                                        else
                                        {
                                            _prop.FENBETECCustomerNumber = "";
                                            _prop.FENBETECUserNumber = "";
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }

                        }
                        else
                        {
                            // A segment without "$" is taken as the version. If several exist, the
                            // last one wins; in the example above, Version becomes "V1".
                            _prop.Version = word;
                        }
                    }
                }
            }
            // LEER USER oder IDENT-Profil
            else if (fileName.IndexOf("^") > -1)
            {
                // This short form carries only a short name and a second value, and every other
                // field keeps the defaults set above. For input such as "AB^x.dat", ShortName
                // becomes "AB" and OwnEMailAdress becomes "x".
                _prop.File = fileName;
                if (fileName.IndexOf("\\") > -1)
                {
                    _prop.Path = fileName.Substring(0, fileName.LastIndexOf("\\") + 1);
                    fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
                }
                _prop.ShortName = fileName.Substring(0, fileName.IndexOf("^"));

                _prop.OwnEMailAdress = fileName.Substring(fileName.IndexOf("^") + 1);
                // Cuts the text from the last dot onward, so the extension does not end up in
                // OwnEMailAdress.
                _prop.OwnEMailAdress = _prop.OwnEMailAdress.Substring(0, _prop.OwnEMailAdress.LastIndexOf("."));
            }
            // Input containing neither "@@" nor "^" returns the defaults, with File and Path left
            // empty.
            return _prop;
        }
        //---------------------------------------------------------
        ///<summary>
        /// Übergibt Zeichenkette (string) auf Basis der elementaren Benutzerinformation 
        ///</summary>
        //---------------------------------------------------------
        public string GetUserString()
        {
            // Builds from _prop as it currently is, so FilterFileProperties must run first, or
            // _prop must be filled directly, for the result to reflect a file.
            return SetUserString();
        }
        //---------------------------------------------------------
        ///<summary>
        /// Übergibt Zeichenkette (string) auf Basis der elementaren Benutzerinformation 
        ///</summary>
        //---------------------------------------------------------
        public string GetUserString(string UserStringFile)
        {

            // Overwrites _prop with the parsed fields before rebuilding, so the result reuses the
            // input's path and extension.
            FilterFileProperties(UserStringFile);

            return SetUserString();
        }
        //---------------------------------------------------------
        // Erstelle die Zeichenkette des Profils
        //---------------------------------------------------------
        private string SetUserString()
        {
            // Group (6) and the FENBETEC numbers (53) are never written, so a parse-and-rebuild drops
            // them.
            string individuell = "";
            string license = "";

            string holidyschedule = "";

            // The holiday schedule (11) and license (30) segments are written only when non-empty.
            // Individuell (14) is written only when greater than zero.
            if (_prop.Holidyschedule != "")
                holidyschedule = "@@11$" + _prop.Holidyschedule;

            if (_prop.Individuell > 0)
                individuell = "@@14$" + _prop.Individuell.ToString();

            if (_prop.LicenseValue != "")
                license = "@@30$" + _prop.LicenseValue;

            // Segments are written in the fixed order Path, 1, 2, 9, 11, 13, 14, 18, 19, 30, then
            // version and extension. Keys 13 and 18 are always present, even when empty or zero.
            // The date is always written as yyMMddHHmmss, 12 characters long, so reparsing the
            // result takes the 12-character branch. With defaults, the clips segment reads
            // "@@19$99-30".
            return (
            _prop.Path + "1$" + _prop.OwnEMailAdress + "@@" +
            "2$" + _prop.ShortName + "@@9$" +
            _prop.CreationDate.ToString("yyMMddHHmmss") +
            holidyschedule +
            "@@13$" + _prop.Correspondence + individuell + "@@18$" + _prop.Registered.ToString() + "@@19$" +
            _prop.ClipsPerDay.ToString() + "-" + _prop.ClipsPerMinute.ToString() + license + "@@" + _prop.Version + _prop.Extension);
        }
    }
}
