using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using DictaRouter;
using Xunit;

namespace DictaRouter.Tests
{
    /// <summary>
    /// The service's base folder (log, routes) is one temp folder for the whole run; each test works in its own folder below it.
    /// </summary>
    [Collection("log")]
    public class RoutingTests : IDisposable
    {
        static readonly string baseFolder = Path.Combine(Path.GetTempPath(), "dictarouter-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        static RoutingTests() { Utils.ValreRiaBasePath = baseFolder; }

        readonly string work = Path.Combine(baseFolder, Guid.NewGuid().ToString("N"));
        readonly string source, target;

        public RoutingTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            source = Directory.CreateDirectory(Path.Combine(work, "src")).FullName;
            target = Path.Combine(work, "dst");
        }

        public void Dispose() { Directory.Delete(work, true); }

        string Dictation(string name, string content = "audio")
        {
            string path = Path.Combine(source, name);
            File.WriteAllText(path, content);
            return path;
        }

        static string Weekday(DayOfWeek day) => new[] { "SONNTAG$", "MONTAG$", "DIENSTAG$", "MITTWOCH$", "DONNERSTAG$", "FREITAG$", "SAMSTAG$" }[(int)day];

        [Fact]
        public void FileNameTokensBecomeDictationFields()
        {
            var info = new DictationInfo(Dictation("2$Mueller@@3$Brief an Kunde@@4$13-12-2026@@5$1@@16$Schreibbuero@@91$4711@@.wav"));
            Assert.Equal("Mueller", info.D2);
            Assert.Equal("Brief an Kunde", info.D3);
            Assert.Equal("13.12.2026", info.D4);
            Assert.Equal("1", info.D5);
            Assert.Equal("Schreibbuero", info.D16);
            Assert.Equal("4711", info.D91);
            Assert.False(info.Encrypted);
            Assert.True(new DictationInfo(Dictation("2$Mueller@@.enc")).Encrypted);
        }

        [Fact]
        public void RuleConditionsAreTranslatedAndMatched()
        {
            var info = new DictationInfo(Dictation("2$Mueller@@3$Brief an Kunde@@4$13-12-2026@@5$1@@16$Christian@@.wav"));
            bool Matches(params string[] lines) => info.NeedsToTransmit(new JobInfo(source, target, new List<string>(lines)).Conditions);

            Assert.True(Matches("2$ ist \"MUELLER\"", "und", "5$ = \"1\""));
            Assert.False(Matches("2$ ist \"Mueller\"", "und", "5$ ist \"2\""));
            Assert.True(Matches("2$ ist \"Meier\"", "oder", "2$ ist \"Mueller\""));
            Assert.True(Matches("3$ enthält \"KUNDE\""));
            Assert.True(Matches("2$ nicht \"Meier\""));
            Assert.True(Matches("4$ ab \"01.12.2026\""));
            Assert.False(Matches("4$ bis \"01.12.2026\""));
            Assert.True(Matches("Heute$ gleich " + Weekday(DateTime.Now.DayOfWeek)));
            Assert.False(Matches("Heute$ gleich " + Weekday(DateTime.Now.AddDays(1).DayOfWeek)));
            Assert.True(Matches("rem created by the editor", "Alle$"));
            Assert.True(Matches("rem created by the editor", "Empfänger$ ist \"Christian\""));
            Assert.True(Matches("2$ ist RTNAME$") == false);
            Assert.True(info.NeedsToTransmit(new JobInfo(source, target, new List<string> { "2$ ist RTNAME$" }, "Mueller").Conditions));
        }

        [Fact]
        public void TransmissionCopiesMovesKeepsOrShrinks()
        {
            string moved = Dictation("2$Mueller@@91$1@@.wav");
            string companion = Dictation("2$Mueller@@91$1@@.txt", "notes");
            string kept = Dictation("2$Backup@@91$2@@.wav");
            string magnet = Dictation("2$Magnet@@91$3@@.wav");
            string done = Dictation("2$Fertig@@91$4@@.wav");
            Directory.CreateDirectory(Path.Combine(target, "erl"));
            File.WriteAllText(Path.Combine(target, "erl", Path.GetFileName(done)), "finished");
            string stuck = Dictation("2$Fertig@@91$5@@.wav"), shortName = Dictation("ab.wav");
            foreach (string folder in new[] { target, source })
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "erl")).FullName, Path.GetFileName(stuck)), "finished");

            void Transmit(string condition, bool backup = false, bool magnetRule = false)
            {
                var channel = new TransmissionChannel { Target = target, IsBackup = backup, DictNetBasePath = baseFolder };
                channel.Jobs.Add(new JobInfo(source, target, new List<string> { condition }) { EraseAudioOnMove = magnetRule });
                channel.Scan();
                channel.TransmitToFilesystemTarget();
            }

            Transmit("2$ ist \"Mueller\" oder 2$ ist \"\"");
            Assert.Equal("audio", File.ReadAllText(Path.Combine(target, Path.GetFileName(moved))));
            Assert.True(File.Exists(Path.Combine(target, "ab.wav")) && !File.Exists(shortName));
            Assert.Equal("notes", File.ReadAllText(Path.Combine(target, Path.GetFileName(companion))));
            Assert.False(File.Exists(moved) || File.Exists(companion));

            Transmit("2$ ist \"Backup\"", backup: true);
            Assert.True(File.Exists(kept) && File.Exists(Path.Combine(target, Path.GetFileName(kept))));

            Transmit("2$ ist \"Magnet\"", magnetRule: true);
            Assert.Equal(TorsaLioService.Properties.Resources.dn20001, File.ReadAllBytes(Path.Combine(target, Path.GetFileName(magnet))));
            Assert.False(File.Exists(magnet));

            Transmit("2$ ist \"Fertig\"");
            Assert.True(File.Exists(Path.Combine(source, "erl", Path.GetFileName(done))));
            Assert.Equal("finished", File.ReadAllText(Path.Combine(target, "erl", Path.GetFileName(done))));
            Assert.False(File.Exists(Path.Combine(target, Path.GetFileName(done))));
            Assert.True(File.Exists(stuck));
        }

        [Fact]
        public void ServiceCycleRoutesByActiveRuleFiles()
        {
            string routes = Directory.CreateDirectory(Utils.GetRoutesFolder).FullName;
            string relativeSource = Path.GetFileName(work) + "/src";
            File.WriteAllLines(Path.Combine(routes, "mueller-" + Path.GetFileName(work) + ".rt"), new[] { relativeSource, target, "2$ ist \"Mueller\"", "rem created 13.12.2026" });
            File.WriteAllLines(Path.Combine(routes, "meier-" + Path.GetFileName(work) + ".rtp"), new[] { source, target, "2$ ist \"Meier\"" });
            string match = Dictation("2$Mueller@@91$1@@.wav");
            string other = Dictation("2$Schulz@@91$2@@.wav");
            string paused = Dictation("2$Meier@@91$3@@.wav");

            TorsaLioService.TorsaLioService.RunCycle();

            Assert.True(File.Exists(Path.Combine(target, Path.GetFileName(match))));
            Assert.False(File.Exists(match));
            Assert.True(File.Exists(other) && File.Exists(paused));
            Assert.False(File.Exists(Path.Combine(target, Path.GetFileName(paused))));
        }
    }

    public class LoggerShutdown : IDisposable
    {
        // The logger's writer thread is a foreground thread: end it when the tests are done.
        public void Dispose() { Logger.Shutdown(); }
    }

    [CollectionDefinition("log")]
    public class LogCollection : ICollectionFixture<LoggerShutdown> { }
}
