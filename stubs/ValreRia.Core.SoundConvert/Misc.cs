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

    /// <summary>Sample rate of the output, in Hz (any rate may be given); 0 keeps the input's.</summary>
    public enum mmSampleRate
    {
        mmsr_16000 = 16000,
    }

    /// <summary>Bits per sample of the output: the stand-in writes 16 whatever is set.</summary>
    public enum mmBitsPerSample
    {
        mmbps_16 = 16,
    }

    public enum mmWAVEFormats
    {
        mmwf_PCM = 1,
    }

    /// <summary>Channels of the output (any count may be given); 0 keeps the input's.</summary>
    public enum mmChannels
    {
        mmc_Mono = 1,
    }
}
