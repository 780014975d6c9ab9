using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // Folder tree and V-mode: the file logic the folder scan and the V-mode bar rest on.
    public class TreeTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own root folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "RalviDorTree" + Guid.NewGuid().ToString("N"));

        public TreeTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            // Chart entries that point into root are cleared from the shared ini; ChPath and
            // ChartTypist pair up by index, so both are cleared.
            for (int index = 1; index < 100; index++)
            {
                if (ValreRiaIni.ReadStringWithIndex("ChPath", index).StartsWith(root))
                {
                    ValreRiaIni.WriteStringWithIndex("ChPath", "", index);
                    ValreRiaIni.WriteStringWithIndex("ChartTypist", "", index);
                }
            }
            Directory.Delete(root, true);
        }

        private string Picture(string folder, string name, ImageFormat format)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            // Width and height differ, so the size check also catches sides that were swapped.
            using (Bitmap bitmap = new Bitmap(4, 6))
            {
                bitmap.Save(path, format);
            }
            return path;
        }

        [Fact]
        public void UserPicturesBecomeJpegAndOnlyTheSclipSourceIsDeleted()
        {
            string sclip = Picture(Path.Combine(root, "_dnsclip"), "1$a@b.de@@2$MEIER@@.png", ImageFormat.Png);
            string folder = Picture(Path.Combine(root, "MEIER"), "MEIER^a@b.de.bmp", ImageFormat.Bmp);
            string jpeg = Picture(Path.Combine(root, "MEIER"), "other.jpg", ImageFormat.Jpeg);

            string convertedSclip = TreeViewHelper.ConvertBitmapToJPG(sclip);
            string convertedFolder = TreeViewHelper.ConvertBitmapToJPG(folder);

            Assert.Equal(Path.ChangeExtension(sclip, ".jpg"), convertedSclip);
            // Only the _dnsclip source is deleted after conversion; the picture in the typist
            // folder is kept.
            Assert.False(File.Exists(sclip));
            Assert.Equal(Path.ChangeExtension(folder, ".jpg"), convertedFolder);
            Assert.True(File.Exists(folder));
            using (Image image = Image.FromFile(convertedFolder))
            {
                Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
                Assert.Equal(new Size(4, 6), image.Size);
            }
            // A file that is already a JPEG comes back with the same path.
            Assert.Equal(jpeg, TreeViewHelper.ConvertBitmapToJPG(jpeg));
        }

        [Fact]
        public void DocumentReturnWritesOneRouteFilePerAuthorAndRemovesIt()
        {
            string net = Path.Combine(root, "net");
            string local = Path.Combine(root, "local", "MEIER");
            Directory.CreateDirectory(local);
            Directory.CreateDirectory(net);
            string routeFile = Path.Combine(net, "_routes", "MEIER.rt");
            using (HostEnvironment.BaseFolders(net))
            {
                VModeHelper.CreateDNWorkflowManagerRTFile(Path.Combine(net, "MEIER"), local, "MEIER");
                VModeHelper.CreateDNWorkflowManagerRTFile(Path.Combine(net, "OTHER"), local, "MEIER");
                VModeHelper.CreateDNWorkflowManagerRTFile(Path.Combine(net, "MUELLER"), Path.Combine(root, "local", "MUELLER"), "MUELLER");

                // The file holds the network erl folder, the local erl folder and a condition
                // line; the call with OTHER leaves the first line unchanged.
                Assert.Equal(new[] { Path.Combine(net, "MEIER", "erl"), Path.Combine(local, "erl"), "3$ ist \"MEIER\"" }, File.ReadAllLines(routeFile));
                // MUELLER's local folder was never created, and no route file is written for
                // MUELLER.
                Assert.False(File.Exists(Path.Combine(net, "_routes", "MUELLER.rt")));
                VModeHelper.DeleteDNWorkflowManagerRTFile("MEIER");
                Assert.False(File.Exists(routeFile));
            }
        }

        [Fact]
        public void CloudFilesGoToTheLocalTypistFolderInVMode()
        {
            string local = Path.Combine(root, "local");
            string net = Path.Combine(root, "net", "pool");
            ValreRiaIni.NetTypistPath = @"N:\dictations\typ1\";
            ValreRiaIni.TypistShortcut = "MEIER";
            ValreRiaIni.VModus = true;
            // The using statement without braces covers the whole try/finally below it.
            using (HostEnvironment.BaseFolders(ValreRiaIni.NetBasePath, local))
            try
            {
                // the typist folder named like the network one is missing: the shortcut folder is made
                Assert.Equal(Path.Combine(local, "MEIER") + "\\", VModeHelper.SetVModePath(@"C:\data\_cloud\a.wav", net));
                Assert.True(Directory.Exists(Path.Combine(local, "MEIER")));
                Directory.CreateDirectory(Path.Combine(local, "typ1"));
                // Once a local folder named like the last part of the network typist path exists,
                // it is used instead of the shortcut folder.
                Assert.Equal(Path.Combine(local, "typ1") + "\\", VModeHelper.SetVModePath(@"C:\data\_cloud\a.wav", net));
                // Files outside a _cloud folder keep the given network path.
                Assert.Equal(net + "\\", VModeHelper.SetVModePath(@"C:\import\a.wav", net));
                ValreRiaIni.VModus = false;
                Assert.Equal(net + "\\", VModeHelper.SetVModePath(@"C:\data\_cloud\a.wav", net));
            }
            finally
            {
                // VModus is a shared setting; resetting it keeps later tests out of V-mode even if
                // an assert fails.
                ValreRiaIni.VModus = false;
            }
        }

        [Fact]
        public void ChartListsEachTypistOncePerFolder()
        {
            string folder = Path.Combine(root, "MEIER");
            TreeViewHelper.SetFolderToChart(folder, "meier");
            // Typist names compare case-insensitively, so meier and Meier are one entry; folder
            // paths do too (see folder.ToUpper() below).
            TreeViewHelper.SetFolderToChart(folder, "Meier");
            TreeViewHelper.SetFolderToChart(folder, "mueller");

            Assert.True(TreeViewHelper.IsFolderInChart(folder.ToUpper(), "MEIER"));
            Assert.True(TreeViewHelper.IsFolderInChart(folder, "mueller"));
            // Removing one typist leaves the other typists for the same folder in place.
            TreeViewHelper.RemoveFolderFromChart(folder, "meier");
            Assert.False(TreeViewHelper.IsFolderInChart(folder, "MEIER"));
            Assert.True(TreeViewHelper.IsFolderInChart(folder, "MUELLER"));
            Assert.False(TreeViewHelper.IsFolderInChart(Path.Combine(root, "OTHER"), "MUELLER"));
        }
    }
}
