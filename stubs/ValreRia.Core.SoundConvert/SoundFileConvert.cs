// Stand-in for ValreRia.Core.SoundConvert, the wrapper over the native converter DLLs (not here). It converts
// to 16-bit PCM WAV what managed code can read: WAV (PCM 8/16/24/32 bit, float; NAudio) and MP3 (NLayer), with
// NAudio's resampling and channel mixing. DSS/DS2, DVR, VMO and AMR, and any other target than WAV, give
// MMR_CONVERT_FILE. Its DSS header reading (advanced.GetSoundFileProperties) is a plain stand-in that
// takes the author field only.
using System;
using System.IO;
using System.Text;
using NAudio.Wave;
using ValreRia.Core.SoundConvert.Misc;

namespace ValreRia.Core.SoundConvert
{
    public enum ConvertType
    {
        DSSTOWAV,
        MP3TODSS,
        DVRTOWAV,
        VMOTODSS,
        AMRCONVERT,
    }

    /// <summary>Properties of the output file; a rate or channel count left at 0 keeps the input's value.</summary>
    public class TConvertProperty
    {
        public mmSampleRate OutSampleRate { get; set; }
        public mmBitsPerSample OutBitsPerSample { get; set; }
        public mmWAVEFormats OutFormat { get; set; }
        public mmChannels OutChannels { get; set; }
    }

    public class SoundFileConvert
    {
        private readonly ConvertType convertType;

        public SoundFileConvert(ConvertType convertType)
        {
            this.convertType = convertType;
            advanced = new SoundFileAdvanced(this);
        }

        /// <summary>Folder of the native DLLs; the stand-in needs none.</summary>
        public string NativeDLLPath { get; set; }
        public string DSSLogPath { get; set; }
        public bool DSSLogEnabled { get; set; }
        public string InFileName { get; set; }
        public string OutFileName { get; set; }
        /// <summary>true: the output format follows OutFileName's extension instead of the convert type.</summary>
        public bool IgnoreOutFormat { get; set; }
        public bool OverwriteOutFile { get; set; }
        public TConvertProperty OutfileProperties { get; set; }
        public int ProgressEventStep { get; set; }
        public SoundFileAdvanced advanced { get; private set; }

        public mmReturns Convert()
        {
            if (string.IsNullOrEmpty(InFileName) || !File.Exists(InFileName))
                return mmReturns.MMR_OPEN_FILE;
            if (string.IsNullOrEmpty(OutFileName) || (File.Exists(OutFileName) && !OverwriteOutFile))
                return mmReturns.MMR_WRITE_FILE;
            if (!TargetIsWav())
                return mmReturns.MMR_CONVERT_FILE;

            IDisposable source;
            ISampleProvider samples;
            try
            {
                samples = AudioReader.Open(InFileName, out source);
            }
            catch (IOException)
            {
                return mmReturns.MMR_OPEN_FILE;
            }
            if (samples == null)
                return mmReturns.MMR_CONVERT_FILE;

            using (source)
            {
                TConvertProperty properties = OutfileProperties ?? new TConvertProperty();
                try
                {
                    WaveFileWriter.CreateWaveFile16(OutFileName, AudioReader.To(samples, (int)properties.OutSampleRate, (int)properties.OutChannels));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return mmReturns.MMR_WRITE_FILE;
                }
            }
            return mmReturns.MMR_SUCCESS;
        }

        private bool TargetIsWav()
        {
            if (IgnoreOutFormat)
                return ".wav".Equals(Path.GetExtension(OutFileName), StringComparison.OrdinalIgnoreCase);
            return convertType == ConvertType.DSSTOWAV || convertType == ConvertType.DVRTOWAV || convertType == ConvertType.AMRCONVERT;
        }
    }

    public class SoundFileAdvanced
    {
        private readonly SoundFileConvert owner;

        internal SoundFileAdvanced(SoundFileConvert owner)
        {
            this.owner = owner;
        }

        /// <summary>Header values of InFileName after GetSoundFileProperties; null when it is no DSS/DS2 file.</summary>
        public SoundFileProperties FileProperties { get; private set; }

        /// <summary>
        /// Reads the header of a DSS/DS2 file ("\x02dss" / "\x03ds2"): the author is the 16 characters
        /// from offset 12. Priority, barcode and keywords stay empty in this stand-in.
        /// </summary>
        public void GetSoundFileProperties()
        {
            FileProperties = null;
            if (string.IsNullOrEmpty(owner.InFileName) || !File.Exists(owner.InFileName))
                return;
            byte[] header = new byte[28];
            int read;
            using (FileStream fs = File.OpenRead(owner.InFileName))
                read = fs.Read(header, 0, header.Length);
            if (read < header.Length)
                return;
            string tag = Encoding.ASCII.GetString(header, 1, 3);
            if (!((header[0] == 2 && tag == "dss") || (header[0] == 3 && tag == "ds2")))
                return;
            FileProperties = new SoundFileProperties
            {
                Author = Encoding.ASCII.GetString(header, 12, 16).TrimEnd('\0', ' '),
            };
        }
    }

    public class SoundFileProperties
    {
        public string Author { get; set; } = "";
        public int Priority { get; set; }
        public string Barcode { get; set; } = "";
        public KeywordStrings KeywordUsageStrings { get; } = new KeywordStrings();
        public KeywordStrings KeywordContentStrings { get; } = new KeywordStrings();
    }

    /// <summary>The keyword lines of a DSS header: usage (name) and content by index.</summary>
    public class KeywordStrings
    {
        private readonly System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();

        public int count { get { return items.Count; } }

        public string this[int index] { get { return items[index]; } }
    }
}
