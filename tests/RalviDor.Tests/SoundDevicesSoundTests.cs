using System;
using System.IO;
using NAudio.Wave;
using RalviDor;
using RalviDor.SoundSystem;
using Xunit;

namespace RalviDor.Tests
{
    // The dictation file (chunk metadata, recording in place) and the playback position math.
    public class SoundDevicesSoundTests
    {
        static string NewPath() => Path.Combine(Path.GetTempPath(), "h9snd" + Guid.NewGuid().ToString("N") + ".wav");

        [Fact]
        public void HostWritesAndReadsDictationChunksOfANewFile()
        {
            var path = NewPath();
            var output = RalviDorHost.Program.Run("chunks", new[] { "chunks", path, "auto=Dr. Ann", "lang=de-DE", "2=Befund", "barc=4711-0815" });
            var lines = output.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Contains("set auto: 0", lines);
            Assert.Contains("auto: Dr. Ann", lines);
            Assert.Contains("lang: de-DE", lines);
            Assert.Contains("i002: Befund", lines);
            Assert.Contains("barc: 4711-0815", lines);          // inserted before the audio data
            Assert.Contains("i001: ", lines);
            IDotNet dotNet = new DotNet();
            Assert.Matches("^\\{[0-9a-f-]{36}\\}$", dotNet.SoundGetChunkTextData("guid", path));
            Assert.Equal("4711-0815", dotNet.SoundGetChunkTextData("barc", path));
            File.Delete(path);
        }

        [Fact]
        public void ChunkTextsKeepTheirChunkSizesAndFailOnMissingFiles()
        {
            var path = NewPath();
            using (new WaveFile(path, new WaveFormat(22050, 1))) { }
            IDotNet dotNet = new DotNet();

            Assert.Equal(0, dotNet.SoundSetChunkTextData("auto", "Dr. Annemarie Mustermann", path));
            Assert.Equal("Dr. Annemarie Mu", dotNet.SoundGetChunkTextData("auto", path));      // 16 bytes
            Assert.Equal(0, dotNet.SoundSetInfoChunkText(3, new string('x', 40), path));
            Assert.Equal(new string('x', 32), dotNet.SoundGetInfoChunkText(3, path));
            Assert.Equal(0, dotNet.SoundSetInfoChunkText(3, "kurz", path));
            Assert.Equal("kurz", dotNet.SoundGetInfoChunkText(3, path));
            Assert.Equal("", dotNet.SoundGetInfoChunkText(1000, path));
            Assert.Equal(255, dotNet.SoundSetInfoChunkText(-1, "x", path));
            Assert.Equal(255, dotNet.SoundSetChunkTextData("toolong", "x", path));
            Assert.Equal(255, dotNet.SoundSetChunkTextData("auto", "x", path + ".missing"));
            Assert.Equal("", dotNet.SoundGetChunkTextData("auto", path + ".missing"));
            Assert.Equal("", dotNet.SoundGetChunkTextData("none", path));
            File.Delete(path);
        }

        [Fact]
        public void RecordingOverwritesFromThePositionAndAppendsWithTheHeaderFollowing()
        {
            var path = NewPath();
            var second = new byte[44100];                       // 1 s at 22050 Hz, 16 bit, mono
            using (var file = new WaveFile(path, new WaveFormat(22050, 1)))
            {
                file.Write(second, 0, second.Length);
                file.CurrentTime = TimeSpan.FromSeconds(0.5);
                file.Write(second, 0, second.Length);
                file.WriteChunkData("barc", new byte[] { 65, 66, 67 });
                Assert.Equal(TimeSpan.FromSeconds(1.5), file.TotalTime);
                file.Position = 3;
                Assert.Equal(2, file.Position);                 // whole blocks only
            }
            using (var file = new WaveFile(path, null))
            {
                Assert.Equal(66150, file.Length);
                Assert.Equal(new byte[] { 65, 66, 67 }, file.ReadChunkData("barc"));
            }
            var bytes = File.ReadAllBytes(path);
            Assert.Equal(bytes.Length - 8, BitConverter.ToInt32(bytes, 4));                      // RIFF size
            Assert.Equal(66150 / 2, BitConverter.ToInt32(bytes, 0x2e));                           // fact: frames
            File.Delete(path);
        }

