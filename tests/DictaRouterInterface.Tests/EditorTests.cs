using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using DictaRouterInterface.garreRen;
using DictaRouterInterface.Lib;
using Xunit;

namespace DictaRouterInterface.Tests
{
    [Collection("editor")]
    public class EditorTests : IDisposable
    {
        readonly EditorHost host;
        readonly Utils util = new Utils();
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder, removed
        /// recursively in Dispose.
        /// </summary>
        readonly string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dri-tests-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly List<string> written = new List<string>();

        public EditorTests(EditorHost host)
        {
            this.host = host;
            // Sets de-DE on the test thread so the results don't depend on the machine's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
            // Rule and data files written outside the work folder are deleted one by one.
            written.ForEach(File.Delete);
        }

        /// <summary>
        /// Indexed by (int)DayOfWeek, which is 0 for Sunday: Wednesday is 3 and gives "MITTWOCH$".
        /// </summary>
        static string Weekday(DayOfWeek day) => new[] { "SONNTAG$", "MONTAG$", "DIENSTAG$", "MITTWOCH$", "DONNERSTAG$", "FREITAG$", "SAMSTAG$" }[(int)day];

        string Rule(string folder, string name, params string[] lines)
        {
            string path = Path.Combine(folder, name);
            // CreateRuleFile returns false for a path that already exists, so this also checks
            // that no earlier rule is left at the path.
            Assert.True(util.CreateRuleFile(path, lines.ToList()));
            written.Add(path);
            return path;
        }

        [Fact]
        public void RuleSavedWithEditorWordsIsRoutedByTheService()
        {
            // The editor's routes folder is the folder the service reads: <base>\_routes, where RalviDor looks for rules.
            DictaRouter.Utils.ValreRiaBasePath = util.GetBasePath();
            string routes = util.GetRoutesBasePath();
            Assert.Equal(Path.Combine(util.GetBasePath(), "_routes"), routes);
            Assert.Equal(Path.GetFullPath(DictaRouter.Utils.GetRoutesFolder), Path.GetFullPath(routes));

            string source = Directory.CreateDirectory(Path.Combine(work, "src")).FullName;
            string target = Path.Combine(work, "dst");
            string author = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, "Autor");
            string today = util.GetKeyByValuePair(Constant.DE_TWO_DOLLAR_KEYPAIRS, "Heute");
            string equals = util.GetKeyByValuePair(Constant.DE_EQUALS_KEYPAIR, "ist");
            // The routes folder is shared, so the file name carries the unique work-folder name.
            // The weekday condition uses today so it holds whenever the test runs.
            Rule(routes, "Jobs_" + Path.GetFileName(work) + ".rt", source, target,
                 author + " ist " + util.SurroundWithDoubleQuotes("Mueller"),
                 "und",
                 today + " " + equals + " " + Weekday(DateTime.Now.DayOfWeek),
                 Constant.CREATED_TAG + Constant.DNFLOW_IMPRINT);
            // The two files differ only in the 3$ value, so only the first meets the author
            // condition.
            string match = Path.Combine(source, "2$wav@@3$Mueller@@91$1@@.wav");
            string other = Path.Combine(source, "2$wav@@3$Meier@@91$2@@.wav");
            File.WriteAllText(match, "audio");
            File.WriteAllText(other, "audio");

            // After one cycle the matching file is moved to the target, and the other stays in the
            // source.
            TorsaLioService.TorsaLioService.RunCycle();

