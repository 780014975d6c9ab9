using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // The host's DotNet class (IDotNet) beyond sound and import: progress window, field lists, the Redemption hand-off,
    // own user image, DPI, silhouette check, housekeeping, removal log, timed existence checks, recording/channel settings
    // and path identity. The Windows-only guards of the housekeeping jobs need Windows-style paths: under Mono
    // (MONO_IOMAP=all) the UNC form \\tmp\... of a local folder.
    public class DotNetTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty root under
        /// the temp folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ralvidor-dotnet-" + Guid.NewGuid().ToString("N"));

        public DotNetTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            // Recursive, so the folders the tests create below root are removed with it.
            Directory.Delete(root, true);
        }

        private string Folder(string name)
        {
            // Ends in a separator because callers append names and patterns directly, as in
            // Windows(folder) + "*.wav".
            return Directory.CreateDirectory(Path.Combine(root, name)).FullName + Path.DirectorySeparatorChar;
        }

        private static string Windows(string path)
        {
            // On Windows the path is returned unchanged. Elsewhere "/tmp/x/" becomes @"\\tmp\x\",
            // which Mono maps back with MONO_IOMAP=all.
            return Path.DirectorySeparatorChar == '\\' ? path : @"\\" + path.TrimStart('/').Replace('/', '\\');
        }

        private static string Touch(string path, string text = "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ProgressWindowFollowsTheHostsKeysUntilClosed()
        {
            // The asserts run on the STA thread, so the exception is carried out and the test
            // still fails on its own thread.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    IDotNet dotNet = new DotNet();
                    dotNet.ProgressBarWindow("initialize", "Import vom Gerät", 0, 4);
                    dotNet.ProgressBarWindow("addMainTitle", "DS2", 0, 0);
                    dotNet.ProgressBarWindow("show", "", 0, 0);
                    // Step 1 of 4 sets the first bar to 25.
                    dotNet.ProgressBarWindow("addprogress", "file1.ds2", 1, 4);
                    System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Single();
                    var bars = form.Controls.OfType<System.Windows.Forms.ProgressBar>().ToList();

                    Assert.Equal("Import vom Gerät", form.Text);
                    Assert.Contains(form.Controls.Cast<System.Windows.Forms.Control>(), c => c.Text == "DS2");
                    Assert.Equal(25, bars[0].Value);
                    // The file-count bar and the cancel button stay hidden until their own keys
                    // switch them on.
                    Assert.False(bars[1].Visible);
                    Assert.False(form.Controls.OfType<System.Windows.Forms.Button>().Single().Visible);
                    dotNet.ProgressBarWindow("setcancelbutton", "1", 0, 0);
                    // "2/2" with 2 of 2 fills the second bar to 100.
                    dotNet.ProgressBarWindow("addfilecount", "2/2", 2, 2);
                    Assert.True(form.Controls.OfType<System.Windows.Forms.Button>().Single().Visible);
                    Assert.True(bars[1].Visible);
                    Assert.Equal(100, bars[1].Value);

                    form.Controls.OfType<System.Windows.Forms.Button>().Single().PerformClick();
                    Assert.True(dotNet.ProgressBarWindow("getiscanceled", "", 0, 0));
                    dotNet.ProgressBarWindow("close", "", 0, 0);
                    Assert.Empty(System.Windows.Forms.Application.OpenForms);
                    // Closing clears the cancel state, and a key sent after close must not throw.
                    Assert.False(dotNet.ProgressBarWindow("getiscanceled", "", 0, 0));
                    dotNet.ProgressBarWindow("addprogress", "after close", 1, 1);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            // WinForms windows need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Assert.Null(failure);
        }

        [Fact]
        public void FieldListsAreReadFromTheDataFilesAndNeverNull()
        {
            string local = Folder("Local");
            using (HostEnvironment.BaseFolders(ValreRiaIni.NetBasePath, local))
            {
                Touch(Path.Combine(local, "_DNData", "dnAuthorList.dn"), "MEIER */* Dr. Meier\r\n\r\nSCHULZE\r\n");
                Touch(Path.Combine(local, "_DNData", "dnShortUserNameList.dn"), "ms\r\n");
                IDotNet dotNet = new DotNet();

                Assert.Equal(new[] { "MEIER */* Dr. Meier", "SCHULZE" }, dotNet.ReadFromDataFile("AuthorList"));
                Assert.Equal(new[] { "ms" }, dotNet.ReadFromDataFile("ShortUserName"));
                // A known list whose file is missing is empty. An unknown name yields one null
                // entry rather than null itself.
                Assert.Empty(dotNet.ReadFromDataFile("TypistList"));
                Assert.Equal(new string[] { null }, dotNet.ReadFromDataFile("NoSuchList"));
            }
        }

        // The Redemption tool (dpb\MailRedemption.exe beside the program) is played by a script that keeps what it was given
        // and answers a download with two attachments.
        [Fact]
        public void RedemptionMailIsHandedToTheToolAndItsDownloadAnswerRead()
        {
            // The tool is played by a shell script, so this test runs only where / separates
            // paths.
            if (Path.DirectorySeparatorChar == '\\')
                return;
            string local = Folder("Local");
            string dpb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb");
            string tool = Path.Combine(dpb, "MailRedemption.exe");
            string calls = Path.Combine(root, "calls.txt");
            // Stops if a real tool lies here, since finally deletes this path.
            Assert.False(File.Exists(tool));
            Touch(tool, "#!/bin/sh\necho \"$@\" >> '" + calls + "'\n"
                + "if [ \"$1\" = -send ]; then cp \"$2\" '" + Path.Combine(root, "sent.xml") + "'; fi\n"
                + "if [ \"$1\" = -download ]; then printf '<AttachmentFileList><EMailAdressList>anna@example.org</EMailAdressList>"
                + "<AttachmentFiles><string>%s/a.wav</string><string>%s/b.pdf</string></AttachmentFiles></AttachmentFileList>' \"$2\" \"$2\" > \"$3\"; fi\n");
            // The script must be executable to be started as the tool.
            System.Diagnostics.Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();
            try
            {
                using (HostEnvironment.BaseFolders(ValreRiaIni.NetBasePath, local))
                {
                    IDotNet dotNet = new DotNet();
                    // An entry splits at \0 into file and attachment name, and text from \x01 on
                    // is dropped. The entry without \0 and the null entry are left out of the
                    // mail.
                    string[] attachments = { "/akten/brief.doc\0Brief.doc\x01x", "ohne Anhangname", null };
                    dotNet.SendMailRedemption("Diktat fertig", "Bitte prüfen", "anna@example.org", ref attachments);
                    string[] files = new string[0];
                    string senders = "";
                    bool downloaded = dotNet.DownloadEMailRedemption(ref files, ref senders, Path.Combine(root, "in"));

                    string sendXml = Directory.GetFiles(Path.Combine(local, "_sndredemp")).Single();
                    string[] toolCalls = File.ReadAllLines(calls);
                    Assert.Equal("-send " + sendXml, toolCalls[0]);
                    // StartsWith is used because a third argument names the answer file the tool
                    // writes.
                    Assert.StartsWith("-download " + Path.Combine(root, "in") + " " + Path.Combine(local, "_dwnredemp"), toolCalls[1]);
                    var mail = System.Xml.Linq.XElement.Load(Path.Combine(root, "sent.xml"));
                    Assert.Equal("Diktat fertig", (string)mail.Element("SubjectText"));
                    Assert.Equal(new[] { "/akten/brief.doc|Brief.doc" },
                        mail.Descendants("EMailItemAttachments").Select(a => (string)a.Element("FileName") + "|" + (string)a.Element("AttachmentName")));
                    Assert.True(downloaded);
                    Assert.Equal("anna@example.org", senders);
                    // The returned files are the paths the answer lists, built on the download
                    // folder.
                    Assert.Equal(new[] { Path.Combine(root, "in") + "/a.wav", Path.Combine(root, "in") + "/b.pdf" }, files);
                }
            }
            finally
            {
                File.Delete(tool);
            }
        }

        [Fact]
        public void OwnUserImageIsTheFirstPictureWithTheOwnUserMarker()
        {
            string local = Folder("Local");
            using (HostEnvironment.BaseFolders(ValreRiaIni.NetBasePath, local))
            {
                IDotNet dotNet = new DotNet();
                // Without a _dnsclip folder the call throws rather than answering "".
                Assert.Throws<DirectoryNotFoundException>(() => dotNet.GetOwnUser());
                Touch(Path.Combine(local, "_dnsclip", "anna@@10-001@@98$ownuser@@7.txt"));
                Touch(Path.Combine(local, "_dnsclip", "bert@@10-001@@2$other@@8.png"));
                // The .txt carries the marker but is no picture, and the .png has another marker,
                // so neither counts.
                Assert.Equal("", dotNet.GetOwnUser());
                string own = Touch(Path.Combine(local, "_dnsclip", "anna@@10-001@@98$ownuser@@7.PNG"));
                // The extension is matched regardless of case.
                Assert.Equal(own, dotNet.GetOwnUser());
            }
        }

        [Fact]
        public void DpiRatioSetsTheScreenFactorOnlyWhenPositive()
        {
            IDotNet dotNet = new DotNet();
            try
            {
                dotNet.SetupDPI(1.25f);
                // The factor is the inverse of the ratio: 1 / 1.25 = 0.8.
                Assert.Equal(0.8f, DotNetStatic.ScreenMod, 3);
                dotNet.SetupDPI(0f);
                Assert.Equal(0f, DotNetStatic.VB6ScreenMod);
                // A ratio of 0 leaves the factor from the last positive call in place.
                Assert.Equal(0.8f, DotNetStatic.ScreenMod, 3);
                Assert.True(dotNet.GetAllScreenWidth() > 0);
            }
            finally
            {
                // Put back to 1 because ScreenMod is static and shared with other tests.
                dotNet.SetupDPI(1f);
            }
        }

        /// <summary>
        /// The CRC-32 of PNG chunks: reflected polynomial 0xedb88320, start and final xor
        /// 0xffffffff. It is taken over the chunk type and data.
        /// </summary>
        private static uint Crc(byte[] bytes)
        {
            uint crc = 0xffffffff;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc ^ 0xffffffff;
        }

        // A small PNG, with a tEXt chunk when a description is given.
        private static byte[] Png(string description)
        {
            var plain = new MemoryStream();
            using (var bitmap = new Bitmap(4, 4))
                bitmap.Save(plain, ImageFormat.Png);
            byte[] png = plain.ToArray();
            if (description == null)
                return png;
            byte[] chunk = Encoding.ASCII.GetBytes("tEXtDescription\0" + description);
            // The length field counts only the data, not the 4-byte type "tEXt". PNG stores it
            // big-endian, so the reverse assumes a little-endian host.
            byte[] length = BitConverter.GetBytes(chunk.Length - 4).Reverse().ToArray();
            byte[] crc = BitConverter.GetBytes(Crc(chunk)).Reverse().ToArray();
            // 33 bytes are the 8-byte signature plus the IHDR chunk (4 length + 4 type + 13 data +
            // 4 CRC), so the text chunk lands right after IHDR.
            return png.Take(33).Concat(length).Concat(chunk).Concat(crc).Concat(png.Skip(33)).ToArray();
        }

        [Fact]
        public void SilhouetteIsFoundInTheImageMetadataOfSmallImagesOnly()
        {
            IDotNet dotNet = new DotNet();
            string silhouette = Path.Combine(root, "silhouette.png"), photo = Path.Combine(root, "photo.png"), big = Path.Combine(root, "big.png");
            File.WriteAllBytes(silhouette, Png("silhouette grau"));
            File.WriteAllBytes(photo, Png(null));
            // Same description, but with 110000 trailing bytes the file counts as too big and
            // answers 0.
            File.WriteAllBytes(big, Png("silhouette").Concat(new byte[110000]).ToArray());

            Assert.Equal(1, dotNet.IsImageSilhouette(silhouette));
            Assert.Equal(0, dotNet.IsImageSilhouette(photo));
            Assert.Equal(0, dotNet.IsImageSilhouette(big));
            // A file that is not an image gives -1.
            Assert.Equal(-1, dotNet.IsImageSilhouette(Touch(Path.Combine(root, "no.png"), "no image")));
        }

        [Fact]
        public void CloudFolderIsEmptiedOnlyUnderAWindowsStyleBasePath()
        {
            string local = Folder("Local");
            string file = Touch(Path.Combine(local, "_cloud", "ReadMe_KnowHow_Tool.pdf"));
            Touch(Path.Combine(local, "_cloud", "case1", "report.1.pdf"));
            IDotNet dotNet = new DotNet();
            // Under Mono the plain / path fails the Windows-only guard, so the file stays.
            if (Path.DirectorySeparatorChar != '\\')
            {
                using (HostEnvironment.BaseFolders(ValreRiaIni.NetBasePath, local))
                    dotNet.CleanUpCloudFolder();
                Assert.True(File.Exists(file));
            }
            using (HostEnvironment.BaseFolders(ValreRiaIni.NetBasePath, Windows(local)))
                dotNet.CleanUpCloudFolder();

            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(local, "_cloud")));
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(local, "_DNData"), "RemovalsLog *.txt").Single());
            // Each removed file is logged in quotes, followed by the method that removed it.
            Assert.Contains("ReadMe_KnowHow_Tool.pdf\" ", log);
            Assert.Contains("DTSL.DotNet.CleanUpCloudFolder", log);
        }

        [Fact]
        public void SentDictationsOlderThanTheSetMonthsAreDeletedOnceADay()
        {
            string net = Folder("Net");
            // @@7$ carries the creation date as dd-MM-yyyy, and 2020 is far beyond 3 months.
            string old = Touch(Path.Combine(net, "MEIER", "send", "Brief@@7$01-01-2020 10$00$00@@.wav"));
            // The stop marker in @@2$ keeps a file whatever its age.
            string stopped = Touch(Path.Combine(net, "MEIER", "send", "Halt@@2$stop@@7$01-01-2020 10$00$00@@.wav"));
            // 80 days is under 3 months, so this file stays.
            string recent = Touch(Path.Combine(net, "MEIER", "send", "Neu@@7$" + DateTime.Now.AddDays(-80).ToString("dd-MM-yyyy") + " 10$00$00@@.wav"));
            int months = ValreRiaIni.DelSendedDicInMonths;
            string proved = ValreRiaIni.ProvedDeleteSendedDate;
            try
            {
                using (HostEnvironment.BaseFolders(Windows(net)))
                {
                    ValreRiaIni.DelSendedDicInMonths = 3;
                    ValreRiaIni.ProvedDeleteSendedDate = "";
                    IDotNet dotNet = new DotNet();
                    dotNet.DeleteSendedFilesInMonths();

                    Assert.False(File.Exists(old));
                    Assert.True(File.Exists(stopped));
                    Assert.True(File.Exists(recent));
                    // The day of the month is stored, so a second run on the same day deletes
                    // nothing.
                    Assert.Equal(DateTime.Now.Day.ToString(), ValreRiaIni.ProvedDeleteSendedDate);
                    Touch(old);
                    dotNet.DeleteSendedFilesInMonths();
                    Assert.True(File.Exists(old));
                    ValreRiaIni.ProvedDeleteSendedDate = "";
                    // With the day stamp cleared and 7 months set, the 2020 file is still kept.
                    ValreRiaIni.DelSendedDicInMonths = 7;
                    dotNet.DeleteSendedFilesInMonths();
                    Assert.True(File.Exists(old));
                }
            }
            finally
            {
                // These settings are static and persisted, so the test restores them.
                ValreRiaIni.DelSendedDicInMonths = months;
                ValreRiaIni.ProvedDeleteSendedDate = proved;
            }
        }

        [Fact]
        public void RemovalsAreLoggedBesideTheBaseFolderTheyLieUnder()
        {
            string net = Folder("Net"), local = Folder("Local");
            using (HostEnvironment.BaseFolders(Windows(net), Windows(local)))
            {
                IDotNet dotNet = new DotNet();
                // One file lies under the net base and one under the local base. Each log line
                // must land in that base's _DNData.
                string netFile = Windows(net) + @"MEIER\a.wav", localFile = Windows(local) + @"_cloud\b.wav";
                // Both calls return null on success.
                Assert.Null(dotNet.LogDeletion(netFile, "File.Delete", "Host", "Test 1"));
                Assert.Null(dotNet.LogMove(localFile, "File.Move", "Host", netFile));
                // A move with an empty destination is refused.
                Assert.Throws<ArgumentOutOfRangeException>(() => dotNet.LogMove(localFile, "File.Move", "Host", ""));

                string month = "RemovalsLog " + DateTime.Now.ToString("yyyy-MM") + ".txt";
                string netLine = File.ReadAllLines(Path.Combine(net, "_DNData", month)).Single();
                string localLine = File.ReadAllLines(Path.Combine(local, "_DNData", month)).Single();
                // Net deletions are tagged "Net DEL". The local move is tagged "Loc MOV" and ends
                // with its destination.
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} Net DEL """ + System.Text.RegularExpressions.Regex.Escape(netFile) + @""" – Usr:.* File\.Delete in Host Test 1$", netLine);
                Assert.Matches(@" Loc MOV """ + System.Text.RegularExpressions.Regex.Escape(localFile) + @""" – .* File\.Move in Host Dest:""" + System.Text.RegularExpressions.Regex.Escape(netFile) + @"""$", localLine);
            }
        }

        [Fact]
        public void TimedExistenceChecksAnswerFilesPatternsAndFolders()
        {
            string folder = Folder("MEIER");
            Touch(Path.Combine(folder, "Brief.wav"));
            IDotNet dotNet = new DotNet();

            Assert.True(dotNet.FileExists(Path.Combine(folder, "Brief.wav")));
            // FileExists also takes a wildcard pattern.
            Assert.True(dotNet.FileExists(Windows(folder) + "*.wav"));
            Assert.False(dotNet.FileExists(Windows(folder) + "*.pdf"));
            Assert.True(dotNet.SpecificFileExists(Windows(folder) + "Brief.*"));
            // A bare name without a folder is not found.
            Assert.False(dotNet.SpecificFileExists("Brief.wav"));
            Assert.True(dotNet.DirectoryExists(folder));
            Assert.False(dotNet.DirectoryExists(Path.Combine(folder, "missing")));
            // null answers false instead of throwing.
            Assert.False(dotNet.FileExists(null));
        }

        [Fact]
        public void StereoConferenceSettingsAreRevertedWithoutAStereoRecorder()
        {
            int format = ValreRiaIni.RecFormat;
            bool conference = ValreRiaIni.ConferenceRecord;
            string splitting = ValreRiaIni.ConferenceSplitingTime, mode = ValreRiaIni.StereoConferenceMode;
            try
            {
                ValreRiaIni.RecFormat = 4;
                ValreRiaIni.ConferenceRecord = true;
                ValreRiaIni.ConferenceSplitingTime = "59";
                // The mode holds the earlier values. Reverting writes them back and clears the
                // mode.
                ValreRiaIni.StereoConferenceMode = "previous RecFormat=2 ConferenceRecord=0 ConferenceSplitingTime=30";
                IDotNet dotNet = new DotNet();
                dotNet.CheckRevertStereoConferenceMode();

                Assert.Equal(2, ValreRiaIni.RecFormat);
                Assert.False(ValreRiaIni.ConferenceRecord);
                Assert.Equal("30", ValreRiaIni.ConferenceSplitingTime);
                Assert.Equal("", ValreRiaIni.StereoConferenceMode);
            }
            finally
            {
                ValreRiaIni.RecFormat = format;
                ValreRiaIni.ConferenceRecord = conference;
                ValreRiaIni.ConferenceSplitingTime = splitting;
                ValreRiaIni.StereoConferenceMode = mode;
            }
        }

        // Each send type has its own "don't show again" switch for its usage note (the note itself is WPF).
        [Fact]
        public void SendTypeIsSetWithoutItsNoteWhenThatNoteIsSwitchedOff()
        {
            bool automatically = ValreRiaIni.DontShowSendAutomaticallyMsgAgain, manually = ValreRiaIni.DontShowSendManuallyMsgAgain;
            try
            {
                ValreRiaIni.DontShowSendAutomaticallyMsgAgain = false;
                ValreRiaIni.DontShowSendManuallyMsgAgain = true;
                IDotNet dotNet = new DotNet();

                Assert.True(dotNet.SetChannelMessage(true, "MEIER", "MEIER", true));
                Assert.True(dotNet.SetChannelMessage(false, "MEIER", "MEIER", false));
                ValreRiaIni.DontShowSendAutomaticallyMsgAgain = true;
                ValreRiaIni.DontShowSendManuallyMsgAgain = false;
                Assert.True(dotNet.SetChannelMessage(false, "MEIER", "MEIER", true));
            }
            finally
            {
                ValreRiaIni.DontShowSendAutomaticallyMsgAgain = automatically;
                ValreRiaIni.DontShowSendManuallyMsgAgain = manually;
            }
        }

        [Fact]
        public void PathsAreIdenticalIgnoringCaseBlanksAndEndSeparators()
        {
            IDotNet dotNet = new DotNet();
            // Case, a trailing blank and the end separator are ignored.
            Assert.True(dotNet.ArePathsIdentical(@"\\SRV\Diktate\ ", @"\\srv\diktate"));
            Assert.False(dotNet.ArePathsIdentical(@"\\srv\diktate", @"\\srv\diktate2"));
            // Two empty paths never count as identical.
            Assert.False(dotNet.ArePathsIdentical("", ""));
            string net = Folder("Net");
            // Net and local differ only by the end separator and still count as the same.
            using (HostEnvironment.BaseFolders(net, net.TrimEnd(Path.DirectorySeparatorChar)))
                Assert.True(dotNet.IsLocalNetPathIdentical);
            using (HostEnvironment.BaseFolders(net, Folder("Local")))
                Assert.False(dotNet.IsLocalNetPathIdentical);
        }
    }
}
