using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RalviDor
{
    /// <summary>
    /// The user's column choices of the dictation grid: where each column shows
    /// (%APPDATA%\ValreRia\WFGrid\ColumnVisibility.xml) and the three-level sort
    /// (ColumnSorting.xml). Without a saved file every column shows in the main row and nothing
    /// is sorted.
    /// </summary>
    public static partial class GridViewHelper
    {
        // preference number -> grid field (numbers as ucWFGrid.SetColumnVisibility reads them)
        private static readonly Tuple<int, string, Func<string>>[] gridColumns =
        {
            Tuple.Create<int, string, Func<string>>(0, "File", () => Localization.ucWFGrid.ColumnHeaderAkte),
            Tuple.Create<int, string, Func<string>>(1, "DictationStateDocument", () => Localization.ucWFGrid.ColumnHeaderAnhaenge),
            Tuple.Create<int, string, Func<string>>(2, "AuthorName", () => Localization.ucWFGrid.ColumnHeaderAutor),
            Tuple.Create<int, string, Func<string>>(3, "Notes", () => Localization.ucWFGrid.ColumnHeaderBemerkung),
            Tuple.Create<int, string, Func<string>>(4, "BGSRID", () => Localization.ucWFGrid.ColumnHeaderBGSRID),
            Tuple.Create<int, string, Func<string>>(5, "DictationStatus", () => Localization.ucWFGrid.ColumnHeaderDictationStatus),
            Tuple.Create<int, string, Func<string>>(6, "Encrypted", () => Localization.ucWFGrid.ColumnHeaderEncrypted),
            Tuple.Create<int, string, Func<string>>(7, "CreateDate", () => Localization.ucWFGrid.ColumnHeaderErstelltAm),
            Tuple.Create<int, string, Func<string>>(8, "ScheduleTime", () => Localization.ucWFGrid.ColumnHeaderFertigBis),
            Tuple.Create<int, string, Func<string>>(9, "Number", () => Localization.ucWFGrid.ColumnHeaderGruppe),
            Tuple.Create<int, string, Func<string>>(10, "Length", () => Localization.ucWFGrid.ColumnHeaderLaenge),
            Tuple.Create<int, string, Func<string>>(11, "Priority", () => Localization.ucWFGrid.ColumnHeaderPrioritaet),
            Tuple.Create<int, string, Func<string>>(12, "Typist", () => Localization.ucWFGrid.ColumnHeaderSchreibkraft),
            Tuple.Create<int, string, Func<string>>(13, "ProcessedDate", () => Localization.ucWFGrid.ColumnHeaderDateWorked),
            Tuple.Create<int, string, Func<string>>(14, "DictationStatePhoto", () => Localization.ucWFGrid.ColumnHeaderPhoto),
            Tuple.Create<int, string, Func<string>>(15, "SenderAdress", () => Localization.ucWFGrid.ColumnHeaderSender),
            Tuple.Create<int, string, Func<string>>(16, "SendTo", () => Localization.ucWFGrid.ColumnHeaderSendTo),
            Tuple.Create<int, string, Func<string>>(17, "STM", () => Localization.ucWFGrid.ColumnHeaderSTM),
            Tuple.Create<int, string, Func<string>>(18, "Title", () => Localization.ucWFGrid.ColumnHeaderTitle),
            Tuple.Create<int, string, Func<string>>(20, "McWritePrice", () => Localization.ucWFGrid.ColumnHeaderPrice),
            Tuple.Create<int, string, Func<string>>(21, "RunningNote", () => Localization.ucWFGrid.ColumnHeaderRunningNote),
            Tuple.Create<int, string, Func<string>>(22, "Filename", () => Localization.ucWFGrid.ColumnHeaderDateiname),
            Tuple.Create<int, string, Func<string>>(23, "Column1", () => Localization.ucWFGrid.ColumnHeaderSpalte1),
            Tuple.Create<int, string, Func<string>>(24, "Column2", () => Localization.ucWFGrid.ColumnHeaderSpalte2),
            Tuple.Create<int, string, Func<string>>(25, "RealCreateDate", () => Localization.ucWFGrid.ColumnHeaderErzeugtam),
            Tuple.Create<int, string, Func<string>>(27, "FolderName", () => Localization.ucWFGrid.ColumnHeaderVerzeichnis),
            Tuple.Create<int, string, Func<string>>(28, "AutoWriteChat", () => Localization.ucWFGrid.ColumnHeaderAutoWriteChat),
            Tuple.Create<int, string, Func<string>>(29, "DeleteDictation", () => Localization.ucWFGrid.ColumnHeaderDeleteDictation),
        };

        /// <summary>
        /// Both settings files sit in the same per-user folder under ApplicationData, so they
        /// follow the Windows user rather than the machine.
        /// </summary>
        private static string GridSettingsFile(string name)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid", name);
        }

        /// <summary>
        /// Returns null both for a missing file and for one XmlSerializer cannot read (it wraps
        /// parse errors in InvalidOperationException). Any other exception, such as a denied
        /// access, still reaches the caller.
        /// </summary>
        private static T LoadXml<T>(string path) where T : class
        {
            if (!File.Exists(path))
                return null;
            try
            {
                using (var stream = File.OpenRead(path))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
            catch (InvalidOperationException)
            {
                // an unreadable file counts as none
                return null;
            }
        }

        private static void SaveXml<T>(string path, T value)
        {
            // The folder does not exist before the first save, and File.Create would throw
            // DirectoryNotFoundException without it.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Create truncates an existing file, so a shorter list leaves no tail of the old
            // XML behind.
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(T)).Serialize(stream, value);
        }

        /// <summary>
        /// The saved column places; both grid views share the one file the grid's reset deletes.
        /// </summary>
        public static ObservableCollection<ColumnOptions> LoadGridColumnVisibility(GridViewType gridViewType)
        {
            var saved = LoadXml<ObservableCollection<ColumnOptions>>(GridSettingsFile("ColumnVisibility.xml"));
            // An empty saved list counts as no file, so the grid never starts without columns.
            if (saved != null && saved.Count > 0)
                return saved;
            // Defaults take the preference number as FieldName and the header text in the current
            // UI language. A saved list keeps the header text it was saved with. Numbers 19 and 26
            // have no entry, so the default list holds 28 columns.
            return new ObservableCollection<ColumnOptions>(gridColumns.Select(c => new ColumnOptions { FieldName = c.Item1, ColumnName = c.Item3() }));
        }

        /// <summary>
        /// Both grid views write the same file, whatever gridViewType says.
        /// </summary>
        public static void SaveGridColumnVisibility(ObservableCollection<ColumnOptions> columns, GridViewType gridViewType)
        {
            SaveXml(GridSettingsFile("ColumnVisibility.xml"), columns);
        }

        /// <summary>
        /// The saved sort levels: one entry per column plus "---" (FieldName -1, no column); the
        /// entries flagged ColumnSortFirst/Second/Third are the three levels.
        /// </summary>
        public static ObservableCollection<ColumnSorting> LoadGridColumnSort()
        {
            var saved = LoadXml<ObservableCollection<ColumnSorting>>(GridSettingsFile("ColumnSorting.xml"));
            if (saved != null && saved.Count > 0)
                return saved;
            // "---" is always the first default entry, with FieldName -1, so a sort level can be
            // set to "no column".
            var columns = new ObservableCollection<ColumnSorting> { new ColumnSorting { FieldName = -1, ColumnName = "---", FieldNameString = "---" } };
            // Unlike the visibility list, sort entries also carry the grid field name (Item2) in
            // FieldNameString.
            foreach (var c in gridColumns)
                columns.Add(new ColumnSorting { FieldName = c.Item1, FieldNameString = c.Item2, ColumnName = c.Item3() });
            return columns;
        }

        public static void SaveGridColumnSort(ObservableCollection<ColumnSorting> columns)
        {
            SaveXml(GridSettingsFile("ColumnSorting.xml"), columns);
        }
    }
}
