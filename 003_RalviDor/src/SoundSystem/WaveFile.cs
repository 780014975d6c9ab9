using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using NAudio.Wave;

namespace RalviDor.SoundSystem {
    /// <summary>
    /// Represents a wave file from which contents can be read or to which contents can be written.
    /// This implementation is only meant for the use of <see cref="SoundSystem.RecordingChain"/> and can create chunks in a file.
    /// </summary>
    public class WaveFile : WaveStream {
        #region Types

        /// <summary>
        /// Platforms from which a dictation may originate.
        /// </summary>
        private enum DictationPlatform : byte {
            Unknown,
            iPhone,
            Andriod,
            WINPhone7,
            Blackberry,
            Symbian,
            Nokia,
            Bada,
            Palm,
            Flash,
            Windows,
        }

        /// <summary>
        /// Defines and provides operations for a wave file chunk header with its tag and location
        /// </summary>
        private class Chunk {
            /// <summary>Gets the binary encoding of the tag of the chunk</summary>
            public uint Id {get;}

            /// <summary>Gets the four-character tag of the chunk</summary>
            public string Tag => GetTag(this.Id);

            /// <summary>The location of the chunk's tag in the header</summary>
            public long TagPosition {get; set;}

            /// <summary>
            /// Gets or sets the size of the chunk's data in the wave file.
            /// Note that changing this value for a chunk will not change the actual size without calling <see cref="WaveFile.WriteChunkData(string,byte[],uint)"/> or the corresponding field in the header file.
            /// </summary>
            public long DataSize {get; set;}

            /// <summary>Gets the location of any data that belongs to the chunk in the wave file (from the right after the chunk header, which is 8 bytes long)</summary>
            public long DataPosition => TagPosition + 8; //The chunk header takes up 8 bytes: 4 bytes each for its tag and data size

            /// <summary>Gets the length of the chunk header and any data it contains in the wave file</summary>
            public long ChunkSize => 8 + this.DataSize + (this.DataSize&1); //the extra bit is to account for chunks always beginning on a word (2-byte) boundary

            /// <summary>
            /// Initialises a new <see cref="Chunk"/> from the location of its tag
            /// </summary>
            public Chunk(long tagPosition,uint id,long dataSize) {this.TagPosition=tagPosition; this.Id=id; this.DataSize=dataSize;}

            /// <summary>
            /// Initialises a new <see cref="Chunk"/> from the location of its data
            /// </summary>
            public Chunk(uint id,long dataPosition,long dataSize) {this.TagPosition=dataPosition-8; this.Id=id; this.DataSize=dataSize;}

            #region Static methods

            /// <summary>Gets the numeric bytes of a wave header tag that <see cref="BitConverter.ToUInt32(byte[],int)"/> creates from data read from a wave file</summary>
            public static uint GetId(string tag) => BitConverter.ToUInt32(Encoding.ASCII.GetBytes(ValidateTag(tag)),0);

            /// <summary>Decodes a wave header tag that was encoded using <see cref="BitConverter.ToUInt32(byte[],int)"/></summary>
            public static string GetTag(uint id) => Encoding.ASCII.GetString(BitConverter.GetBytes(id));

            /// <summary>Ensures a wave file header tag is valid, trimmed and filled to end with spaces to its four characters</summary>
            public static string ValidateTag(string tag) {
                if(tag==null)
                    throw new ArgumentNullException(nameof(tag));

                // Trimming first lets callers pass tags like "pids " or "lang" interchangeably.
                if((tag=tag.Trim()).Length>4)
                    throw new ArgumentOutOfRangeException(nameof(tag),"Wave chunk tag must be at most 4 characters long when trimmed");

                //Chars in file use one byte ASCII; space indicates padding
                if(tag.Any((c) => (c<=' ' || c>127)))
                    throw new ArgumentOutOfRangeException(nameof(tag),"Wave chunk tag must consist only of printable ASCII characters excluding spaces when trimmed");

                // Short tags are padded with trailing spaces, e.g. "ab" becomes "ab  ", matching
                // the RIFF convention for short tags.
                return tag.Length<4? tag+new string(' ',4-tag.Length) : tag;
            }

