using System.Linq;
using System.Text;
using System.Reflection;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace RalviDor.SoundSystem
{
    /// <summary>Extension methods.</summary>
    static class Extensions
    {
        public static AudioClient GetAudioClient(this WasapiOut wasapi)
        {
            // Reads a private field of WasapiOut by reflection, so it depends on that field's
            // name; if the field is absent, GetField returns null and the call throws.
            return typeof(WasapiOut).GetField("audioClient", BindingFlags.Instance |
                BindingFlags.DeclaredOnly | BindingFlags.NonPublic).GetValue(wasapi) as AudioClient;
        }

        /// <summary>Returns a new format that differs from this format only by the number of
        /// its output channels. If a <see cref="WaveFormatExtensible"/> needs to be reduced
        /// to a <see cref="WaveFormat"/>, it is dropped from this "cast".</summary>
        public static WaveFormat ChangeChannels(this WaveFormat format, int newChannels)
        {
            var n = format.Channels;
            // An unchanged channel count returns the same format instance, including an extensible
            // one.
            if (n != newChannels)
            {
                if (format is WaveFormatExtensible ext)
                    format = ext.ToStandardWaveFormat();
                // If the reduction still yields an extensible format, it is returned unchanged
                // with the old channel count.
                if (!(format is WaveFormatExtensible))
                {
                    // Byte rate and block alignment scale linearly with the channel count, for
                    // example 16-bit stereo at 44100 Hz has 176400 bytes per second and block
                    // align 4, while mono gives 88200 and 2.
                    return WaveFormat.CreateCustomFormat(format.Encoding, format.SampleRate,
                        newChannels, format.AverageBytesPerSecond * newChannels / n,
                        format.BlockAlign * newChannels / n, format.BitsPerSample);
                }
            }
            return format;
        }
    }
}