        [Fact]
        public void PlaybackPositionFollowsPlayingAndScanning()
        {
            var path = NewPath();
            using (var file = new WaveFile(path, new WaveFormat(22050, 1)))
            {
                file.Write(new byte[441000], 0, 441000);        // 10 s
                file.Position = 0;
                var mapper = new PlaybackChain.PositionMappingProvider(file);
                var tracker = new PlaybackChain.PositionTrackingProvider(mapper, mapper);
                tracker.SetPosition(TimeSpan.Zero, 1.0);
                var buffer = new byte[44100];

                tracker.Read(buffer, 0, 44100);                 // 1 s of play
                Assert.Equal(TimeSpan.FromSeconds(1), tracker.GetPosition());

                var linear = new PlaybackChain.LinearScanning(30);
                mapper.StartScanning(tracker.GetPosition(), false, linear);
                tracker.StartScanning(tracker.GetPosition(), false, linear);
                tracker.Read(buffer, 0, 8820);                  // 0.2 s of fast-forward at 30x
                Assert.Equal(TimeSpan.FromSeconds(7), tracker.GetPosition());
                Assert.InRange(file.CurrentTime.TotalSeconds, 4, 7);    // the snippets come from the scanned span

                mapper.StartScanning(tracker.GetPosition(), true, linear);
                tracker.StartScanning(tracker.GetPosition(), true, linear);
                Assert.True(tracker.Read(buffer, 0, 44100) < 44100);    // rewinding stops at the start
                Assert.Equal(TimeSpan.Zero, tracker.GetPosition());

                var dynamic = new PlaybackChain.DynamicScanning(8);
                mapper.StartScanning(TimeSpan.FromSeconds(9), false, dynamic);
                tracker.StartScanning(TimeSpan.FromSeconds(9), false, dynamic);
                int read = tracker.Read(buffer, 0, 44100);
                Assert.True(read < 44100);                      // fast-forward lands on the end
                Assert.Equal(10.0, tracker.GetPosition().TotalSeconds, 2);

                mapper.Reset();
                tracker.SetPosition(TimeSpan.FromSeconds(2), 1.0);
                file.CurrentTime = TimeSpan.FromSeconds(2);
                tracker.Read(buffer, 0, 22050);
                Assert.Equal(TimeSpan.FromSeconds(2.5), tracker.GetPosition());
                Assert.Equal(TimeSpan.FromSeconds(2.5), tracker.GetPosition(true));    // the passed anchors are dropped
            }
            File.Delete(path);
        }

        [Fact]
        public void MeteringFollowsTheLevelOfTheAudioBeingPlayed()
        {
            var path = NewPath();
            using (var file = new WaveFile(path, new WaveFormat(22050, 1)))
            {
                var loud = new byte[4410];                      // 0.1 s at half scale, then 0.1 s of silence
                for (int i = 0; i < loud.Length; i += 2)
                    BitConverter.GetBytes((short)(i % 4 == 0 ? 16384 : -16384)).CopyTo(loud, i);
                file.Write(loud, 0, loud.Length);
                file.Write(new byte[4410], 0, 4410);
                file.Position = 0;
                var mapper = new PlaybackChain.PositionMappingProvider(file);
                var meter = new PlaybackChain.MeteringProvider(mapper, mapper, TimeSpan.FromMilliseconds(25));
                var tracker = new PlaybackChain.PositionTrackingProvider(meter, meter);

                tracker.Read(new byte[8820], 0, 8820);

                Assert.Equal(0.5f, tracker.GetMaximumLevel(2000, false));
                Assert.Equal(0.5f, tracker.GetAverageLevel(2000, false));
                Assert.Equal(0f, tracker.GetMaximumLevel(6000, false));
                Assert.Equal(0.5f, tracker.GetMaximumLevel(3500));     // the passed anchors are dropped
            }
            File.Delete(path);
        }
    }
}
