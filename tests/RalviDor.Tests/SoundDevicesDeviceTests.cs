using System;
using System.Collections.Generic;
using System.IO;
using RalviDor;
using ValreRia.Core.Device;
using Xunit;

namespace RalviDor.Tests
{
    // Dictation devices opened through DNFrameworkDevice on the device stand-in;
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

        [Fact]
        public void SlideSwitchOfTheSpeechMike3220RecordsWhenArmed()
        {
            ValreRiaIni.DNFrameworkDevices_Value = "1";
            var output = RalviDorHost.Program.Run("device", new[] { "device", "151", "RECTOGGLE", "PLAYTOGGLE", "PLAYAUTOREPEAT", "STOP", "RECTOGGLE", "PLAYTOGGLE" });

            Assert.Equal(new[] { "opened: 151 (" + EnumDevices.ZentevikSM3220 + ")", "RECTOGGLE -> ", "PLAYTOGGLE -> RECTOGGLE 1",
                "PLAYAUTOREPEAT -> RECAUTOREPEAT 1", "STOP -> RECAUTOREPEAT 0", "RECTOGGLE -> ", "PLAYTOGGLE -> PLAYTOGGLE 1" },
                output.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            Assert.Equal("1", ValreRiaIni.DNFrameworkDevices_Value);      // the host's synchronous mode is undone
        }

        [Fact]
        public void RewindButtonOfTheDPMTogglesInsertModeOutsideRecording()
        {
            IDNFrameworkDevice device = new DNFrameworkDevice();
            var log = OpenWithLog(device, 171);                 // USBDPM7200
            var leds = (LEDDevice)DNDevice.Opened.LEDController;

            DNDevice.Opened.Raise(DNDeviceMessageID.USB_BUTTON_REWIND);     // insert on
            DNDevice.Opened.Raise(DNDeviceMessageID.USB_BUTTON_REC);
            DNDevice.Opened.Raise(DNDeviceMessageID.USB_BUTTON_REWIND);     // in Rec: stays inserting
            DNDevice.Opened.Raise(DNDeviceMessageID.USB_BUTTON_INDEX);      // ends insert mode
            DNDevice.Opened.Raise(DNDeviceMessageID.USB_BUTTON_REC);
            DNDevice.Opened.Raise(DNDeviceMessageID.USB_BUTTON_VOLUME_DN);  // slide to play
            DNDevice.Opened.Raise(DNDeviceMessageID.USB_BUTTON_STOP_HOLD_PRESSED);

            Assert.Equal(new[] { "USB-BUTTON-INSERT-DN 1", "USB-BUTTON-INDEX", "USB-BUTTON-REC 1", "USB-BUTTON-VOLUME-DN 1",
                "USB-BUTTON-STOP-HOLD-PRESSED", "USB-BUTTON-VOLUME-UP 1", "USB-BUTTON-VOLUME-DN 1" }, SentTexts(log));
            Assert.Equal(new[] { $"SetLEDStateEx({EnumLEDColor.Green}, {EnumLEDMode.On})", $"SetLEDStateEx({EnumLEDColor.Green}, {EnumLEDMode.On})", "CleanupAllLED()" },
                leds.Calls);
        }

        [Fact]
        public void SpeechMikeAirSetsItsLampsAndReportsItsWirelessStatus()
        {
            IDNFrameworkDevice device = new DNFrameworkDevice();
            OpenWithLog(device, 185);                           // USBZentevikAir4010
            var leds = (LEDDevice)DNDevice.Opened.LEDController;

            device.SetLEDLight(0, 1);                           // record lamp on: LED 1 only
            Assert.Equal(new[] { (byte)1 }, leds.Modes.Keys);
            Assert.Equal(EnumLEDMode.OnStatic, leds.Modes[1]);
            device.SetLEDLight(1, 2);                           // insert lamp standby: LEDs 2 and 1 blink
            Assert.Equal(EnumLEDMode.BlinkFast, leds.Modes[2]);
            Assert.Equal(EnumLEDMode.BlinkFast, leds.Modes[1]);
            Assert.Throws<ArgumentOutOfRangeException>(() => device.SetLEDLight(2, 1));

            Assert.Equal("battery status full\0wireless status in range\0Docking Status: Docked", device.GetConnectStatus());
            DNDevice.Opened.SpMWirelessDevice.BatteryStatus = SpMBatteryStatus.Low;
            DNDevice.Opened.SpMWirelessDevice.WirelessStatus = 1;
            Assert.Equal("battery status low\0wireless status out of range\0Docking Status: Docked", device.GetConnectStatus());

            IDNFrameworkDevice cabled = new DNFrameworkDevice();   // a new one: Mono cannot close the first (BeginInvokeShutdown)
            OpenWithLog(cabled, 171);                           // a cabled DPM has no wireless status
            Assert.Equal("", cabled.GetConnectStatus());
        }
    }
}
