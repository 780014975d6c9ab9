// Part of the ValreRia.Core.SoundConvert stand-in: opening WAV (NAudio) and MP3 (NLayer) as samples, and the
// channel mixing and resampling, which NAudio does.
using System;
using System.IO;
using System.Text;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using NLayer;

namespace ValreRia.Core.SoundConvert
{
    internal static class AudioReader
    {
        /// <summary>The file's samples; null when it is neither a WAV that NAudio reads as samples nor an MP3.
        /// Disposing source closes the file.</summary>
        internal static ISampleProvider Open(string fileName, out IDisposable source)
        {
            source = null;
            byte[] head = new byte[12];
            int n;
            using (FileStream fs = File.OpenRead(fileName))
                n = fs.Read(head, 0, 12);
            try
            {
                if (n == 12 && Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE")
                {
                    WaveStream wav = new WaveFileReader(fileName);
                    source = wav;
                    // WAVE_FORMAT_EXTENSIBLE: the real format is the first two bytes of the sub format GUID
                    WaveFormat format = wav.WaveFormat;
                    if (format.Encoding == WaveFormatEncoding.Extensible && format is WaveFormatExtraData extra)
                        wav = new RawSourceWaveStream(wav, BitConverter.ToUInt16(extra.ExtraData, 6) == 3
                            ? WaveFormat.CreateIeeeFloatWaveFormat(format.SampleRate, format.Channels) : new WaveFormat(format.SampleRate, format.BitsPerSample, format.Channels));
                    return wav.ToSampleProvider();
                }
                if (IsMp3(head, n, fileName))
                {
                    var mpeg = new MpegFile(fileName);
                    source = mpeg;
                    if (mpeg.Channels >= 1 && mpeg.SampleRate > 0)
                        return new Mp3Samples(mpeg);
                }
            }
            catch (Exception e) when (!(e is IOException))
            {
                // not a WAV NAudio reads as samples (FormatException, ArgumentException), not an MP3 NLayer decodes
            }
            source?.Dispose();
            source = null;
            return null;
        }

        private static bool IsMp3(byte[] head, int n, string fileName)
        {
            if (n >= 3 && Encoding.ASCII.GetString(head, 0, 3) == "ID3")
                return true;
            if (n >= 2 && head[0] == 0xFF && (head[1] & 0xE0) == 0xE0)
                return true;
            return ".mp3".Equals(Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>To the rate and channel count given (0 keeps the input's): one and two channels by NAudio's
        /// mono/stereo providers, other counts the input channels in turn.</summary>
        internal static ISampleProvider To(ISampleProvider samples, int rate, int channels)
        {
            int inChannels = samples.WaveFormat.Channels;
            if (channels == 1 && inChannels == 2)
                samples = new StereoToMonoSampleProvider(samples);
            else if (channels == 2 && inChannels == 1)
                samples = new MonoToStereoSampleProvider(samples);
            else if (channels != 0 && channels != inChannels)
                samples = new MultiplexingSampleProvider(new[] { samples }, channels);
            if (rate != 0 && rate != samples.WaveFormat.SampleRate)
                samples = new WdlResamplingSampleProvider(samples, rate);
            return samples;
        }

        /// <summary>NLayer's MP3 decoder as NAudio samples.</summary>
        private sealed class Mp3Samples : ISampleProvider
        {
            private readonly MpegFile mpeg;

            public Mp3Samples(MpegFile mpeg)
            {
                this.mpeg = mpeg;
                WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(mpeg.SampleRate, mpeg.Channels);
            }

            public WaveFormat WaveFormat { get; }

            public int Read(float[] buffer, int offset, int count)
            {
                return mpeg.ReadSamples(buffer, offset, count);
            }
        }
    }
}
