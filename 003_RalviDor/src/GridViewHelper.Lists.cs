using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace RalviDor
{
    /// <summary>
    /// The field lists of the grid's combo boxes and of the host (DotNet.ReadFromDataFile), read
    /// from &lt;LocalBasePath&gt;\_DNData\dn&lt;ListName&gt;.dn (one entry a line, an optional
    /// " */* " tail after the name), and the channel settings the context menu asks for.
    /// </summary>
    public static partial class GridViewHelper
    {
        /// <summary>
        /// One field list.
        /// </summary>
        public class FieldList
        {
            /// <summary>
            /// Null until GetAllLists has run for the first time.
            /// </summary>
            public IEnumerable<string> ListofField;
        }

        /// <summary>
        /// All field lists, filled by GetAllLists.
        /// </summary>
        public class FieldLists
        {
            public FieldList AuthorList = new FieldList();
            public FieldList TypistList = new FieldList();
            public FieldList UserNotesList = new FieldList();
            public FieldList Column1List = new FieldList();
            public FieldList Column2List = new FieldList();
            public FieldList FileList = new FieldList();
            public FieldList BGSRIDList = new FieldList();
            public FieldList GroupNumberList = new FieldList();
            public FieldList SendenAnEMailList = new FieldList();
            public FieldList ShortUserNameList = new FieldList();
        }

        /// <summary>
        /// Shared by every caller. GetAllLists swaps in new lists instead of changing the old ones,
        /// so a reader that holds an older list keeps its old entries.
        /// </summary>
        public static FieldLists thisFieldLists = new FieldLists();

        private static string DataFilePath(ReadDataFilesName dataFile)
        {
            // the speech-profile list is the file OptionsHelper reads as DragonProfiles
            string name = dataFile == ReadDataFilesName.BGSRIDList ? "dnDgnUs.dn" : "dn" + dataFile + ".dn";
            // The path follows ValreRiaIni.LocalBasePath at call time. For example, AuthorList
            // reads "<LocalBasePath>\_DNData\dnAuthorList.dn". Renaming an enum member therefore
            // renames its file.
            return Path.Combine(ValreRiaIni.LocalBasePath, "_DNData", name);
        }

        /// <summary>
        /// The entries of a field list; with onlyName the " */* ..." tail of each line is cut off.
        /// Empty when the data file does not exist.
        /// </summary>
        public static IEnumerable<string> ReadFromDataFile(ReadDataFilesName dataFile, bool onlyName)
        {
            string path = DataFilePath(dataFile);
            // Never null: a missing file gives an empty list.
            if (!File.Exists(path))
                return new List<string>();
            // Reading and AddComboValues' appending both use the machine's ANSI code page, so
            // umlauts come back unchanged. Blank or whitespace-only lines are dropped.
            var lines = File.ReadAllLines(path, Encoding.Default).Where(l => l.Trim() != "");
            if (onlyName)
                lines = lines.Select(l => l.IndexOf("*/*", StringComparison.Ordinal) > -1 ? l.Substring(0, l.IndexOf("*/*", StringComparison.Ordinal)).Trim() : l);
            return lines.ToList();
        }

        /// <summary>
        /// Reloads every field list from its data file.
        /// </summary>
        public static void GetAllLists()
        {
            thisFieldLists.AuthorList.ListofField = ReadFromDataFile(ReadDataFilesName.AuthorList, false);
            thisFieldLists.TypistList.ListofField = ReadFromDataFile(ReadDataFilesName.TypistList, false);
            thisFieldLists.UserNotesList.ListofField = ReadFromDataFile(ReadDataFilesName.UserNotesList, false);
            thisFieldLists.Column1List.ListofField = ReadFromDataFile(ReadDataFilesName.Column1List, false);
            thisFieldLists.Column2List.ListofField = ReadFromDataFile(ReadDataFilesName.Column2List, false);
            thisFieldLists.FileList.ListofField = ReadFromDataFile(ReadDataFilesName.FileList, false);
            thisFieldLists.BGSRIDList.ListofField = ReadFromDataFile(ReadDataFilesName.BGSRIDList, false);
            thisFieldLists.GroupNumberList.ListofField = ReadFromDataFile(ReadDataFilesName.GroupNumberList, false);
            thisFieldLists.SendenAnEMailList.ListofField = ReadFromDataFile(ReadDataFilesName.SendenAnEMailList, false);
            thisFieldLists.ShortUserNameList.ListofField = ReadFromDataFile(ReadDataFilesName.ShortUserNameList, false);
        }

        /// <summary>
        /// A value typed into an editable column joins that column's list (once), so the combo
        /// box offers it next time. Columns without a list are left alone.
        /// </summary>
        public static void AddComboValues(string cellName, string value)
        {
            ReadDataFilesName dataFile;
            // Detail cells share the list of their column: "AuthorNameDetail" maps like
            // "AuthorName". A null name falls to the default case.
            switch ((cellName ?? "").Replace("Detail", ""))
            {
                case "AuthorName": dataFile = ReadDataFilesName.AuthorList; break;
                case "Typist": dataFile = ReadDataFilesName.TypistList; break;
                case "Notes": dataFile = ReadDataFilesName.UserNotesList; break;
                case "Column1": dataFile = ReadDataFilesName.Column1List; break;
                case "Column2": dataFile = ReadDataFilesName.Column2List; break;
                case "File": dataFile = ReadDataFilesName.FileList; break;
                default: return;
            }
            value = (value ?? "").Trim();
            if (value == "" || ReadFromDataFile(dataFile, true).Any(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase)))
                return;
            string path = DataFilePath(dataFile);
            // Lets the first value of any list create the _DNData folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllLines(path, new[] { value }, Encoding.Default);
        }

        /// <summary>
        /// Whether a send channel of the given kind (ValreRiaCommunicator.SliceType) is switched on.
        /// </summary>
        public static bool ChannelActivated(int sliceType)
        {
            // Any int can be cast here. Numbers outside the enum fall to the default case and read
            // as switched off.
            switch ((ValreRiaCommunicator.SliceType)sliceType)
            {
                case ValreRiaCommunicator.SliceType.PlayerContact:
                    // A player contact counts as available when mail, DESync or WLAN is on.
                    // PlayerChannelActivated leaves mail out.
                    return ValreRiaIni.ChannelEMailActivated || ValreRiaIni.ChannelDESyncActivated || ValreRiaIni.ChannelWLANActivated;
                case ValreRiaCommunicator.SliceType.IrcContact:
                    return ValreRiaIni.ChannelIRCActivated;
                case ValreRiaCommunicator.SliceType.EMail:
                    return ValreRiaIni.ChannelEMailActivated;
                case ValreRiaCommunicator.SliceType.DESync:
                    return ValreRiaIni.ChannelDESyncActivated;
                case ValreRiaCommunicator.SliceType.WLAN:
                    return ValreRiaIni.ChannelWLANActivated;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A player sends to a contact only over the channels that need no mail account of its
        /// own (DeSync or WLAN).
        /// </summary>
        public static bool PlayerChannelActivated()
        {
            return ValreRiaIni.ChannelDESyncActivated || ValreRiaIni.ChannelWLANActivated;
        }
    }
}
