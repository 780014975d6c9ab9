using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // Import of dictations: the infos written into imported WAVs, sound conversion through the
    // converter stand-in, .cip decryption and the import view's device tree in ImportDeviceInfo.xml.
    public class ImportTests : IDisposable
    {
        private readonly string folder;

        public ImportTests()
        {
            HostEnvironment.Folder.ToString();
            // The import code looks for the converter files in dpb/ beside RalviDor.dll, which the test runner may have
            // shadow-copied away from the build output.
            string dpb = Path.Combine(Path.GetDirectoryName(typeof(ImportHelper).Assembly.Location), "dpb");
            string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpb");
            if (Path.GetFullPath(dpb) != Path.GetFullPath(built))
            {
                Directory.CreateDirectory(dpb);
                foreach (string file in Directory.GetFiles(built))
                    File.Copy(file, Path.Combine(dpb, Path.GetFileName(file)), true);
            }
            folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalviDorImport" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static byte[] Chunk(string name, byte[] data)
        {
            return Encoding.ASCII.GetBytes(name).Concat(BitConverter.GetBytes(data.Length)).Concat(data).ToArray();
        }

        private static byte[] Text(string text)
        {
            return Encoding.ASCII.GetBytes(text + "\0");
        }

        // A 16 kHz mono PCM WAV with the given chunks before the data (over 500 bytes, as the trailer check reads that much).
        private static byte[] Wav(params byte[][] chunks)
        {
            byte[] fmt = new byte[16];
            BitConverter.GetBytes((short)1).CopyTo(fmt, 0);
            BitConverter.GetBytes((short)1).CopyTo(fmt, 2);
            BitConverter.GetBytes(16000).CopyTo(fmt, 4);
            BitConverter.GetBytes(32000).CopyTo(fmt, 8);
            BitConverter.GetBytes((short)2).CopyTo(fmt, 12);
            BitConverter.GetBytes((short)16).CopyTo(fmt, 14);
            byte[] body = Encoding.ASCII.GetBytes("WAVE").Concat(Chunk("fmt ", fmt)).Concat(chunks.SelectMany(c => c)).Concat(Chunk("data", new byte[1000])).ToArray();
            return Encoding.ASCII.GetBytes("RIFF").Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray();
        }

        private static string Trailer(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            return Encoding.GetEncoding(1252).GetString(bytes, bytes.Length - 260, 260).Trim();
        }

        [Fact]
        public void AddDictationInfosWritesTheChunkInfosOfARecordingBehindAnyChunk()
        {
            // A LIST chunk of 26 bytes before the info chunks: the walk must step over it whole.
            string wav = Path.Combine(folder, "dnsnd_1.wav");
            File.WriteAllBytes(wav, Wav(Chunk("LIST", new byte[26]), Chunk("auto", Text("Meier")), Chunk("labl", Text("1234/21-x")), Chunk("prio", BitConverter.GetBytes(1))));
            string[] sources = { Path.Combine(folder, "1.m4a") };
            // a Windows path (MONO_IOMAP=all maps it): the "dnsnd_" name of the converted WAV makes it an iPhone recording
            string[] wavs = { wav.Replace('/', '\\') };

            ImportHelper.AddDictationInfos(ImportDeviceType.iPhone, ref sources, ref wavs, new ImportValues());

            Assert.Equal("##@#1000$importinfos@@2$wav@@3$Meier@@5$hoch@@8$1234²221-x@@47$1@@.wav", Trailer(wav));

            // a "dn{" recording keeps its two columns in dn07 and dn08
            wav = Path.Combine(folder, "dn{1}.wav");
            File.WriteAllBytes(wav, Wav(Chunk("dn01", Text("Meier")), Chunk("dn07", Text("Links")), Chunk("dn08", Text("Rechts"))));
            wavs = new[] { wav.Replace('/', '\\') };
            ImportHelper.AddDictationInfos(ImportDeviceType.MultiConvertSystem, ref sources, ref wavs, new ImportValues());
            Assert.Equal("##@#1000$importinfos@@2$wav@@3$Meier@@9$Links@@10$Rechts@@47$1@@.wav", Trailer(wav));
        }

        [Fact]
        public void AddDictationInfosTakesADssHeaderAndItsXmlSidecarAndTheAuthorGiven()
        {
            string dss = Path.Combine(folder, "rec.dss");
            byte[] header = new byte[800];
            header[0] = 2;
            Encoding.ASCII.GetBytes("dss").CopyTo(header, 1);
            Encoding.ASCII.GetBytes("Mueller").CopyTo(header, 12);
            File.WriteAllBytes(dss, header);
            File.WriteAllText(dss + ".xml", "<Dictation><Property><PropertyIdentifier>Priority</PropertyIdentifier><Value>1</Value></Property></Dictation>");
            string wav = Path.Combine(folder, "rec.wav");
            File.WriteAllBytes(wav, Wav());
            // paths as the Windows host gives them (MONO_IOMAP=all maps them)
            string[] sources = { dss.Replace('/', '\\') };
            string[] wavs = { wav.Replace('/', '\\') };

            // DotNet passes device codes 1-4 as DSS
            ImportHelper.AddDictationInfos(ImportDeviceType.DSS, ref sources, ref wavs, new ImportValues());
            Assert.Equal("##@#1000$importinfos@@2$wav@@3$Mueller@@5$hoch@@11$Import - rec.dss@@47$1@@.wav", Trailer(wav));

            // an author given by the host wins over the header's
            ImportHelper.AddDictationInfos(ImportDeviceType.DSS, ref sources, ref wavs, new ImportValues { Author = "Host" });
            Assert.StartsWith("##@#1000$importinfos@@2$wav@@3$Host@@5$hoch@@", Trailer(wav));
        }

        [Fact]
        public void ConvertSoundFileMakesSixteenKilohertzMonoWavFromMp3AndWav()
        {
            string mp3 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImportData", "tone.mp3");
            string stereo = Path.Combine(folder, "stereo.wav");
            byte[] fmt = new byte[16];
            BitConverter.GetBytes((short)1).CopyTo(fmt, 0);
            BitConverter.GetBytes((short)2).CopyTo(fmt, 2);
            BitConverter.GetBytes(44100).CopyTo(fmt, 4);
            BitConverter.GetBytes(176400).CopyTo(fmt, 8);
            BitConverter.GetBytes((short)4).CopyTo(fmt, 12);
            BitConverter.GetBytes((short)16).CopyTo(fmt, 14);
            byte[] body = Encoding.ASCII.GetBytes("WAVE").Concat(Chunk("fmt ", fmt)).Concat(Chunk("data", new byte[44100 * 4])).ToArray();
            File.WriteAllBytes(stereo, Encoding.ASCII.GetBytes("RIFF").Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray());

            foreach (var (input, seconds) in new[] { (mp3, 0.5), (stereo, 1.0) })
            {
                string output = Path.Combine(folder, Path.GetFileName(input) + ".wav");
                Assert.False(ImportHelper.ConvertSoundFile(input, output));
                using (var result = new NAudio.Wave.WaveFileReader(output))
                {
                    Assert.Equal(new NAudio.Wave.WaveFormat(16000, 16, 1), result.WaveFormat);
                    Assert.InRange(result.TotalTime.TotalSeconds, seconds - 0.05, seconds + 0.15);
                }
            }
        }

        [Fact]
        public void DecryptCipFilesDecryptsIntoTheCloudFolderWithTheImportDate()
        {
            string plain = Path.Combine(folder, "plain.wav");
            File.WriteAllBytes(plain, Wav());
            string cip = Path.Combine(folder, "x@@3$Meier@@7$01-02-26@@.wav.cip");
            FileEncryption.EncryptFP(plain, Encryption.Create32ByteKey("<CIP_KEY_PASSPHRASE>"), cip, false);
            string other = Path.Combine(folder, "y.wav");

            List<string> files = ImportHelper.DecryptCipFiles(new List<string> { cip.Replace('/', '\\'), other });

            string expected = Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", "cip", "x@@3$Meier@@4$" + DateTime.Now.ToString("dd-MM-yy") + "@@7$01-02-26@@.wav");
            Assert.Equal(new[] { expected, other }, files);
            Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(expected));
            File.Delete(expected);
        }

        [Fact]
        public void ImportDeviceTreeKeepsManualDevicesInImportDeviceInfoXml()
        {
            string config = Path.Combine(folder, "config");
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            CultureInfo oldCulture = Thread.CurrentThread.CurrentUICulture;
            // The debug log keeps the folder of its first use, which must not be this test's temporary one.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DebugFile).TypeHandle);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                var extensions = new List<string> { ".wav", ".dss" };
                var nodes = ImportHelper.LoadImportDeviceInfo();
                Assert.Equal(4, nodes.Count);
                Assert.Equal("#opendevicelist#", nodes[0].FolderPath);
                Assert.Equal(Path.Combine(ValreRiaIni.LocalBasePath, "backup"), nodes[3].FolderPath);
                string xml = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFImport", "ImportDeviceInfo.xml");
                Assert.True(File.Exists(xml));

                string dictations = Directory.CreateDirectory(Path.Combine(folder, "Diktate")).FullName;
                Directory.CreateDirectory(Path.Combine(dictations, "sub", "subsub"));
                Directory.CreateDirectory(Path.Combine(dictations, "System Volume Information"));
                File.WriteAllBytes(Path.Combine(dictations, "a.wav"), new byte[10]);
                File.WriteAllBytes(Path.Combine(dictations, "b.DSS"), new byte[1900 * 65]);
                File.WriteAllBytes(Path.Combine(dictations, "c.txt"), new byte[10]);
                var manual = ImportHelper.ScanFolder("Diktate", "DeviceImportManuell", dictations, dictations, extensions, true, true);
                Assert.Equal("sub", manual.Children.Single().Name);
                Assert.Equal("subsub", manual.Children.Single().Children.Single().Name);
                var files = ImportHelper.ReadAllImportFiles(manual).OrderBy(f => f.FileName).ToList();
                Assert.Equal(new[] { "a.wav", "b.DSS" }, files.Select(f => f.FileName));
                Assert.Equal("01:05", files[1].FileLength);

                nodes.Insert(nodes.Count - 4, manual);
                nodes = ImportHelper.AddImportDeviceInfo(nodes, "Stick", "DeviceImportRemovableDrive", "EF", false, extensions);
                Assert.Equal(new[] { "Diktate", "E:\\", "F:\\" }, nodes.Take(3).Select(n => n.Name == "Diktate" ? n.Name : n.FolderPath));
                Assert.Equal(7, nodes.Count);
                ImportHelper.SaveImportDeviceInfo(nodes);

                var loaded = ImportHelper.LoadImportDeviceInfo();
                Assert.Equal(5, loaded.Count);
                Assert.Contains(loaded, n => n.FolderPath == dictations && n.IsManuell && n.Name == "Diktate");

                ImportHelper.RemoveImportDeviceInfo(nodes, "DeviceImportRemovableDrive");
                Assert.Equal(5, nodes.Count);
                Assert.Equal("Diktate", nodes[0].Name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                Thread.CurrentThread.CurrentUICulture = oldCulture;
            }
        }

        [Fact]
        public void ExternMobileDeviceFlagsAreReadWhereTheyAreWritten()
        {
            string old = ValreRiaIni.GetExternMobileDevice;
            try
            {
                ValreRiaIni.GetExternMobileDevice = "";
                ImportHelper.SetExternMobileDevice(ImportDevices.iPhone, true);
                Assert.StartsWith("17-", ValreRiaIni.GetExternMobileDevice);
                Assert.True(ImportHelper.GetExternMobileDevice(ImportDevices.iPhone));
                Assert.False(ImportHelper.GetExternMobileDevice(ImportDevices.Findentity_Mobile));
                Assert.False(ImportHelper.GetExternMobileDevice(ImportDevices.Zentevik_LAN_Dockingstation));

                ImportHelper.SetExternMobileDevice(ImportDevices.ValreRia_Mobile, true);
                ImportHelper.SetExternMobileDevice(ImportDevices.iPhone, false);
                Assert.False(ImportHelper.GetExternMobileDevice(ImportDevices.iPhone));
                Assert.True(ImportHelper.GetExternMobileDevice(ImportDevices.ValreRia_Mobile));
            }
            finally
            {
                ValreRiaIni.GetExternMobileDevice = old;
            }
        }
    }
}
