using System;
using System.Collections.Generic;
using System.IO;
using RalviDor;
using ValreRia.Core.Device;
using Xunit;

namespace RalviDor.Tests
{
    // Issue "sound/devices": dictation devices opened through DNFrameworkDevice on the device stand-in;
    // each adapter maps the buttons of its model to the host window's texts.
    public class SoundDevicesDeviceTests
    {
        // The texts the adapters send to the host window, as the device log records them.
        static List<string> SentTexts(string logFolder)
        {
            var texts = new List<string>();
            foreach (var line in File.ReadAllLines(Path.Combine(logFolder, "DNFramework.log")))
            {
                var at = line.IndexOf("Sending \"");
                if (at >= 0)
                    texts.Add(line.Substring(at + 9, line.IndexOf('"', at + 9) - at - 9));
            }
            return texts;
        }

        static string OpenWithLog(IDNFrameworkDevice device, int extDeviceId)
        {
            var folder = Path.Combine(Path.GetTempPath(), "h9dev" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Logging.SetLogging(folder, Logging.Level.Diagnostic, ~Logging.Topic.None, null, null);
            ValreRiaIni.DNFrameworkDevices_Value = "3";    // synchronous: texts are sent before Raise returns
            Assert.True(device.Open(extDeviceId, "", 0x4711, 0));
            return folder;
        }

        [Fact]
        public void SlideSwitchOfTheCordexSendsStartAndStopInPlayMode()
        {
            IDNFrameworkDevice device = new DNFrameworkDevice();
            Assert.True(device.IsSupported(138));
            var log = OpenWithLog(device, 138);                 // USBGrundigCordex

            DNDevice.Opened.Raise(DNDeviceMessageID.FS_STOP_off);   // first release only arms the switch
            DNDevice.Opened.Raise(DNDeviceMessageID.FS_PLAY_on);
            DNDevice.Opened.Raise(DNDeviceMessageID.FS_STOP_on);

            Assert.Equal(new[] { "FS-PLAY-ON 1", "FS-STOP-ON 0" }, SentTexts(log));
            Assert.Equal(138, device.OpenDevice);
        }

        [Fact]
        public void FootswitchPedalsFollowTheirSettings()
        {
            ValreRiaIni.FSREW = "FSPLAY";
            ValreRiaIni.FSFF = "FSNONE";
            ValreRiaIni.FSPLAY = "";
            ValreRiaIni.FSPedal4 = "FSEOL";
            IDNFrameworkDevice device = new DNFrameworkDevice();
            var log = OpenWithLog(device, 135);                 // USBZentevik2310LFH

            DNDevice.Opened.Raise(DNDeviceMessageID.FS_REW_on);
            DNDevice.Opened.Raise(DNDeviceMessageID.FS_REW_off);
            DNDevice.Opened.Raise(DNDeviceMessageID.FS_FF_on);
            DNDevice.Opened.Raise(DNDeviceMessageID.FS_FF_off);
            DNDevice.Opened.Raise(DNDeviceMessageID.FS_PLAY_on);

            Assert.Equal(new[] { "FS-PLAY-ON", "FS-PLAY-OFF", "NONE", "FS-PLAY-ON" }, SentTexts(log));
        }
    }
}
