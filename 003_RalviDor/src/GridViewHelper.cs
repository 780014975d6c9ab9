using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace RalviDor
{
    /// <summary>
    /// Helpers of the dictation grid: the dictation infos carried in the file names
    /// ("&lt;name&gt;@@2$wav@@3$author@@...@@.wav", one "tag$value" per "@@" part), the field lists,
    /// column preferences, folder-check pausing and file checks. Written from its callers.
    /// </summary>
    public static partial class GridViewHelper
    {
        #region Enums and data types

        /// <summary>
        /// The kind of grid. The pieces of ucWFGrid compare the dictation-folder grid under several
        /// names (_UC_WFGRID, Input, Normal, Main, Editor); they all stand for the same grid.
        /// </summary>
        public enum GridViewType
        {
            /// <summary>
            /// The aliases share the value 0, so they compare equal. ToString on 0 may give any of
            /// these names, and a switch cannot list two of them as separate cases.
            /// </summary>
            GridViewDictationFolder = 0,
            GridViewWorkList = 1,
            _UC_WFGRID = GridViewDictationFolder,
            Input = GridViewDictationFolder,
            Normal = GridViewDictationFolder,
            Main = GridViewDictationFolder,
            Editor = GridViewDictationFolder,
        }

        /// <summary>
        /// Keys the grid sends through ProcessingGridKeyDel; ucGridViewWFBridge turns each into a
        /// command string for the host.
        /// </summary>
        public enum ProcessingWFGridKeys
        {
            LaptopModus,
            DeleteAttachmentFiles,
            OpenAttachmentFiles,
            AddFilesToDictation,
            ProtocolChangeName,
            IsInDragDropMode,
            SetErrTxt,
            PrepareDragDropFiles,
            GotFocus,
            ColumnButtonSTM,
            LoadFile,
            SelectedDictation,
            ButtonOpenAttachment,
            Selected_Erledigt,
            Selected_Unerledigt,
            Group_AufErledigtSetzen,
            Group_Loeschen,
            Group_PrintViewNote,
            Group_Select,
            Group_SendTo_SendMail,
            Selected_Loeschen,
            Selected_More_Ausschneiden,
            Selected_More_Dateienanhaengen,
            Selected_More_GeschriebenesDokument,
            Selected_More_DiktatLebenslauf,
            Selected_More_KloneMarkiertesDiktat,
            Selected_More_MarkiertesDiktatAlsLaufzettelDrucken,
            Selected_SendeZurHintergrundSpracherkennung,
            Selected_SendeZuOSE,
            Selected_SendeZuElo,
            Selected_SendMail,
            Selected_SendDNContact,
            SendAbort_AbortSend,
            RefreshGrid,
            UnSelected_Print_SeiteEinrichten,
            UnSelected_View_TooltipsAnzeigen,
            UnSelected_View_GrundeinstellungWiederherstellen,
            GetLoadedFile,
            FolderCheckEnabled,
            BGNDTranscription,
            LockedFile_Menu_UnlockFile,
            DropToDocumentFolder,
            DropToFolder,
            DropMoveData,
        }

        /// <summary>
        /// The field lists kept in the data files of &lt;LocalBasePath&gt;\_DNData.
        /// </summary>
        public enum ReadDataFilesName
        {
            /// <summary>
            /// Each member name becomes part of its data file name, "dn&lt;Name&gt;.dn"; BGSRIDList
            /// is the one exception (see DataFilePath).
            /// </summary>
            AuthorList,
            TypistList,
            UserNotesList,
            Column1List,
            Column2List,
            FileList,
            BGSRIDList,
            GroupNumberList,
            SendenAnEMailList,
            ShortUserNameList,
        }

        /// <summary>
        /// Direction of ReplacePlaceHolders: characters a file name cannot hold are written as
        /// placeholders (FromInfoToFile) and read back (FromFileToInfo).
        /// </summary>
        public enum PlaceHolder
        {
            FromInfoToFile,
            FromFileToInfo,
        }

        /// <summary>
        /// The infos of one dictation as read from its file name.
        /// </summary>
        public class DictationInfos
        {
            /// <summary>
            /// Strings start as "" so a missing tag reads as empty, not null. Dates stay
            /// default(DateTime) when a tag is missing or cannot be parsed.
            /// </summary>
            public string DictationID = "";
            public string DictationStatus = "";
            public string AuthorName = "";
            public string Priority = "";
            public string Length = "";
            public string File = "";
            public string Notes = "";
            public string Column1 = "";
            public string Column2 = "";
            public string Number = "";
            public string Title = "";
            public string Typist = "";
            public string BGSRID = "";
            public string DictationStateDocument = "";
            public string SendTo = "";
            public string RunningNote = "";
            public bool Encrypted;
            public DateTime CreateDate;
            public DateTime SendDate;
            public DateTime ScheduleTime;
        }

        /// <summary>
        /// Files dropped on the grid and the folder they go to.
        /// </summary>
        public class DropField
        {
            public List<string> Field = new List<string>();
            public string Path = "";
        }

        /// <summary>
        /// A dictation dragged out of the grid: the file the drop receives (TransferFilename) for
        /// the file in the dictation folder (SourceFilename).
        /// </summary>
        public class DragDropFile
        {
            public string SourceFilename = "";
            public string TransferFilename = "";
            public string OnlyWaveTransfer = "";
        }

        #endregion

        #region Tags of the file name

        // field name (grid column / DictationInfos member) -> tag number in the file name
        private static readonly Dictionary<string, string> fieldTags = new Dictionary<string, string>
        {
            { "DictationStatus", "2" }, { "AuthorName", "3" }, { "ScheduleTime", "4" }, { "Priority", "5" },
            { "Length", "6" }, { "CreateDate", "7" }, { "File", "8" }, { "Column1", "9" }, { "Column2", "10" },
            { "Notes", "11" }, { "Number", "12" }, { "Title", "14" }, { "Typist", "16" }, { "SendTo", "17" },
            { "RunningNote", "28" }, { "SendDate", "29" }, { "DictationID", "91" }, { "SenderAdress", "91" },
            { "BGSRID", "92" }, { "DictationStateDocument", "98" },
        };

        // characters a file name cannot hold; "/" as "²2" is the form the router reads (file numbers)
        private static readonly string[,] placeHolders =
        {
            { "\\", "²1" }, { "/", "²2" }, { ":", "²3" }, { "*", "²4" }, { "?", "²5" }, { "\"", "²6" },
            { "<", "²7" }, { ">", "²8" }, { "|", "²9" },
        };

        private static readonly string[] dateFormats =
        {
            "dd-MM-yyyy HH:mm:ss", "dd-MM-yyyy HH:mm", "dd-MM-yyyy", "dd-MM-yy HH:mm:ss", "dd-MM-yy HH:mm", "dd-MM-yy",
            "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy",
        };

        /// <summary>
        /// Null and "" both return "". Example: FromInfoToFile turns "101/19" into "101²219", and
        /// FromFileToInfo turns it back.
        /// </summary>
        public static string ReplacePlaceHolders(PlaceHolder direction, string text)
        {
            if (string.IsNullOrEmpty(text))
                return text ?? "";
            for (int i = 0; i < placeHolders.GetLength(0); i++)
            {
                text = direction == PlaceHolder.FromInfoToFile
                    ? text.Replace(placeHolders[i, 0], placeHolders[i, 1])
                    : text.Replace(placeHolders[i, 1], placeHolders[i, 0]);
            }
            return text;
        }

        /// <summary>
        /// Splits a dictation file name into the part before the tags, its tags and the ending
        /// (".wav", ".wav.enc", ...). The ending is what follows the last "@@".
        /// </summary>
        private static List<KeyValuePair<string, string>> SplitTags(string fileName, out string ending)
        {
            // Only the file name is split, so "@@" in a folder name has no effect.
            string name = Path.GetFileName(fileName ?? "");
            int last = name.LastIndexOf("@@", StringComparison.Ordinal);
            if (last < 0)
            {
                // Without "@@" the ending starts at the first dot: "a.b.wav" gives the name "a"
                // and the ending ".b.wav".
                int dot = name.IndexOf('.');
                ending = dot < 0 ? "" : name.Substring(dot);
                name = dot < 0 ? name : name.Substring(0, dot);
            }
            else
            {
                // "x@@2$wav@@.wav.enc" gives the name "x@@2$wav" and the ending ".wav.enc".
                ending = name.Substring(last + 2);
                name = name.Substring(0, last);
            }

            var tags = new List<KeyValuePair<string, string>>();
            // StringSplitOptions.None keeps empty parts, so a rewrite puts them back in place.
            foreach (string part in name.Split(new[] { "@@" }, StringSplitOptions.None))
            {
                int sep = part.IndexOf('$');
                // A part whose text before "$" is not all digits, or that has no "$" or starts
                // with it, is kept whole under the key "". That is how the leading name "x"
                // survives a rewrite.
                string tag = sep > 0 ? part.Substring(0, sep) : "";
                if (tag != "" && tag.All(char.IsDigit))
                    tags.Add(new KeyValuePair<string, string>(tag, part.Substring(sep + 1)));
                else
                    tags.Add(new KeyValuePair<string, string>("", part));
            }
            return tags;
        }

        /// <summary>
        /// Returns default(DateTime) when no form matches. DragDropFilename treats that value as
        /// "no date".
        /// </summary>
        private static DateTime ParseTagDate(string value)
        {
            DateTime result;
            // The file name stores " " as "@" and ":" as "$": "17-01-2019@11$12$20" is read as
            // 17-01-2019 11:12:20.
            value = value.Replace("@", " ").Replace("$", ":");
            if (DateTime.TryParseExact(value, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            // compact form "1yyMMddHHmmss", e.g. "1190117111220"
            if (value.Length == 13 && value.All(char.IsDigit)
                && DateTime.TryParseExact(value.Substring(1), "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            return default(DateTime);
        }

        /// <summary>
        /// Reads the dictation infos from a file name (with or without folder).
        /// </summary>
        public static DictationInfos FilterDictationInfos(string fileName)
        {
            var infos = new DictationInfos();
            string ending;
            foreach (var tag in SplitTags(fileName, out ending))
            {
                // Placeholders are turned back into their characters before any field is filled.
                string value = ReplacePlaceHolders(PlaceHolder.FromFileToInfo, tag.Value);
                // Unknown tags and untagged parts are ignored. When a tag appears twice, the later
                // value wins.
                switch (tag.Key)
                {
                    case "2": infos.DictationStatus = value; break;
                    case "3": infos.AuthorName = value; break;
                    case "4": infos.ScheduleTime = ParseTagDate(value); break;
                    case "5": infos.Priority = value; break;
                    // The writer stores ":" of a length as "$" and skips the placeholders, so
                    // "12$30" reads as "12:30".
                    case "6": infos.Length = value.Replace("$", ":"); break;
                    case "7": infos.CreateDate = ParseTagDate(value); break;
                    case "8": infos.File = value; break;
                    case "9": infos.Column1 = value; break;
                    case "10": infos.Column2 = value; break;
                    case "11": infos.Notes = value; break;
                    case "12": infos.Number = value; break;
                    case "14": infos.Title = value; break;
                    case "16": infos.Typist = value; break;
                    case "17": infos.SendTo = value; break;
                    case "28": infos.RunningNote = value; break;
                    case "29": infos.SendDate = ParseTagDate(value); break;
                    case "91": infos.DictationID = value; break;
                    case "92": infos.BGSRID = value; break;
                    case "98": infos.DictationStateDocument = value; break;
                }
            }
            // Taken from the ending alone, ignoring case.
            infos.Encrypted = ending.ToLower().EndsWith(".enc");
            return infos;
        }

        /// <summary>
        /// Writes one field into the file name (an empty value removes its tag) and renames the
        /// dictation and its companion files ("&lt;base&gt;.*") on disk when the file exists.
        /// Returns the new full name, or the old one when the field has no tag or the rename fails.
        /// </summary>
        public static string EditDictationInfo(string fieldName, string value, string fileName)
        {
            string tag;
            // Fields without a tag (for example "Encrypted" or "STM") leave the name and the disk
            // untouched.
            if (fileName == null || !fieldTags.TryGetValue(fieldName ?? "", out tag))
                return fileName;

            value = value ?? "";
            // Only the exact lower-case words are mapped; any other spelling is stored as typed.
            if (fieldName == "Priority")
            {
                // the list shows "normal" for no priority and "deadline" for "frist" outside German
                if (value == "normal") value = "";
                if (value == "deadline") value = "frist";
            }
            // Length mirrors FilterDictationInfos: ":" becomes "$", with no placeholder pass.
            if (fieldName == "Length")
                value = value.Replace(":", "$");
            else
                value = ReplacePlaceHolders(PlaceHolder.FromInfoToFile, value);

            string ending;
            var tags = SplitTags(fileName, out ending);
            // Only the first occurrence of a tag is changed or removed.
            int index = tags.FindIndex(t => t.Key == tag);
            if (index > -1 && value == "")
                tags.RemoveAt(index);
            else if (index > -1)
                tags[index] = new KeyValuePair<string, string>(tag, value);
            else if (value != "")
            {
                // A name whose only part is empty (e.g. ".wav") would otherwise give a body
                // starting with "@@".
                if (tags.Count == 1 && tags[0].Key == "" && tags[0].Value == "")
                    tags.Clear();
                // New tags go after all existing ones.
                tags.Add(new KeyValuePair<string, string>(tag, value));
            }

            string body = string.Join("@@", tags.Select(t => t.Key == "" ? t.Value : t.Key + "$" + t.Value));
            string directory = Path.GetDirectoryName(fileName) ?? "";
            // The result always ends in "@@" plus the ending, even for a name that had none. For
            // example, "a.wav" with author "M" becomes "a@@3$M@@.wav".
            string newFileName = Path.Combine(directory, body + "@@" + ending);
            if (newFileName == fileName)
                return fileName;

            // When the file does not exist, the new name is still returned, without touching the
            // disk.
            if (File.Exists(fileName))
            {
                try
                {
                    // Both base names are taken before the move. The dictation is moved first so
                    // the "<oldBase>.*" search that follows finds only its companions.
                    string oldBase = BaseName(fileName);
                    string newBase = BaseName(newFileName);
                    File.Move(fileName, newFileName);
                    foreach (string companion in Directory.GetFiles(directory == "" ? "." : directory, Path.GetFileName(oldBase) + ".*"))
                    {
                        // A companion keeps whatever follows the old base, e.g. "<oldBase>.llk"
                        // becomes "<newBase>.llk".
                        File.Move(companion, newBase + companion.Substring(oldBase.Length));
                    }
                }
                catch (Exception)
                {
                    // Returns whichever name the dictation carries on disk after the failure.
                    return File.Exists(fileName) ? fileName : newFileName;
                }
            }
            return newFileName;
        }

        /// <summary>
        /// The dictation's name without ".enc" and its sound ending, e.g. "x@@2$wav@@" for
        /// "x@@2$wav@@.wav.enc"; its companion files are "&lt;base&gt;.&lt;ext&gt;".
        /// </summary>
        private static string BaseName(string fileName)
        {
            // ".enc" is stripped ignoring case, then the last extension is stripped. A dot in a
            // folder name is never taken as an extension, because it must come after the last
            // separator.
            string name = fileName;
            if (name.ToLower().EndsWith(".enc"))
                name = name.Substring(0, name.Length - 4);
            int dot = name.LastIndexOf('.');
            return dot > name.LastIndexOfAny(new[] { '\\', '/' }) ? name.Substring(0, dot) : name;
        }

        /// <summary>
        /// A file number ("Akte") is written with "/" between its parts, so "101-19" becomes "101/19".
        /// </summary>
        public static string CheckFilesFormat(string value)
        {
            // Every "-" is replaced, not just the first: "1-2-3" becomes "1/2/3".
            return (value ?? "").Trim().Replace("-", "/");
        }

        #endregion

        #region Files of a dictation

        /// <summary>
        /// A read-only file, a file another handle holds, or a missing file counts as locked.
        /// </summary>
        public static bool IsFileLocked(string fileName)
        {
            // A null or empty name makes FileInfo throw before any check runs.
            return IsFileLocked(new FileInfo(fileName));
        }

        /// <summary>
        /// Check if file property readonly set and file is locked than show first IsReadOnly and then IsLocked || if both false return false
        /// (BackgroundProcess.IsFileLocked calls this).
        /// </summary>
        /// <param name="file">input is a file info</param>
        /// <returns>one when i/o error occur</returns>
        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                // A read-only file counts as locked without trying to open it.
                if (file.IsReadOnly != true)
                {
                    // Opening for read and write with FileShare.None fails with an IOException
                    // while any other handle is open. That failure is taken as "locked".
                    stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);

                }
                else
                {
                    return true;
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // Closing the test handle keeps the check itself from leaving the file held.
                if (stream != null)
                {
                    stream.Close();
                }

            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Lines of the dictation's companion file "&lt;pathWithoutExtension&gt;.&lt;extension&gt;"
        /// (e.g. the ".llk" link list); none when it does not exist.
        /// </summary>
        public static IEnumerable<string> ReadFromWFFile(string pathWithoutExtension, string extension)
        {
            // The extension may be given with or without its dot: "llk" and ".llk" both read
            // "<path>.llk".
            string path = pathWithoutExtension + "." + extension.TrimStart('.');
            if (!File.Exists(path))
                return new List<string>();
            return File.ReadAllLines(path, Encoding.Default);
        }

        /// <summary>
        /// Who works on a dictation (first line of its ".who" file), e.g. "durch Player: Anna";
        /// empty when nobody does.
        /// </summary>
        public static string GetInWorkUsername(string fileName)
        {
            // Only the first non-blank line counts, trimmed.
            string who = ReadFromWFFile(BaseName(fileName), "who").FirstOrDefault(l => l.Trim() != "");
            return who == null ? "" : Localization.ucWFGrid.ToolTipBearbeitetVon + " " + who.Trim();
        }

        /// <summary>
        /// The acknowledgement of receipt of a dictation (its ".eb" file); empty when there is none.
        /// </summary>
        public static string GetReceiptInfo(string fileName)
        {
            var lines = ReadFromWFFile(BaseName(fileName), "eb").Where(l => l.Trim() != "").ToList();
            // All non-blank lines are shown, one per line.
            return lines.Count == 0 ? "" : Localization.ucWFGrid.ToolTipEmpfangsBekenntnis + ": " + string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Deletes the dictation and every companion file with its base name.
        /// </summary>
        public static void DeleteAllFileswithSameFilename(string fileName)
        {
            // A name without a folder deletes nothing. The pattern "<base>.*" also matches the
            // dictation itself.
            string directory = Path.GetDirectoryName(fileName);
            string baseName = BaseName(fileName);
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                return;
            foreach (string file in Directory.GetFiles(directory, Path.GetFileName(baseName) + ".*"))
            {
                // A delete that throws stops the loop and leaves the remaining files in place.
                File.Delete(file);
            }
        }

        /// <summary>
        /// Gives each dragged dictation a readable name ("author_yyyy-MM-dd_HH-mm-ss[_file].ext") in
        /// its folder, renames it to that name (the grid moves it back after the drop) and notes
        /// the pair in the list the grid deletes from after a moving drop.
        /// </summary>
        public static void DragDropFilename(ref List<DragDropFile> dragDropFiles, ref List<DropFilesToDeleteList> dragList)
        {
            foreach (DragDropFile file in dragDropFiles)
            {
                DictationInfos infos = FilterDictationInfos(file.SourceFilename);
                string ending;
                // Called only for the ending, so the readable name keeps ".wav.enc" and the like.
                SplitTags(file.SourceFilename, out ending);
                var parts = new List<string>();
                if (infos.AuthorName != "") parts.Add(infos.AuthorName);
                // Example: author "Meier", created 17.01.2019 11:12:20, file "101/19" becomes
                // "Meier_2019-01-17_11-12-20_101-19.wav" once "/" is replaced below.
                if (infos.CreateDate != default(DateTime)) parts.Add(infos.CreateDate.ToString("yyyy-MM-dd_HH-mm-ss"));
                if (infos.File != "") parts.Add(infos.File);
                string readable = string.Join("_", parts);
                foreach (char c in Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':' }))
                    readable = readable.Replace(c, '-');

                // Without a readable name, or when the target already exists, the dictation is
                // dragged under its own name.
                file.TransferFilename = file.SourceFilename;
                if (readable != "" && File.Exists(file.SourceFilename))
                {
                    string transfer = Path.Combine(Path.GetDirectoryName(file.SourceFilename), readable + ending);
                    // An existing file is never overwritten.
                    if (!File.Exists(transfer))
                    {
                        File.Move(file.SourceFilename, transfer);
                        file.TransferFilename = transfer;
                    }
                }
                // Every file is listed, renamed or not, so the grid can pair both names after the
                // drop.
                dragList.Add(new DropFilesToDeleteList { WFFilename = file.SourceFilename, WFRenamedFilename = file.TransferFilename });
            }
        }

        /// <summary>
        /// Puts the dictations back to plain sound files ("2$wav"), so background speech
        /// recognition can run on them again.
        /// </summary>
        public static void SetBGSRFileToWAVE(List<string> fileNames)
        {
            foreach (string fileName in fileNames)
            {
                // The new name each rename returns is discarded, so callers keep the old names in
                // their list.
                EditDictationInfo("DictationStatus", "wav", fileName);
            }
        }

        /// <summary>
        /// A saved grid layout is usable when it is well-formed XML.
        /// </summary>
        public static bool ValidateXMLLayoutFile(string path)
        {
            try
            {
                // A missing file and malformed XML both throw and are read as false.
                return XDocument.Load(path).Root != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the Outlook Redemption tool (dpb\MailRedemption.exe) with "-send xml" or
        /// "-download folder xml" and waits for it; nothing happens when the tool is not installed.
        /// </summary>
        public static void StartMailRedemption(string mode, string firstPath, string secondPath)
        {
            string tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb", "MailRedemption.exe");
            if (!File.Exists(tool))
                return;
            // The paths are quoted so spaces survive; mode goes in unquoted. A null or empty
            // secondPath is left out.
            string arguments = mode + " \"" + firstPath + "\"" + (string.IsNullOrEmpty(secondPath) ? "" : " \"" + secondPath + "\"");
            // The tool runs directly, without the shell. WaitForExit blocks the calling thread
            // until the tool exits.
            using (Process process = Process.Start(new ProcessStartInfo(tool, arguments) { UseShellExecute = false }))
            {
                // Process.Start can return null, and then there is nothing to wait for.
                process?.WaitForExit();
            }
        }

        #endregion

        #region Grid cells

        /// <summary>
        /// Copies an edited value between a dictation row and its detail row: from the row to its
        /// details (toChildren) or from the detail to the row. Detail fields carry "Detail" at the end.
        /// </summary>
        public static void ChangeParentChildValue(DictationList dictation, bool toChildren, string cellName, string value)
        {
            // A null dictation or an empty cell name does nothing.
            if (dictation == null || string.IsNullOrEmpty(cellName))
                return;
            // Only a trailing "Detail" is removed: "AuthorNameDetail" becomes "AuthorName".
            string field = cellName.EndsWith("Detail") ? cellName.Substring(0, cellName.Length - "Detail".Length) : cellName;
            if (toChildren)
            {
                // Detail properties are named after the field plus "Detail". A field without one
                // changes nothing.
                PropertyInfo detailProperty = typeof(DictationDetail).GetProperty(field + "Detail");
                if (detailProperty == null || dictation.DictationInfo == null)
                    return;
                foreach (DictationDetail detail in dictation.DictationInfo)
                    SetText(detailProperty, detail, value);
            }
            else
            {
                PropertyInfo property = typeof(DictationList).GetProperty(field);
                if (property != null)
                    SetText(property, dictation, value);
            }
        }

        private static void SetText(PropertyInfo property, object target, string value)
        {
            // Only writable string properties are set; others are skipped without error.
            if (property.PropertyType == typeof(string) && property.CanWrite)
                property.SetValue(target, value, null);
        }

        /// <summary>
        /// The tooltip of a column (its header or a cell); empty for columns without one.
        /// </summary>
        public static string CellTipText(string fieldName)
        {
            string field = (fieldName ?? "").EndsWith("Detail") ? fieldName.Substring(0, fieldName.Length - "Detail".Length) : (fieldName ?? "");
            switch (field)
            {
                case "AuthorName": return Localization.ucWFGrid.ColumnToolTipAuthor;
                case "AutoWriteChat": return Localization.ucWFGrid.ColumnToolTipAutoWriteChat;
                case "ProcessedDate": return Localization.ucWFGrid.ColumnToolTipChangeDate;
                case "Column1":
                case "Column2": return Localization.ucWFGrid.ColumnToolTipColumn1und2;
                case "CreateDate": return Localization.ucWFGrid.ColumnToolTipCreateDate;
                case "DeleteDictation": return Localization.ucWFGrid.ColumnToolTipDeleteDictation;
                case "DictationStateDocument": return Localization.ucWFGrid.ColumnToolTipDocument;
                case "DictationStatePhoto": return Localization.ucWFGrid.ColumnTipFoto;
                case "File": return Localization.ucWFGrid.ColumnToolTipFile;
                case "Number": return Localization.ucWFGrid.ColumnToolTipGroup;
                case "Length": return Localization.ucWFGrid.ColumnToolTipLength;
                case "Notes": return Localization.ucWFGrid.ColumnToolTipNote;
                case "Priority": return Localization.ucWFGrid.ColumnToolTipPriority;
                case "Typist": return Localization.ucWFGrid.ColumnToolTipSachbearbeiter;
                case "ScheduleTime": return Localization.ucWFGrid.ColumnToolTipSchedule;
                case "SendTo": return Localization.ucWFGrid.ColumnToolTipSendToDate;
                case "STM": return Localization.ucWFGrid.ColumnToolTipSMS;
                case "Title": return Localization.ucWFGrid.ColumnToolTipTitle;
                case "Encrypted": return Localization.ucWFGrid.ColumnToolTipVerschluesslung;
                case "DictationStatus": return Localization.ucWFGrid.ColumnToolTipWave;
                default: return "";
            }
        }

        #endregion

        #region Folder check

        /// <summary>
        /// Switches the host's folder check off while the action (usually a modal dialog) runs: OptionsHelper's rule,
        /// for the grid's key event.
        /// </summary>
        public static void WithoutFolderCheck(ProcessingGridKeyDel processingKeyEvent, Action action)
        {
            OptionsHelper.WithoutFolderCheck(FolderCheckKey(processingKeyEvent), action);
        }

        public static T WithoutFolderCheck<T>(ProcessingGridKeyDel processingKeyEvent, Func<T> expression)
        {
            return OptionsHelper.WithoutFolderCheck(FolderCheckKey(processingKeyEvent), expression);
        }

        /// <summary>
        /// Asks the host to switch the folder check off; true when it was on (the host answers true).
        /// </summary>
        public static bool PauseFolderCheck(ProcessingGridKeyDel processingKeyEvent)
        {
            return OptionsHelper.PauseFolderCheck(FolderCheckKey(processingKeyEvent));
        }

        public static void ResumeFolderCheck(ProcessingGridKeyDel processingKeyEvent, bool butOnlyIfTrue = true)
        {
            OptionsHelper.ResumeFolderCheck(FolderCheckKey(processingKeyEvent), butOnlyIfTrue);
        }

        // The folder-check key of the grid's event, in the form OptionsHelper sends it.
        private static ProcessingKeyDel FolderCheckKey(ProcessingGridKeyDel processingKeyEvent)
        {
            // A null event gives a null key. The adapter ignores the key OptionsHelper passes and
            // always sends FolderCheckEnabled with its value.
            return processingKeyEvent == null ? null : new ProcessingKeyDel((key, value) => processingKeyEvent(ProcessingWFGridKeys.FolderCheckEnabled, value));
        }

        #endregion
    }
}
