// Part of the ValreRia.Core.SoundConvert stand-in: reading WAV and MP3 into float samples, channel mixing,
// resampling and writing PCM WAV, all in managed code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NLayer;

namespace ValreRia.Core.SoundConvert
{
    internal static class AudioReader
    {
        /// <summary>Samples per channel in -1..1; false when the file is neither a readable WAV nor an MP3.</summary>
        internal static bool Read(string fileName, out float[][] channels, out int sampleRate)
        {
            channels = null;
            sampleRate = 0;
            using (FileStream fs = File.OpenRead(fileName))
            {
                byte[] head = new byte[12];
                int n = fs.Read(head, 0, 12);
                fs.Position = 0;
                if (n == 12 && Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE")
                    return ReadWav(fs, out channels, out sampleRate);
                if (IsMp3(head, n, fileName))
                    return ReadMp3(fs, out channels, out sampleRate);
            }
            return false;
        }

        private static bool IsMp3(byte[] head, int n, string fileName)
        {
            if (n >= 3 && Encoding.ASCII.GetString(head, 0, 3) == "ID3")
                return true;
            if (n >= 2 && head[0] == 0xFF && (head[1] & 0xE0) == 0xE0)
                return true;
            return ".mp3".Equals(Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase);
        }

        private static bool ReadMp3(Stream stream, out float[][] channels, out int sampleRate)
        {
            channels = null;
            sampleRate = 0;
            MpegFile mpeg;
            try
            {
                mpeg = new MpegFile(stream);
            }
            catch (Exception)
            {
                return false;
            }
            using (mpeg)
            {
                int count = mpeg.Channels;
                sampleRate = mpeg.SampleRate;
                if (count < 1 || sampleRate <= 0)
                    return false;
                List<float>[] lists = new List<float>[count];
                for (int c = 0; c < count; c++)
                    lists[c] = new List<float>();
                float[] buffer = new float[4608 * count];
                int read;
                while ((read = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    for (int i = 0; i < read; i++)
                        lists[i % count].Add(buffer[i]);
                if (lists[0].Count == 0)
                    return false;
                channels = new float[count][];
                for (int c = 0; c < count; c++)
                    channels[c] = lists[c].ToArray();
            }
            return true;
        }

        private static bool ReadWav(Stream stream, out float[][] channels, out int sampleRate)
        {
            channels = null;
            sampleRate = 0;
            BinaryReader br = new BinaryReader(stream);
            stream.Position = 12;
            int format = 0, count = 0, bits = 0;
            bool fmtSeen = false;
            while (stream.Position + 8 <= stream.Length)
            {
                string id = Encoding.ASCII.GetString(br.ReadBytes(4));
                long size = br.ReadUInt32();
                long next = stream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    format = br.ReadUInt16();
                    count = br.ReadUInt16();
                    sampleRate = br.ReadInt32();
                    br.ReadInt32();
                    br.ReadUInt16();
                    bits = br.ReadUInt16();
                    // WAVE_FORMAT_EXTENSIBLE: the real format is the first two bytes of the sub format GUID
                    if (format == 0xFFFE && size >= 40)
                    {
                        br.ReadBytes(8);
                        format = br.ReadUInt16();
                    }
                    fmtSeen = true;
                }
                else if (id == "data")
                {
                    if (!fmtSeen || count < 1 || sampleRate <= 0)
                        return false;
                    bool pcm = format == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32);
                    bool ieee = format == 3 && bits == 32;
                    if (!pcm && !ieee)
                        return false;
                    int bytes = bits / 8;
                    long frames = Math.Min(size, stream.Length - stream.Position) / (bytes * count);
                    channels = new float[count][];
                    for (int c = 0; c < count; c++)
                        channels[c] = new float[frames];
                    for (long f = 0; f < frames; f++)
                        for (int c = 0; c < count; c++)
                            channels[c][f] = ieee ? br.ReadSingle() : ReadPcm(br, bits);
                    return true;
                }
                stream.Position = next;
            }
            return false;
        }

        private static float ReadPcm(BinaryReader br, int bits)
        {
            switch (bits)
            {
                case 8:
                    return (br.ReadByte() - 128) / 128f;
                case 16:
                    return br.ReadInt16() / 32768f;
                case 24:
                    byte[] b = br.ReadBytes(3);
                    return ((b[0] << 8 | b[1] << 16 | b[2] << 24) >> 8) / 8388608f;
                default:
                    return br.ReadInt32() / 2147483648f;
            }
        }

        /// <summary>To one channel: the mean of all; to more: the channels in turn (a mono input is repeated).</summary>
        internal static float[][] Mix(float[][] channels, int outChannels)
        {
            int frames = channels[0].Length;
            float[][] result = new float[outChannels][];
            if (outChannels == 1)
            {
                result[0] = new float[frames];
                for (int f = 0; f < frames; f++)
                {
                    float sum = 0;
                    foreach (float[] channel in channels)
                        sum += channel[f];
                    result[0][f] = sum / channels.Length;
                }
                return result;
            }
            for (int c = 0; c < outChannels; c++)
                result[c] = (float[])channels[c % channels.Length].Clone();
            return result;
        }

        /// <summary>Linear interpolation from one rate to another; the length scales with the rates.</summary>
        internal static float[] Resample(float[] samples, int fromRate, int toRate)
        {
            if (fromRate == toRate || samples.Length == 0)
                return samples;
            long outLength = (long)samples.Length * toRate / fromRate;
            float[] result = new float[outLength];
            double step = (double)fromRate / toRate;
            for (long i = 0; i < outLength; i++)
            {
                double pos = i * step;
                long left = (long)pos;
                double frac = pos - left;
                float a = samples[Math.Min(left, samples.Length - 1)];
                float b = samples[Math.Min(left + 1, samples.Length - 1)];
                result[i] = (float)(a + (b - a) * frac);
            }
            return result;
        }

        internal static void WriteWav(string fileName, float[][] channels, int sampleRate, int bits)
        {
            int count = channels.Length;
            int frames = channels[0].Length;
            int blockAlign = count * bits / 8;
            int dataSize = frames * blockAlign;
            using (BinaryWriter bw = new BinaryWriter(File.Create(fileName)))
            {
                bw.Write(Encoding.ASCII.GetBytes("RIFF"));
                bw.Write(36 + dataSize + (dataSize & 1));
                bw.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                bw.Write(16);
                bw.Write((short)1);
                bw.Write((short)count);
                bw.Write(sampleRate);
                bw.Write(sampleRate * blockAlign);
                bw.Write((short)blockAlign);
                bw.Write((short)bits);
                bw.Write(Encoding.ASCII.GetBytes("data"));
                bw.Write(dataSize);
                for (int f = 0; f < frames; f++)
                    for (int c = 0; c < count; c++)
                    {
                        float v = Math.Max(-1f, Math.Min(1f, channels[c][f]));
                        if (bits == 8)
                            bw.Write((byte)Math.Round(v * 127 + 128));
                        else
                            bw.Write((short)Math.Round(v * 32767));
                    }
                if ((dataSize & 1) == 1)
                    bw.Write((byte)0);
            }
        }
    }
}
