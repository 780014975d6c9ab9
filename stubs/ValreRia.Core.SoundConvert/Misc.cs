// Stand-in for ValreRia.Core.SoundConvert.Misc: the value sets of the converter's settings and results.
namespace ValreRia.Core.SoundConvert.Misc
{
    /// <summary>Result of SoundFileConvert.Convert.</summary>
    public enum mmReturns
    {
        MMR_SUCCESS = 0,
        /// <summary>the input format can't be converted (no decoder or encoder for it)</summary>
        MMR_CONVERT_FILE,
        /// <summary>the input file is missing or unreadable</summary>
        MMR_OPEN_FILE,
        /// <summary>the output file can't be written, or exists and OverwriteOutFile is false</summary>
        MMR_WRITE_FILE,
    }

    /// <summary>Sample rate of the output, in Hz; 0 keeps the input's.</summary>
    public enum mmSampleRate
    {
        mmsr_Source = 0,
        mmsr_8000 = 8000,
        mmsr_11025 = 11025,
        mmsr_16000 = 16000,
        mmsr_22050 = 22050,
        mmsr_44100 = 44100,
        mmsr_48000 = 48000,
    }

    /// <summary>Bits per sample of the output; 0 gives 16.</summary>
    public enum mmBitsPerSample
    {
        mmbps_Source = 0,
        mmbps_8 = 8,
        mmbps_16 = 16,
    }

    public enum mmWAVEFormats
    {
        mmwf_PCM = 1,
    }

    /// <summary>Channels of the output; 0 keeps the input's.</summary>
    public enum mmChannels
    {
        mmc_Source = 0,
        mmc_Mono = 1,
        mmc_Stereo = 2,
    }
}