            Assert.True(File.Exists(Path.Combine(target, Path.GetFileName(match))));
            Assert.False(File.Exists(match));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void RuleFileReadsBackAsEditorRows()
        {
            string rule = Rule(work, "Akte²2Neu.rt", work, "backup$ " + Path.Combine(work, "dst"),
                "Empfänger$ ist \"Alle\"",
                "und",
                "5$ ist \"1\"",
                "und",
                "Heute$ gleich MONTAG$",
                "und",
                "2$ ist \"x\"",
                "oder",
                "2$ ist \"mai\"",
                "und",
                "14$ enthaelt \"Brief an Kunde\"",
                "und",
                "Alarm$",
                "oder",
                "77$ ist \"?\"",
                Constant.CREATED_TAG + Constant.DNFLOW_IMPRINT);

            // The 15 condition lines give 15 entries in each extracted list. Connector lines give
            // " " as placeholder and value but keep "und"/"oder" as keyword, and Alarm$ has
            // neither keyword nor value.
            List<string> data = util.GetRuleData(rule);
            Assert.Equal(17, data.Count);
            Assert.True(util.IsBackup(data[1]) && !util.IsMagnet(data[1]));
            Assert.Equal(work, Utils.GetSourcePath(rule));
            Assert.Equal(Path.Combine(work, "dst"), Utils.GetTargetPath(rule));

            List<string> placeholders = util.ExtractPlaceholders(data), keywords = util.ExtractKeywords(data), values = util.ExtractUserParams(data);
            Assert.Equal(new[] { "Empfänger", " ", "Priorität", " ", "Heute", " ", "Audiostatus", " ", "Audiostatus", " ", "Titel", " ", "Alarm", " ", Utils.OutOfContext }, placeholders);
            Assert.Equal(new[] { "ist", "und", "ist", "und", "gleich", "und", "ist", "oder", "ist", "und", "enthaelt", "und", " ", "oder", "ist" }, keywords);
            Assert.Equal(new[] { "Alle", " ", "1", " ", "MONTAG$", " ", "x", " ", "mai", " ", "Brief an Kunde", " ", " ", " ", "?" }, values);
            // "1" under the priority pairs reads "Hoch", and "enthaelt" has no entry in the equals
            // pairs, so it gives OutOfContext.
            Assert.Equal("Hoch", util.GetValueByKeyPair(Constant.DE_PRIORITY_KEYPAIRS, values[2]));
            Assert.Equal("Montag", util.GetValueByKeyPair(Constant.DE_WEEKDAYS_KEYPAIRS, values[4]));
            Assert.Equal("ist", util.GetValueByKeyPair(Constant.DE_EQUALS_KEYPAIR, keywords[4]));
            Assert.Equal(Utils.OutOfContext, util.GetValueByKeyPair(Constant.DE_EQUALS_KEYPAIR, "enthaelt"));

            // Pause and activate only swap the extension; the editor lists both.
            util.UpdateRuleStatus(rule, ".rtp");
            string paused = Path.ChangeExtension(rule, ".rtp");
            // The paused .rtp file is still listed. With false, only the target path comes back,
            // without its "backup$ " prefix.
            Assert.Equal(new[] { paused }, util.GetRTFiles(work));
            Assert.Equal(new[] { Path.Combine(work, "dst") }, util.GetSourceNTargetPaths(util.GetRTFiles(work), false));
            util.UpdateRuleStatus(paused, ".rt");
            Assert.True(File.Exists(rule) && !File.Exists(paused));

            // A new rule never overwrites an existing one, active or paused.
            Assert.False(util.CreateRuleFile(rule, new List<string> { "x", "y", "Alarm$" }));
            // The target line changes from backup$ to magnet$ in place.
            util.ModifyRtFile(rule, new List<string> { work, "magnet$ " + work, "Alarm$", Constant.MODIFIED_TAG + Constant.DNFLOW_IMPRINT });
            Assert.True(util.IsMagnet(util.GetRuleData(rule)[1]));
            Assert.Equal(3, util.GetRuleData(rule).Count);
        }

        [Fact]
        public void PickListsComeFromTheDataFiles()
        {
            // The data folder is shared, so the list file is registered for deletion.
            string data = Directory.CreateDirectory(util.GetDNDataFolder()).FullName;
            string typists = Path.Combine(data, "dnTypistList.dn");
            File.WriteAllLines(typists, new[] { "Schulz", "", "  Weber  ", "Alle" });
            written.Add(typists);

            // Blank lines are dropped and surrounding spaces trimmed.
            Assert.Equal(new[] { "Schulz", "Weber", "Alle" }, util.GetDataFromFile(typists));
            // Recipients come back as Alle, Schulz, Weber, not in file order.
            Assert.Equal(new[] { "Alle", "Schulz", "Weber" }, util.GetAvailableRecipients());
            // A missing file gives an empty list rather than an exception.
            Assert.Empty(util.GetDataFromFile(Path.Combine(data, "missing.dn")));
        }

