using System;
using System.IO;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // The option tabs' settings as they land in ValreRia.ini (the shared ini ValreRiaIni opens by
    // its bare name); the file's earlier content is put back afterwards.
    public class OptionsSettingsTests : IDisposable
    {
        private readonly string iniPath = new Ini("ValreRia.ini").Path;
        private readonly string saved;

        public OptionsSettingsTests()
        {
            saved = File.Exists(iniPath) ? File.ReadAllText(iniPath) : null;
            File.WriteAllText(iniPath, "[DN2000]\r\n");
        }

        public void Dispose()
        {
            if (saved == null) File.Delete(iniPath); else File.WriteAllText(iniPath, saved);
        }

        [Fact]
        public void CheckBoxesWriteTheirSettingAndReportTheirCommand()
        {
            OptionTabSettings.WriteFlag("LoadandPlay", true);
            OptionTabSettings.WriteFlag("NoVoiceEOL", true);

            Assert.Equal("1", Ini.ReadValue("DN2000", "LoadandPlay", "", iniPath, 0));
            Assert.True(OptionTabSettings.ReadFlag("NoVoiceEOL"));
            Assert.True(OptionTabSettings.ReadFlag("CompressSend"));      // unset: its default (on)
            Assert.Equal(ProcessingDNWFKeys.SpeechRecognitionTabNoVoiceCommand, OptionTabSettings.FlagKey("NoVoiceEOL"));
            Assert.Throws<ArgumentException>(() => OptionTabSettings.WriteFlag("NoSuchSetting", true));
        }

        [Fact]
        public void ComboBoxIndexesMapToStoredValues()
        {
            Ini.WriteValue("DN2000", "PlayQZValue", "3", iniPath);
            Assert.Equal(1, OptionTabSettings.QuickBackIndex);          // below 5s shows as 5s
            OptionTabSettings.SetQuickBackIndex(7);
            Assert.Equal("11", Ini.ReadValue("DN2000", "PlayQZValue", "", iniPath, 0));

            OptionTabSettings.SetAutoPlayTimeIndex(28);
            Assert.Equal("30", Ini.ReadValue("DN2000", "PreviewTime", "", iniPath, 0));
            OptionTabSettings.SetDeleteLogsIndex(1);
            Assert.Equal(1, OptionTabSettings.DeleteLogsIndex);
            Assert.Equal("12", Ini.ReadValue("DN2000", "DeleteLogsAfterMonths", "", iniPath, 0));

            Ini.WriteValue("DN2000", "PlayDevice", "13", iniPath);
            Assert.Equal(17, OptionTabSettings.FootswitchIndex);
        }

        [Fact]
        public void HiddenFoldersAreKeptInTheFormTheTreeSkips()
        {
            DontShowFoldersHandler.Add(@"C:\Diktate\Pool");
            DontShowFoldersHandler.Add(@"c:\diktate\pool");
            DontShowFoldersHandler.Add(@"C:\Diktate\AB");
            Assert.Equal(@"*c:\diktate\pool**c:\diktate\ab*", ValreRiaIni.DontShowFolders);

            DontShowFoldersHandler.Remove(@"C:\Diktate\Pool");
            Assert.False(DontShowFoldersHandler.ContainsIn(@"C:\Diktate\Pool", DontShowFoldersHandler.Entry));
            Assert.False(DontShowFoldersHandler.ContainsIn(@"C:\Diktate\A", DontShowFoldersHandler.Entry));

            DontShowFoldersHandler.Set(new[] { @"C:\Diktate\CD" });
            Assert.Equal(@"*c:\diktate\cd*", Ini.ReadValue("DN2000", "DontShowFolders", "", iniPath, 0));
        }

        [Fact]
        public void ExternalUserOnAFreshInstallationGetsTheDnsclipFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "extuser-" + Guid.NewGuid().ToString("N"));
            string net = Directory.CreateDirectory(Path.Combine(root, "net")).FullName;
            string local = Directory.CreateDirectory(Path.Combine(root, "local")).FullName;
            using (HostEnvironment.BaseFolders(net, local))
            {
                // Under Mono the info file's time stamp (kernel32's GetSystemTime) ends the call, after the folder.
                try { OptionsHelper.CreateExternOwnSclipUser("Anna", "", "", "", "", 1); }
                catch (EntryPointNotFoundException) { }
                Assert.True(Directory.Exists(Path.Combine(local, "_dnsclip")));
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void RegistrationCodeKeepsNumberAndPassword()
        {
            string iniValue = new FENBETECRegistrationDataV0(4711, "pw|with|bars").ToIniValue();
            var parsed = FENBETECRegistrationData.ParseIniValue(iniValue) as FENBETECRegistrationDataV0;

            Assert.Equal(4711, parsed.FENBETECUserNumber);
            Assert.Equal("pw|with|bars", parsed.FENBETECPassword);
            Assert.Null(FENBETECRegistrationData.ParseIniValue("1|4711|pw"));
            Assert.Null(FENBETECRegistrationData.ParseIniValue("0|abc|pw"));
        }
    }
}
