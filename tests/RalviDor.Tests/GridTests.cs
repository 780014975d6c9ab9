using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // The dictation grid's logic that needs no WPF: the infos in the file names, the locked-file
    // check and the host's folder check around dialogs.
    public class GridTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, removed in Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "RalviDorGrid" + Guid.NewGuid().ToString("N"));

        public GridTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Read-only files left by the locked-file test would otherwise stop the delete.
            foreach (var file in Directory.GetFiles(folder))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EditDictationInfoRewritesTheNameOfTheDictationAndItsCompanions()
        {
            // Each @@n$ field holds one info: 3 author, 4 schedule date, 5 priority, 6 length, 7
            // creation time, 8 file, 91 dictation ID.
            string dictation = Path.Combine(folder, "x@@2$wav@@3$Mueller@@4$13-12-2026@@5$frist@@6$3$45@@7$17-01-2019@11$12$20@@8$101²219@@91$4711@@.wav");
            File.WriteAllText(dictation, "RIFF");
            File.WriteAllText(dictation.Replace("@@.wav", "@@.llk"), "link");

            var infos = GridViewHelper.FilterDictationInfos(dictation);
            Assert.Equal("Mueller", infos.AuthorName);
            Assert.Equal(new DateTime(2026, 12, 13), infos.ScheduleTime);
            Assert.Equal(new DateTime(2019, 1, 17, 11, 12, 20), infos.CreateDate);
            Assert.Equal("3:45", infos.Length);
            // In the name "/" is written ²2 and ":" ²3, so 101²219 reads 101/19.
            Assert.Equal("101/19", infos.File);
            Assert.Equal("4711", infos.DictationID);
            Assert.False(infos.Encrypted);

            string renamed = GridViewHelper.EditDictationInfo("Notes", "Brief: an Kunde", dictation);
            // "normal" removes the @@5$ field, so Priority reads "".
            renamed = GridViewHelper.EditDictationInfo("Priority", "normal", renamed);
            // CheckFilesFormat trims " 202-20 " and writes it as 202/20.
            renamed = GridViewHelper.EditDictationInfo("File", GridViewHelper.CheckFilesFormat(" 202-20 "), renamed);

            // The new notes field is appended last, and the .llk companion is renamed along with
            // the .wav.
            Assert.Equal(Path.Combine(folder, "x@@2$wav@@3$Mueller@@4$13-12-2026@@6$3$45@@7$17-01-2019@11$12$20@@8$202²220@@91$4711@@11$Brief²3 an Kunde@@.wav"), renamed);
            // The names are sorted because GetFiles gives no fixed order.
            Assert.Equal(new[] { Path.GetFileName(renamed).Replace("@@.wav", "@@.llk"), Path.GetFileName(renamed) },
                         Array.ConvertAll(Directory.GetFiles(folder, "*", SearchOption.TopDirectoryOnly), Path.GetFileName).OrderedCopy());
            var edited = GridViewHelper.FilterDictationInfos(renamed);
            Assert.Equal("Brief: an Kunde", edited.Notes);
            Assert.Equal("", edited.Priority);
            Assert.Equal("202/20", edited.File);
        }

        [Fact]
        public void EditDictationInfoKeepsNamesItCannotChange()
        {
            string dictation = Path.Combine(folder, "y@@2$wav@@.wav.enc");
            File.WriteAllText(dictation, "x");
            // An unknown column leaves the name unchanged.
            Assert.Equal(dictation, GridViewHelper.EditDictationInfo("NoSuchColumn", "1", dictation));
            Assert.True(GridViewHelper.FilterDictationInfos(dictation).Encrypted);

            string target = Path.Combine(folder, "y@@2$wav@@5$hoch@@.wav.enc");
            File.WriteAllText(target, "already there");
            // When the new name is taken, nothing is renamed and neither file is overwritten.
            Assert.Equal(dictation, GridViewHelper.EditDictationInfo("Priority", "hoch", dictation));
            Assert.Equal("x", File.ReadAllText(dictation));
        }

        [Fact]
        public void LockedFilesAreOpenReadOnlyOrMissing()
        {
            string file = Path.Combine(folder, "z@@2$wav@@.wav");
            File.WriteAllText(file, "x");
            Assert.False(GridViewHelper.IsFileLocked(file));
            // A file opened with FileShare.None counts as locked.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.True(GridViewHelper.IsFileLocked(file));
            File.SetAttributes(file, FileAttributes.ReadOnly);
            Assert.True(GridViewHelper.IsFileLocked(file));
            // A missing file also counts as locked.
            Assert.True(GridViewHelper.IsFileLocked(Path.Combine(folder, "missing.wav")));
        }

        [Fact]
        public void FolderCheckIsResumedOnlyWhenItWasOnAndAlsoAfterAnError()
        {
            foreach (bool wasOn in new[] { true, false })
            {
                var calls = new List<object>();
                // The host answers the switch-off with the check's previous state, and that answer
                // decides whether the check is switched on again.
                ProcessingGridKeyDel host = (key, value) => { calls.Add(value); return key == GridViewHelper.ProcessingWFGridKeys.FolderCheckEnabled && (bool)value == false ? (object)wasOn : null; };
                Assert.Throws<InvalidOperationException>(() => GridViewHelper.WithoutFolderCheck(host, () => throw new InvalidOperationException()));
                // The check is switched on again only if it was on, even after the action threw.
                Assert.Equal(wasOn ? new object[] { false, true } : new object[] { false }, calls.ToArray());
            }
            // Without a host the action just runs and its result is returned.
            Assert.Equal(7, GridViewHelper.WithoutFolderCheck(null, () => 7));
        }
    }

    // The column places and sort levels the grid and its column windows share
    // (%APPDATA%\ValreRia\WFGrid); files already there are put back afterwards.
    public class GridColumnTests : IDisposable
    {
        private static readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
        private readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();

        public GridColumnTests()
        {
            foreach (var name in new[] { "ColumnVisibility.xml", "ColumnSorting.xml" })
            {
                string path = Path.Combine(folder, name);
                if (File.Exists(path))
                {
                    saved[path] = File.ReadAllBytes(path);
                    File.Delete(path);
                }
            }
        }

        public void Dispose()
        {
            foreach (var name in new[] { "ColumnVisibility.xml", "ColumnSorting.xml" })
                File.Delete(Path.Combine(folder, name));
            foreach (var file in saved)
                File.WriteAllBytes(file.Key, file.Value);
        }

        [Fact]
        public void ColumnPlacesAndSortLevelsAreKept()
        {
            var columns = GridViewHelper.LoadGridColumnVisibility(GridViewHelper.GridViewType.GridViewDictationFolder);
            // The dictation-folder view has 28 columns, all in the main row by default.
            Assert.Equal(28, columns.Count);
            Assert.All(columns, c => Assert.True(c.ShowColumnMainRow));
            var notes = columns.Single(c => c.FieldName == 3);
            notes.ShowColumnMainRow = false;
            notes.ShowColumnDetails = true;
            GridViewHelper.SaveGridColumnVisibility(columns, GridViewHelper.GridViewType.GridViewDictationFolder);
            var reloaded = GridViewHelper.LoadGridColumnVisibility(GridViewHelper.GridViewType.GridViewDictationFolder).Single(c => c.FieldName == 3);
            Assert.False(reloaded.ShowColumnMainRow);
            Assert.True(reloaded.ShowColumnDetails);

            var sort = GridViewHelper.LoadGridColumnSort();
            // The sort list starts with the "---" entry.
            Assert.Equal("---", sort[0].FieldNameString);
            var priority = sort.Single(c => c.FieldNameString == "Priority");
            priority.ColumnSortFirst = true;
            priority.ColumnSortDirectionAscending = true;
            GridViewHelper.SaveGridColumnSort(sort);
            var first = GridViewHelper.LoadGridColumnSort().Single(c => c.ColumnSortFirst);
            Assert.Equal("Priority", first.FieldNameString);
            Assert.True(first.ColumnSortDirectionAscending);
        }

        [Fact]
        public void AnUnreadableColumnFileGivesTheDefaults()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "ColumnSorting.xml"), "<ArrayOfColumnSorting><ColumnSorting>");
            var sort = GridViewHelper.LoadGridColumnSort();
            // A truncated file falls back to the 29 defaults with no sort level set.
            Assert.Equal(29, sort.Count);
            Assert.DoesNotContain(sort, c => c.ColumnSortFirst || c.ColumnSortSecond || c.ColumnSortThird);
        }
    }

    // The field lists of the grid's combo boxes and of DotNet.ReadFromDataFile, kept in
    // <LocalBasePath>\_DNData as the example host sets it up.
    public class GridFieldListTests : IDisposable
    {
        private readonly string data;
        private readonly string[] names = { "dnAuthorList.dn", "dnDgnUs.dn", "dnFileList.dn" };

        public GridFieldListTests()
        {
            // Read only so the example host environment is set up before LocalBasePath is used.
            string unused = HostEnvironment.Folder;
            data = Directory.CreateDirectory(Path.Combine(ValreRiaIni.LocalBasePath, "_DNData")).FullName;
            foreach (var name in names)
                File.Delete(Path.Combine(data, name));
        }

        public void Dispose()
        {
            foreach (var name in names)
                File.Delete(Path.Combine(data, name));
        }

        [Fact]
        public void ListsAreReadFromTheDataFilesAndTypedValuesJoinThem()
        {
            File.WriteAllLines(Path.Combine(data, "dnAuthorList.dn"), new[] { "Mueller */* mueller@example.org", "", "Schulz" });
            File.WriteAllLines(Path.Combine(data, "dnDgnUs.dn"), new[] { "Profil A */* de" });

            Assert.Equal(new[] { "Mueller", "Schulz" }, GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.AuthorList, true));
            Assert.Equal(new[] { "Mueller */* mueller@example.org", "Schulz" }, GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.AuthorList, false));

            // The typed " Meier " joins the author list trimmed. "mueller" is already there as
            // Mueller and is not added twice.
            GridViewHelper.AddComboValues("AuthorNameDetail", " Meier ");
            GridViewHelper.AddComboValues("AuthorName", "mueller");
            // Title has no list, so its value is not kept anywhere.
            GridViewHelper.AddComboValues("Title", "kein Feld mit Liste");
            GridViewHelper.AddComboValues("File", "101/19");

            GridViewHelper.GetAllLists();
            Assert.Equal(new[] { "Mueller */* mueller@example.org", "Schulz", "Meier" }, GridViewHelper.thisFieldLists.AuthorList.ListofField);
            Assert.Equal(new[] { "Profil A */* de" }, GridViewHelper.thisFieldLists.BGSRIDList.ListofField);
            Assert.Equal(new[] { "101/19" }, GridViewHelper.thisFieldLists.FileList.ListofField);
            Assert.Empty(GridViewHelper.thisFieldLists.TypistList.ListofField);
        }
    }

    internal static class GridTestExtensions
    {
        public static string[] OrderedCopy(this string[] names)
        {
            var copy = (string[])names.Clone();
            // Ordinal, so the order does not depend on the current culture.
            Array.Sort(copy, StringComparer.Ordinal);
            return copy;
        }
    }
}