            #endregion
        }

        #endregion

        #region Variables

        #region Internal instance variables

        /// <summary>Gets the full path to the file with which the instance was initialised; read-only</summary>
        public string FilePath => this.Stream?.Name;

        #endregion

        #region Private instance variables

        /// <summary>The file with which the instance was initialised</summary>
        private FileStream Stream;
        /// <summary>Used to write information into <see cref="Stream"/></summary>
        private BinaryWriter FileWriter;
        /// <summary>The location in <see cref="Stream"/> where the recorded length of the recording is stored</summary>
        private long FactFrameCountPosition;
        /// <summary>The location in <see cref="Stream"/> where the audio data begins</summary>
        private long DataPosition;
        /// <summary>All the chunks found in the current version of <see cref="Stream"/></summary>
        private readonly Dictionary<uint,Chunk> ChunksById = new Dictionary<uint, Chunk>();
        /// <summary>The current read position within the data chunk in <see cref="Stream"/></summary>
        private long _Position;

        #endregion

        #region Constants

        /// <summary>Location in the wave file of the location where the size of the RIFF data is stored, in bytes</summary>
        private const long RiffSizePosition = 4;

        /// <summary>Numerical encoding of the identifier of a RIFF chunk</summary>
        private const uint RiffId = 0x46464952;
        /// <summary>Numerical encoding of the identifier of a WAVE chunk</summary>
        private const uint WaveId = 0x45564157;
        /// <summary>Numerical encoding of the identifier of the format chunk</summary>
        private const uint FmtId = 0x20746D66;
        /// <summary>Numerical encoding of the identifier of the fact chunk</summary>
        private const uint FactId = 0x74636166;
        /// <summary>Numerical encoding of the identifier of the data chunk</summary>
        private const uint DataId = 0x61746164;

        #endregion

        #endregion