        [Fact]
        public void SettingsRoundTripThroughDnflowCfg()
        {
            // Goes through reflection to the shared App. The value stays set for later tests in
            // the collection.
            host.RoutesFolderPath = work;
            var saved = new ConfigManager
            {
                EMailAddress = "editor@example.org",
                EmailPass = Encryption.ValreRiaIniEncryption.Encrypt("mail-secret"),
                SMTPHost = "127.0.0.1",
                SMTPPort = "2525",
                IMAPHost = "127.0.0.1",
                IMAPPort = "1143",
                FENBETECCustomerNumber = "12345/67",
                FENBETECUserNumber = 42,
                FENBETECUserPassword = Encryption.ValreRiaIniEncryption.Encrypt("abo-secret"),
                AutoUpdate = 0,
            };
            saved.SaveConfig();

            // The file is dnflow.cfg inside the routes folder given to the App.
            Assert.Equal(Path.Combine(work, "dnflow.cfg"), Global.GetConfigFilePath);
            Assert.True(File.Exists(Path.Combine(work, "dnflow.cfg")));

            var loaded = new ConfigManager();
            loaded.LoadConfig();
            Assert.Equal("editor@example.org", loaded.EMailAddress);
            // Passwords are stored encrypted and only match after Decrypt.
            Assert.Equal("mail-secret", Encryption.ValreRiaIniEncryption.Decrypt(loaded.EmailPass));
            Assert.Equal("127.0.0.1", loaded.SMTPHost);
            Assert.Equal("2525", loaded.SMTPPort);
            Assert.Equal("1143", loaded.IMAPPort);
            // The encryptions were never set before saving, so TLS and SSL are the values the
            // config supplies when none are given.
            Assert.Equal("TLS", loaded.SMTPEncryption);
            Assert.Equal("SSL", loaded.IMAPEncryption);
            Assert.Equal("12345/67", loaded.FENBETECCustomerNumber);
            Assert.Equal(42, loaded.FENBETECUserNumber);
            Assert.Equal("abo-secret", Encryption.ValreRiaIniEncryption.Decrypt(loaded.FENBETECUserPassword));
            Assert.Equal(0, loaded.AutoUpdate);
        }

        [Fact]
        public void SubscriptionCheckIsRefusedByTheLicenceService()
        {
            // The editor's start check (SubscriptionWin): IstProduktAktivErweitert through zenvotor, then FEHLER_CODE and
            // PRODUKT_AKTIV read with Global; only PRODUKT_AKTIV "true" shows the rules. The stand-in refuses.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 makes the OS choose a free port. The listener is stopped so the server can
            // bind it.
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var server = new AboFuncsServer.Server(new AboFuncsServer.StartData(XElement.Parse(
                "<STARTDATEN><KUNDE><KDNR>12345/67</KDNR><BENUTZER><BENUTZERNR>42</BENUTZERNR><PASSWORT>abo-secret</PASSWORT></BENUTZER></KUNDE></STARTDATEN>")), port))
            {
                server.Start();
                string answer = new zenvotor { Url = server.Url }.IstProduktAktivErweitert("DNFLOWSRV", 42, "abo-secret", "", "12345/67");

                // The call itself reports code "0", yet PRODUKT_AKTIV is not "true".
                Assert.Equal("0", Global.GetXmlElementsTextByTagName(answer, "<FEHLER_CODE>"));
                Assert.NotEqual("true", Global.GetXmlElementsTextByTagName(answer, "<PRODUKT_AKTIV>"));
            }
        }
    }
}
