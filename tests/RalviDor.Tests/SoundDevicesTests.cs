using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using BgndTranscriptionServer;
using PIA.DpmCtrlLib;
using RalviDor;
using ValreRia.BgndTranscription;
using Xunit;

namespace RalviDor.Tests
{
    // Barcode scanner and background transcription queue.
    public class SoundDevicesTests
    {
        [Fact]
        public void BarcodeScannerReportsConnectReadyAndScannedBarcodes()
        {
            var scanner = new DPMBarcodeScan();
            var events = new List<string>();
            scanner.DeviceConnected += () => events.Add("connected");
            scanner.DeviceReady += () => events.Add("ready");
            scanner.DeviceBarcodeScanned += code => events.Add("scanned " + code);

            ((IDPMBarcodeScan)scanner).Initialize();
            DPMControl.Created.Scan(0, "4711-0815");

            Assert.Equal(new[] { "connected", "ready", "scanned 4711-0815" }, events);
        }

        [Fact]
        public void TranscriptionQueueTakesKnownFilesAndSpeakersOverThePipe()
        {
            var wav = Path.GetTempFileName();
            using (var server = new TranscriptionServer(new[] { "Ann|General|Medical", "Bob|General" }))
            {
                server.Start();
                IBgndTranscriptionClient client = new BgndTranscriptionClient();
                client.Initialize(0);

                Assert.True(client.Add(wav, "Ann", "Medical"));
                Assert.False(client.Add(wav, "Ann", null));                      // already queued
                Assert.False(client.Add(wav + ".missing", "Ann", null));         // refused before the pipe
                Assert.False(client.Add(wav, "Carl", null));                     // unknown speaker
                Assert.Equal(wav + "|Ann|Medical", client.List());
                Assert.Equal("Ann" + Environment.NewLine + "Bob", client.Speakers(false));
                Assert.True(client.PauseQueue());
                Assert.Equal(Status.PAUSED, client.Status());
                Assert.True(client.StartQueue());
                Assert.Equal(Status.READY, client.Status());
                Assert.Equal("", client.List());
                Assert.Equal(new[] { wav + "|Ann" }, server.Completed);
                Assert.True(client.LockPauseQueue());
                Assert.False(client.StartQueue());                              // locked until Dragon is released
                Assert.True(client.ReleaseDragon());
                Assert.True(client.StartQueue());
            }
            File.Delete(wav);
        }

        [Fact]
        public void DragonCountsAsInstalledOnlyWhileItsRegisteredEngineServerExists()
        {
            const string key = @"CLSID\{dd100002-6205-11cf-ae61-0000e8a28647}";
            var server = Path.GetTempFileName();
            try
            {
                Assert.False(Dragon.IsDragonInstalled());
                using (var serverKey = Registry.ClassesRoot.CreateSubKey(key + @"\LocalServer32"))
                    serverKey.SetValue("", server);
                Assert.True(Dragon.IsDragonInstalled());
                File.Delete(server);
                Assert.False(Dragon.IsDragonInstalled());
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(key, false);
            }
        }
    }
}