        /// <summary>
        /// Initialises a new <see cref="WaveFile"/> from the file (possibly newly created) at the given path.
        /// </summary>
        /// <param name="filePath">The location of the wave file to open. If a file does not exist at the path or is empty, a new file is created; if an existing file cannot be parsed as a supported wave file, its stream is closed</param>
        /// <param name="defaultWaveFormat">The format to use if creating a new file</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="defaultWaveFormat"/>.<see cref="WaveFormat.BitsPerSample"/> is not divisible by 8</exception>
        /// <exception cref="UnauthorizedAccessException">Based on <see cref="FileInfo.Open(FileMode,FileAccess,FileShare)"/></exception>
        /// <exception cref="PathTooLongException">Based on <see cref="FileInfo.Open(FileMode,FileAccess,FileShare)"/></exception>
        /// <exception cref="IOException">Based on <see cref="FileInfo.Open(FileMode,FileAccess,FileShare)"/></exception>
        public WaveFile(string filePath,WaveFormat defaultWaveFormat) {
            var FileInfo=new FileInfo(filePath);

            //Create a new file of the requested format if the target does not exist or is empty
            if(!FileInfo.Exists || FileInfo.Length==0) {
                // Write and Read require whole blocks, and UpdateHeader divides by BlockAlign, so
                // whole-byte samples are required.
                if((defaultWaveFormat.BitsPerSample&7)!=0)
                    throw new ArgumentOutOfRangeException(nameof(defaultWaveFormat.BitsPerSample),defaultWaveFormat.BitsPerSample,"Must be divisible by 8");

                this.WaveFormat=defaultWaveFormat;
                // FileShare.Read lets other processes read the file while it is held open for
                // writing.
                this.Stream=FileInfo.Open(FileMode.OpenOrCreate,FileAccess.ReadWrite,FileShare.Read);
                this.CreateNewWave();
            }

            //Open and parse the existing file if there is one
            else {
                // Anything other than true at the end closes the stream, so a failed parse leaves
                // the instance without a usable file.
                bool? IsValid=null; //true=parsed as a supported wave file, false=not supported, null=parsing did not complete

                this.Stream=FileInfo.Open(FileMode.Open,FileAccess.ReadWrite,FileShare.Read);

                try {
                    using(var Reader=new BinaryReader(this.Stream,Encoding.ASCII,true)) {
                        long Size=this.Stream.Length;
                        try {
                            //Read the RIFF tag, the size of the RIFF data, and the type tag
                            uint Tag,Unknown,Type;

                            Tag=Reader.ReadUInt32();
                            if(Tag!=WaveFile.RiffId)
                                IsValid=false;
                            else {
                                Unknown=Reader.ReadUInt32();
                                Type=Reader.ReadUInt32();
                                if(Type!=WaveFile.WaveId)
                                    IsValid=false;
                                else
                                    //The actual size can be smaller than what the header says
                                    Size=Math.Min(Size,Unknown+8);
                            }
                        } catch(EndOfStreamException) {
                            IsValid=false; //Parsing the top of the file has failed; give up
                        }

                        //Read the chunks from the start onwards, getting the format chunk (which is required for playback), data, and fact (if possible)
                        if(IsValid!=false) {
                            try {
                                // A chunk header needs 8 bytes, so parsing stops once fewer remain
                                // before the end.
                                while(this.Stream.Position <= Size-8) {
                                    byte[] TagBytes=Reader.ReadBytes(4);

                                    //The tag must be printable ASCII text, padded using trailing spaces; stop parsing if the tag contains invalid data
                                    if(Array.Exists(TagBytes,(b) => (b>127 || b<32)))
                                        break;

                                    int SpaceIndex=Array.IndexOf(TagBytes,(byte)' ');
                                    // Rejects tags with a space followed by a non-space, e.g. "a
                                    // b", since spaces are only allowed as trailing padding.
                                    if(SpaceIndex>=0 && SpaceIndex<3 && Array.FindIndex(TagBytes,SpaceIndex+1,(b) => (b!=' '))>SpaceIndex)
                                        break;

                                    //Find the data size
                                    uint TagNumeric=BitConverter.ToUInt32(TagBytes,0);
                                    uint DataSize=Reader.ReadUInt32();
                                    // A chunk that claims more data than remains ends parsing
                                    // instead of throwing; validity is decided afterwards.
                                    if(DataSize > Size-this.Stream.Position)
                                        break; //the chunk doesn't fit in the file

                                    long ChunkDataPosition=this.Stream.Position;

                                    //Validate the chunk and move past it incl. any padding
                                    if(TagNumeric==WaveFile.FmtId) { //Get its format specification
                                        // Fewer than 16 bytes cannot hold the basic PCM fields
                                        // that FromFormatChunk reads.
                                        if(Math.Min(DataSize,this.Stream.Length-ChunkDataPosition)<16) //PCM format chunk size should never be less, and file may have ended at less
                                            break;

                                        // FromFormatChunk consumes exactly DataSize bytes, so only
                                        // an odd size needs an extra seek past the pad byte.
                                        long? NextMarker=(1 & DataSize)!=0? ChunkDataPosition+DataSize+1 : (long?)null;
                                        this.WaveFormat=WaveFormat.FromFormatChunk(Reader,(int)DataSize);

                                        // Only PCM is accepted because Write and Read treat the
                                        // data chunk as raw blocks without conversion.
                                        if(this.WaveFormat.Encoding!=WaveFormatEncoding.Pcm) //only PCM files are supported
                                            break;

                                        if(NextMarker!=null && NextMarker<=Size)
                                            this.Stream.Position=NextMarker.Value;
                                    } else {
                                        if(TagNumeric==WaveFile.FactId)
                                            this.FactFrameCountPosition=ChunkDataPosition;
                                        else if(TagNumeric==WaveFile.DataId)
                                            this.DataPosition=ChunkDataPosition;

                                        this.Stream.Seek(DataSize+(DataSize & 1),SeekOrigin.Current);
                                    }

                                    // A duplicate tag in the file makes Add throw, which the
                                    // finally handles by closing the stream.
                                    this.ChunksById.Add(TagNumeric,new Chunk(TagNumeric,ChunkDataPosition,DataSize));
                                }

                                // The file is usable only with a PCM format chunk and a data
                                // chunk; DataPosition 0 means no data chunk was seen.
                                IsValid=this.WaveFormat?.Encoding==WaveFormatEncoding.Pcm && this.DataPosition>0;
                            } catch(EndOfStreamException) {
                                //Reaching the end of chunks unexpectedly makes the file unsupported
                                IsValid=false;
                            }
                        }
                    }
                } finally { //Prepare writing into a supported file, and close any other file
                    if(IsValid==true)
                        this.FileWriter=new BinaryWriter(this.Stream,Encoding.ASCII,true);
                    else
                        this.Stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a new wave file according to the provided parameters (saved to <see cref="Stream"/> and parameters from the instance variables), to which <see cref="Write(byte[],int,int)"/> may immediately be called.
        /// This method creates and populates chunks and their various required and optional predefined tags.
        /// </summary>
        private void CreateNewWave() {
            //Create file stream
            this.FileWriter=new BinaryWriter(this.Stream,Encoding.ASCII,true);

            //--RIFF--
            //File format-specific tag
            this.FileWriter.Write(WaveFile.RiffId);

            //Data size
            this.FileWriter.Write(new byte[4]); //to be filled in at the end

            //Riff type
            this.FileWriter.Write(WaveFile.WaveId);

            //--wave format chunk--
            {
                // Despite the name this is the position of the fmt tag, passed to the Chunk
                // constructor that takes a tag position.
                var FmtDataPosition=this.Stream.Position;

                //Chunk tag
                this.FileWriter.Write(WaveFile.FmtId);

                //The format (audio) block; this also creates its header
                this.WaveFormat.Serialize(this.FileWriter);

                //Its post-population chunk header
                this.ChunksById.Add(WaveFile.FmtId,new Chunk(FmtDataPosition,WaveFile.FmtId,this.Stream.Position-FmtDataPosition-8));
                // Serialize may write an odd number of bytes; the pad keeps the next chunk on an
                // even offset.
                if((this.Stream.Position & 1) == 1)
                    this.FileWriter.Write((byte)0); //pad to 2 byte boundary
            }

            //--other chunks--
            byte[] zeroData;

            void AppendChunk_Id(uint id,uint size) {
                this.FileWriter.Write(id);
                this.FileWriter.Write(size);
                // The stream now sits after the header, so this constructor taking a data position
                // derives the tag position as 8 bytes earlier.
                this.ChunksById.Add(id,new Chunk(id,this.Stream.Position,size));
            }
            void AppendChunk(string tag,uint size) => AppendChunk_Id(BitConverter.ToUInt32(Encoding.ASCII.GetBytes(tag),0),size);

            void AppendZeroedChunk(string tag,uint size) {
                AppendChunk(tag,size);
                this.FileWriter.Write(zeroData,0,(int)size);
            }

            {
                //Fact chunk contains a 4-byte length
                //This is primarily for compressed data - it is repeated here for compatibility, and is not accurate when recording is incomplete
                AppendChunk_Id(WaveFile.FactId,4);
                // UpdateHeader writes the frame count here after every write that grows the file.
                FactFrameCountPosition = Stream.Position;
                FileWriter.Write(new byte[4]); //to be filled in at the end

                //Index chunks of 32 bytes each, filled with a null character followed by spaces
                var IndexZeroData=Encoding.ASCII.GetBytes("\0"+new string(' ',31));
                for(int i=1;i<=3;i++) {
                    AppendChunk($"i00{i}",32);
                    FileWriter.Write(IndexZeroData,0,32);
                }

                //Dictation specific chunks
                zeroData=new byte[50];
                AppendZeroedChunk("lang",8);
                AppendZeroedChunk("dvid",8);
                AppendZeroedChunk("dvna",16);
                AppendZeroedChunk("auto",16);
                AppendZeroedChunk("coor",16);
                AppendZeroedChunk("prio",4);
                AppendZeroedChunk("labl",50);
                AppendChunk("pids",4);
                // Writes a 4-byte int, filling the 4-byte "pids" chunk exactly.
                FileWriter.Write(10);

                AppendChunk("time",20);
                // The format yields 19 characters plus a terminating null, matching the 20-byte
                // "time" chunk since the ASCII writer stores one byte per char.
                FileWriter.Write((DateTime.Now.ToString("yyyy\\.MM\\.dd\\ HH\\:mm\\:ss\0").ToCharArray()));
                AppendChunk("guid",38);
                // The "B" format gives 38 characters including braces, matching the 38-byte "guid"
                // chunk.
                FileWriter.Write((Guid.NewGuid().ToString("B").ToCharArray()));

                AppendZeroedChunk("akte",20);
            }

            //Data chunk, empty in a new wave file
            AppendChunk_Id(WaveFile.DataId,0);

            //Remember where the audio data begins
            this.DataPosition=this.Stream.Position;

            //Fill in the sizes left open above, so the file parses again before any audio is written
            this.UpdateHeader();
        }

        #region Playback

        /// <summary>Gets the length of the audio data in bytes</summary>
        public override long Length => this.Stream.Length - this.DataPosition;

        /// <summary>Gets the format of the audio data</summary>
        public override WaveFormat WaveFormat {get;}

        /// <summary>
        /// Gets or sets the point in the audio data from which new data is read or written, limited to the data's <see cref="Length"/> and aligned down to the <see cref="WaveFormat.BlockAlign"/>.
        /// </summary>
        public override long Position {
            get => this._Position;
            set {
                // Clamped to 0..Length and rounded down to a whole block, e.g. 1003 with
                // BlockAlign 4 becomes 1000.
                value=Math.Max(Math.Min(value,this.Length),0);
                this._Position=value-(value%this.WaveFormat.BlockAlign);
            }
        }

        /// <summary>
        /// Writes the data at the current <see cref="Position"/>.
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="count"/> is not divisible by <see cref="WaveFile.WaveFormat"/>'s <see cref="WaveFormat.BlockAlign"/></exception>
        /// <exception cref="ArgumentNullException"><paramref name="buffer"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="count"/> is negative</exception>
        public override void Write(byte[] buffer,int offset,int count) {
            //Verify the request
            if(count%this.WaveFormat.BlockAlign!=0)
                throw new ArgumentException($"{nameof(count)} must be a multiple of block align ({this.WaveFormat.BlockAlign}).");

            // The stream is shared between writes, reads and chunk edits, all of which move its
            // position, so each holds this lock.
            lock(this.Stream) {
                //See if more sample data will be added to this file and update file size accordingly after this
                long PreviousLength=this.Stream.Length;

                //Write the requested data
                this.Stream.Position=this.Position + this.DataPosition;
                this.Stream.Write(buffer,offset,count);
                this.Position=this.Position+count;
                // Flushing makes Stream.Length reflect the write before it is compared to the
                // earlier length.
                this.Stream.Flush();

                //Update the header if the file has changed its length - the flush is to make sure the write is picked up
                if(this.Stream.Length!=PreviousLength)
                    this.UpdateHeader();
            }
        }

        /// <summary>
        /// Reads data from the current <see cref="Position"/>.
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="count"/> is not divisible by <see cref="WaveFormat.BlockAlign"/></exception>
        public override int Read(byte[] buffer,int offset,int count) {
            //Check if the request has valid parameters
            if(count%this.WaveFormat.BlockAlign!=0)
                throw new ArgumentException($"{nameof(count)} must be a multiple of block align ({this.WaveFormat.BlockAlign}).");

            lock(this.Stream) {
                //Move to the requested/stored position and read the requested data
                this.Stream.Position=this.Position + this.DataPosition;
                // May return fewer bytes than asked at the end of data; Position advances only by
                // what was read.
                int Size=this.Stream.Read(buffer,offset,count);

                this.Position=this.Position+Size;

                return Size; //Return the actual number of bytes read by the stream
            }
        }

        #endregion

        /// <summary>
        /// Seeks the chunk file with the given tag and reads the chunk data found there
        /// </summary>
        /// <param name="tag">The wave file chunk tag for which to read data; a string that when trimmed doesn't contain control and non-ASCII characters, and consists of at most four characters</param>
        /// <returns>Binary data of the chunk found by the tag; null if the file doesn't contain the chunk; empty if the chunk contains no data</returns>
        /// <exception cref="ArgumentNullException"><paramref name="tag"/> is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">The argument <paramref name="tag"/> is longer than four characters or contains invalid characters when trimmed</exception>
        /// <exception cref="SoundException">The chunk in the file doesn't conform to the expected values, or couldn't be read as much data as its header said it had</exception>
        /// <exception cref="IOException">The position in the wave file's stream could not be changed</exception>
        /// <exception cref="NotSupportedException">The stream has been disposed</exception>
        /// <exception cref="ObjectDisposedException">Based on <see cref="Stream.Seek(long,SeekOrigin)"/>; this wave file has been disposed of)</exception>
        public byte[] ReadChunkData(string tag) {
            uint id=Chunk.GetId(tag);
            // Chunks are found only through the dictionary built when opening or creating the
            // file.
            if(!this.ChunksById.TryGetValue(id,out Chunk chunk))
                return null; //not in this file

            lock(this.Stream) {
                // Validates the on-disk header against the stored chunk and leaves the stream at
                // the chunk's data.
                this.SeekToChunkData(chunk);

                // Allocation fails for chunks over the maximum array size, since DataSize is a
                // long.
                byte[] data=new byte[chunk.DataSize];
                int count=this.Stream.Read(data,0,data.Length);
                if(count!=chunk.DataSize)
                    throw new SoundException($"Internal error: Reading the chunk data (\"{tag}\", {chunk.DataPosition}–{chunk.DataPosition+chunk.DataSize}) from the wave file returned only {count} of {chunk.DataSize} bytes");

                return data;
            }
        }

        /// <summary>
        /// Seeks the chunk with the given tag and writes the provided data to the wave file, overwriting any existing data or inserting a new chunk if a chunk with the provided tag doesn't exist
        /// </summary>
        /// <param name="tag">The wave file chunk tag for which to write data; a string that when trimmed doesn't contain control and non-ASCII characters, and consists of at most four characters</param>
        /// <param name="newChunkDataSize">If a new chunk is inserted, the size that the chunk will specify in its header; data shorter than that is padded with zeroes. If zero, the length of <paramref name="data"/> is used</param>
        /// <exception cref="ArgumentNullException"><paramref name="tag"/> is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">The argument <paramref name="tag"/> is longer than four characters or contains invalid characters when trimmed</exception>
        /// <exception cref="SoundException">The chunk in the file doesn't conform to the expected values, or couldn't be written as much data as its header said it has</exception>
        /// <exception cref="IOException">The position in the wave file's stream could not be changed</exception>
        /// <exception cref="NotSupportedException">The stream has been disposed</exception>
        /// <exception cref="ObjectDisposedException">Based on <see cref="Stream.Seek(long,SeekOrigin)"/>; this wave file has been disposed of)</exception>
        public void WriteChunkData(string tag,byte[] data,uint newChunkDataSize=0) {
            uint id=Chunk.GetId(tag);

            lock(this.Stream) {
                if(this.ChunksById.TryGetValue(id,out Chunk chunkForUpdate)) {
                    this.SeekToChunkData(chunkForUpdate);

                    //If the data is shorter than the chunk, fill the rest with zeroes
                    long paddingSize=chunkForUpdate.DataSize-data.Length;
                    // Existing chunks keep their size: longer data is truncated to DataSize,
                    // shorter data is zero-filled.
                    if(paddingSize<=0)
                        this.Stream.Write(data,0,(int)chunkForUpdate.DataSize);
                    else {
                        if(paddingSize>int.MaxValue)
                            throw new SoundException($"Error: The chunk data size (\"{chunkForUpdate.Tag}\", {chunkForUpdate.DataSize}) is greater than {int.MaxValue}");

                        this.FileWriter.Write(data);
                        this.FileWriter.Write(new byte[(int)paddingSize]);
                    }
                } else {
                    Chunk PreviousChunk;
                    long TagPosition;

                    // New chunks are inserted just before the data chunk, so the audio stays last
                    // and can keep growing.
                    if(this.ChunksById.TryGetValue(WaveFile.DataId,out chunkForUpdate)) {
                        this.SeekToChunkData(chunkForUpdate);
                        TagPosition=chunkForUpdate.TagPosition;
                    } else {
                        if(this.ChunksById.Count==0)
                            throw new SoundException("Error: The file does not contain any chunks yet.");

                        PreviousChunk=null;
                        // Without a data chunk, the chunk with the highest tag position is treated
                        // as last and the new chunk goes right after it.
                        foreach(var Chunk in ChunksById.Values)
                            if(Chunk.TagPosition>(PreviousChunk?.TagPosition??0))
                                PreviousChunk=Chunk;

                        this.SeekToChunkData(PreviousChunk);
                        TagPosition=PreviousChunk.TagPosition+PreviousChunk.ChunkSize;
                    }

                    //Create a temporary copy of the rest of the file to copy from and back in order to create empty space
                    using(var TemporaryCopy=new FileStream(Path.GetTempFileName(),FileMode.Open,FileAccess.ReadWrite,FileShare.None,4096,FileOptions.DeleteOnClose)) {
                        this.Stream.Position=TagPosition;
                        this.Stream.CopyTo(TemporaryCopy);

                        this.Stream.Position=TagPosition;
                        TemporaryCopy.Position=0;

                        //Insert the requested chunk
                        if(newChunkDataSize==0)
                            newChunkDataSize=(uint)data.Length;

                        this.FileWriter.Write(id);
                        this.FileWriter.Write(newChunkDataSize);
                        if(newChunkDataSize>0) {
                            // Data longer than the declared size is truncated; shorter data is
                            // padded with zeroes plus the pad byte for odd sizes.
                            long DataPadding=newChunkDataSize-data.Length;
                            if(DataPadding<=0) {
                                this.Stream.Write(data,0,(int)newChunkDataSize);
                                if((newChunkDataSize & 1)!=0)
                                    this.FileWriter.Write((byte)0);
                            }
                            else {
                                if(DataPadding>int.MaxValue)
                                    throw new SoundException($"Error: The chunk data size (\"{tag}\", {newChunkDataSize}) is greater than {int.MaxValue}");

                                this.FileWriter.Write(data);
                                this.FileWriter.Write(new byte[DataPadding + (newChunkDataSize & 1)]);
                            }
                        }

                        TemporaryCopy.CopyTo(this.Stream);

                        // E.g. a 5-byte chunk adds 5 + 8 + 1 = 14 bytes to everything at or after
                        // the insert position.
                        uint AddedSize=newChunkDataSize+8+(newChunkDataSize & 1); //As chunk headers take an additional eight bytes and data might need a pad byte at the end

                        //Some chunks may be stored after the added chunk, and would be unable to find their data in their original positions without updating the offsets
                        if(this.FactFrameCountPosition>=TagPosition)
                            this.FactFrameCountPosition+=AddedSize;
                        // DataPosition must move with the data chunk, since Write, Read and Length
                        // compute from it.
                        if(this.DataPosition>=TagPosition)
                            this.DataPosition+=AddedSize;
                        foreach(var AfterChunk in this.ChunksById.Values)
                            if(AfterChunk.TagPosition>=TagPosition)
                                AfterChunk.TagPosition+=AddedSize;

                        //Add the added chunk to the dictionary
                        this.ChunksById.Add(id,new Chunk(TagPosition,id,newChunkDataSize));

                        // The RIFF size must grow by the inserted bytes; the data and fact values
                        // are rewritten too.
                        this.UpdateHeader();
                    }
                }
            }
        }

        /// <summary>Seeks the tag of the chunk and verifies that the header matches the provided chunk information</summary>
        /// <exception cref="ArgumentNullException"><paramref name="chunk"/> is null</exception>
        /// <exception cref="IOException">The position in the wave file's stream could not be changed</exception>
        /// <exception cref="NotSupportedException">The stream has been disposed</exception>
        /// <exception cref="ObjectDisposedException">Base stream has been disposed of</exception>
        /// <exception cref="SoundException">The chunk in the file doesn't conform to the expected values, or couldn't be read as much data as its header said it has</exception>
        private void SeekToChunkData(Chunk chunk) {
            // The end check runs before seeking so an out-of-range chunk is reported instead of
            // read short.
            long ChunkEnd=chunk.DataPosition + chunk.DataSize;

            long StreamEnd=this.Stream.Length;
            if(ChunkEnd>StreamEnd)
                throw new SoundException($"Internal error: The expected location of the chunk (\"{chunk.Tag}\", {chunk.TagPosition}–{ChunkEnd}) does not fall within the wave file (size {StreamEnd})");

            this.Stream.Position=chunk.TagPosition;

            //Validate header info
            byte[] ChunkHeader=new byte[8];
            int HeaderSize=this.Stream.Read(ChunkHeader,0,8);
            if(HeaderSize<8)
                throw new SoundException($"Internal error: Reading the chunk header (\"{chunk.Tag}\", {chunk.TagPosition}–{chunk.DataPosition}) from the wave file returned only {HeaderSize} of 8 bytes");

            uint TagValue=BitConverter.ToUInt32(ChunkHeader,0);
            // A mismatch means the in-memory positions no longer match the file, e.g. after bytes
            // were inserted without shifting offsets.
            if(TagValue!=chunk.Id)
                throw new SoundException($"Internal error: The chunk tag (\"{chunk.Tag}\"/{chunk.Id:X}) does not match the data found in the wave file at the expected location of the chunk ({chunk.TagPosition}: {TagValue:X})");

            uint DataSize=BitConverter.ToUInt32(ChunkHeader,4);
            if(DataSize!=chunk.DataSize)
                throw new SoundException($"Internal error: The chunk data size (\"{chunk.Tag}\", {chunk.DataSize}) does not match the value found in the wave file ({chunk.TagPosition}: {DataSize})");
        }

        /// <summary>
        /// Updates the data and fact chunk headers to match the current <see cref="Stream"/> length
        /// </summary>
        private void UpdateHeader() {
            var Length=this.Stream.Length;

            //Save the new data length
            uint dataChunkSize = (uint)(Length - DataPosition);
            // The data chunk's size field sits just before its data, so it is 4 bytes before
            // DataPosition.
            this.WriteAt(this.DataPosition - 4,dataChunkSize);
            // The dictionary copy must match the file so SeekToChunkData's size check still passes
            // for the data chunk.
            if(ChunksById.TryGetValue(DataId,out Chunk DataChunk))
                DataChunk.DataSize=dataChunkSize;

            //Save the fact length
            if(this.FactFrameCountPosition!=0)
                this.WriteAt(this.FactFrameCountPosition,(uint)(dataChunkSize/this.WaveFormat.BlockAlign));

            //Save file length
            this.WriteAt(4,(uint)(Length-8));
            this.Stream.Flush();
        }

        /// <summary>Seeks the stream to a position and writes at the position the provided unsigned 32-bit integer</summary>
        private void WriteAt(long position,uint value) {
            this.Stream.Position=position;
            this.FileWriter.Write(value);
        }

        #region Overrides

        /// <summary>Closes the stream of the instance (current data is saved at write or update time anyway)</summary>
        protected override void Dispose(bool disposing) {
            // The stream is set to null so FilePath returns null after disposal.
            if(disposing) {
                this.Stream?.Dispose();
                this.Stream=null;
            }
        }

        #endregion
    }
}
