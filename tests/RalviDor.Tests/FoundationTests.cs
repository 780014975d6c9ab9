using System;
using System.IO;
using System.Linq;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // Ini settings and WLAN marker housekeeping, as the example host runs them.
    public class FoundationTests
    {
        private readonly string folder = HostEnvironment.Folder;

        [Fact]
        public void IniJobReadsDefaultsAndWritesSettingsIntoValreRiaIni()
        {
            // Without a stored value the job answers the default, 100.
            Assert.Equal("100", RalviDorHost.Program.Run("ini", new[] { "ini", "PlaybackLatency" }));
            Assert.Equal("250", RalviDorHost.Program.Run("ini", new[] { "ini", "PlaybackLatency", "250" }));
            // Setting a value writes it into the DN2000 section of ValreRia.ini.
            Assert.Equal("250", Ini.ReadValue("DN2000", "PlaybackLatency", "", Path.Combine(folder, "ValreRia.ini"), 0));
            Assert.Equal(ValreRiaIni.NetBasePath, RalviDorHost.Program.Run("ini", new[] { "ini", "NetBasePath" }));
            Assert.True(Directory.Exists(Path.Combine(ValreRiaIni.LocalBasePath, "_DNData")));
        }

        [Fact]
        public void CentralSettingsAreReadFromDnmcfIniAndWrittenToBothFiles()
        {
            string central = Path.Combine(ValreRiaIni.NetzPath, "DNMCF.ini");
            // A central setting goes to CENTPARAM in DNMCF.ini under NetzPath, and also to
            // ValreRia.ini.
            RalviDorHost.Program.Run("ini", new[] { "ini", "DelSendedDicInMonths", "4" });
            Assert.Equal("4", Ini.ReadValue("CENTPARAM", "DelSendedDicInMonths", "", central, 0));
            Assert.Equal("4", Ini.ReadValue("DN2000", "DelSendedDicInMonths", "", Path.Combine(folder, "ValreRia.ini"), 0));

            Ini.WriteValue("DN2000", "DelSendedDicInMonths", "6", Path.Combine(folder, "ValreRia.ini"));
            // Reading prefers DNMCF.ini, so the 6 written only locally is not seen.
            Assert.Equal("4", RalviDorHost.Program.Run("ini", new[] { "ini", "DelSendedDicInMonths" }));
        }

        [Fact]
        public void DebugFileWritesTheMessagesItsDebugModeLetsThrough()
        {
            string id = Guid.NewGuid().ToString("N");
            DebugFile.SetDebugText("Test", 8, "FoundationTests", "shown " + id);
            // Under the debug mode the tests run with, level 8 is written and level 4 is not.
            DebugFile.SetDebugText("Test", 4, "FoundationTests", "hidden " + id);

            string debugFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "Debug");
            // Several debug files can exist, and the newest by write time holds this run.
            string log = File.ReadAllText(new DirectoryInfo(debugFolder).GetFiles("ValreRiaDebug*.txt").OrderBy(f => f.LastWriteTimeUtc).Last().FullName);
            Assert.Contains("[8] #FoundationTests# shown " + id, log);
            Assert.DoesNotContain("hidden " + id, log);
        }

        [Fact]
        public void WlanMarkersAreFinishedOnceTheEbIsThereAndRequeuedAfterTheTimeout()
        {
            string dir = Directory.CreateDirectory(Path.Combine(folder, "wlan-" + Guid.NewGuid().ToString("N"))).FullName;
            string Marker(string name, string time, bool eb)
            {
                string audio = Path.Combine(dir, name + ".");
                File.WriteAllText(audio + "wav.enc", "audio");
                // An .eb file beside the audio marks the send as finished.
                if (eb) File.WriteAllText(audio + "eb", "eb");
                string marker = Path.Combine(dir, name + "@@7$" + time + "@@x.send.wlan#1");
                File.WriteAllText(marker, "filename=" + name + "\nmoveaftersend_ovr=" + audio + "X\tend\n");
                return marker;
            }
            string old = DateTime.Now.AddMinutes(-10).ToString("dd-MM-yyyy HH$mm$ss");
            string fresh = DateTime.Now.ToString("dd-MM-yyyy HH$mm$ss");
            Marker("done", old, eb: true);
            Marker("late", old, eb: false);
            // 10 minutes exceeds the 300 timeout, while the fresh marker is still inside it.
            string waiting = Marker("waiting", fresh, eb: false);

            string files = RalviDorHost.Program.Run("wlan", new[] { "wlan", dir, "300" });

            Assert.Contains("done@@7$" + old + "@@x.sent", files);
            // The appended newline makes the match end at ".send", so a name still ending in
            // ".send.wlan#1" or ".sent" does not pass.
            Assert.Contains("late@@7$" + old + "@@x.send" + Environment.NewLine, files + Environment.NewLine);
            Assert.True(File.Exists(waiting));
        }
    }
}
