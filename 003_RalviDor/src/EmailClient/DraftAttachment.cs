using System;
using System.CodeDom;
using System.Linq;
using System.Threading;
using System.IO;

namespace RalviDor.EmailClient
{
    /// <summary>
    /// Represents an attachment to a <see cref="DraftMessage"/>.
    /// </summary>
    public abstract class DraftAttachment : IFileInfo, IDisposable
    {
        /// <summary>
        /// Name of the attachment.
        /// </summary>
        /// <remarks>
        /// Playing with that doesn't appear to yield anything, unlike <see cref="FilePath"/>, <see cref="FileName"/> or
        /// <see cref="ContentId"/>.
        /// </remarks>
        public string Name { get; set; }

        /// <summary>
        /// Starts empty rather than null, but Extension is only set by the FileName setter, so it
        /// remains null until FileName is assigned.
        /// </summary>
        private string _fileName = String.Empty;

        /// <summary>
        /// The "file name" of the attachment - i.e. the string after the last path separator, and including the
        /// extension.
        /// </summary>
        /// <remarks>
        /// For attachments coming from a file, these will be the name of the file itself. From a stream, it is either
        /// the name of the underlying <see cref="FileStream"/> (if any), or whatever you specify.
        /// </remarks>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                // Recomputed on every assignment, including through DisplayName. Extension has no
                // other setter, so it always matches the current FileName.
                Extension = MathD.GetExtension(_fileName);
            }
        }

        /// <summary>
        /// The name of the attachment as shown in the client UI. The same as <see cref="FileName"/>.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return FileName;
            }
            set
            {
                FileName = value;
            }
        }

        /// <summary>
        /// The extension of the attachment's name <em>including</em> the leading dot.
        /// </summary>
        public string Extension { get; private set; }

        /// <summary>
        /// The path of the attachment's file, if it is backed by a file, or <c>null</c> otherwise.
        /// Returning empty string is allowed, but discouraged.
        /// </summary>
        public virtual string FilePath
        {
            get { return null; }
            protected set { }
        }


        /// <summary>
        /// The size of the attachment in bytes, or <c>null</c> if unknown.
        /// </summary>
        /// <remarks>
        /// The setter is made public for consistency and usefulness.
        /// </remarks>
        public Nullable<long> Size { get; set; }

        /// <summary>
        /// The attachment's creation date, or <c>null</c> if unknown or unavailable.
        /// </summary>
        public Nullable<DateTime> CreationDate { get; set; }

        /// <summary>
        /// The attachment's modification date, or <c>null</c> if unknown or unavailable.
        /// </summary>
        public Nullable<DateTime> ModificationDate { get; set; }

        /// <summary>
        /// The attachment's read date, or <c>null</c> if unknown or unavailable.
        /// </summary>
        public Nullable<DateTime> ReadDate { get; set; }

        /// <summary>
        /// The attachment's content ID if it should be embedded, or <c>null</c> if it should not.
        /// </summary>
        /// <remarks>
        /// Only use content IDs of format <c>ident@fqdn</c>.
        /// </remarks>
        public string ContentId { get; set; }

        /// <summary>
        /// The MIME media type of the attachment's data, e.g. <c>image/jpeg</c> or <c>text/plain</c>.
        /// </summary>
        public string MediaType { get; set; } = MediaTypes.Default;

        /// <inheritdoc/>
        public virtual void Dispose() { }

        /// <summary>
        /// Gets the attachment data as stream.
        /// </summary>
        /// <returns>A readable stream; its position does not matter and is not reset before/after reading!</returns>
        public Stream GetDataStream()
        {
            Stream stream = SupplyDataStream();

            // Any Size value, including -1, counts as known, and the stream is returned
            // unmeasured. Only a null Size gets filled in, either here or while reading.
            return Size.HasValue ? stream : _CreateDataStream(stream);
        }

        private Stream _CreateDataStream(Stream stream)
        {
            if (stream.CanSeek)
            {
                // Length or Position can still throw on a stream that reports CanSeek; the size
                // then falls back to being counted while reading.
                try
                {
                    // Counts from the current position because reading starts there: Length 1000
                    // at Position 200 gives Size 800.
                    Size = stream.Length - stream.Position;
                    return stream;
                }
                catch { }
            }
            
            // Size stays null until the returned stream is read. The callback overwrites it with
            // the running count, so it is only complete once the data has been read to the end.
            return new CountingStream(stream, (s, e) => { Size = e.NewCount; });
        }

        /// <summary>
        /// Supplies a fresh stream to access the attachment data. Only called from <see cref="GetDataStream"/>.
        /// </summary>
        protected abstract Stream SupplyDataStream();

        /// <summary>
        /// Performs additional cleanup tasks after sending.
        /// </summary>
        public abstract void CleanUpAfterSending();


        /// <inheritdoc/>
        public override string ToString()
        {
            // DisplayName returns FileName, which starts empty, so "No Name" appears only after
            // FileName was set to null.
            return (DisplayName ?? Name ?? "No Name") + ", " + (FilePath ?? "No FilePath") + ", " +
                (ContentId ?? "No Content ID");
        }

        public virtual void WriteIfNecessary() { }

        /// <summary>
        /// Holds common (known) media types.
        /// </summary>
        public static class MediaTypes
        {
            /// <summary>
            /// The default value for the media type: <c>application/octet-stream</c> (binary data).
            /// </summary>
            public const string Default = "application/octet-stream";
            public const string JpegImage = "image/jpeg";
            public const string GifImage = "image/gif";
            public const string PngImage = "image/png";
            public const string BmpImage = "image/bmp";
            public const string EmlMessage = "message/rfc822";
            public const string PlainText = "text/plain";
            public const string HtmlText = "text/html";
        }

        /// <summary>
        /// Represents an attachment based on a file.
        /// </summary>
        public class FromFile : DraftAttachment, IEquatable<FromFile>
        {
            private string _filePath;
            /// <summary>
            /// The file to attach as attachment.
            /// </summary>
            public override string FilePath
            {
                get { return _filePath; }
                protected set { _filePath = value; }
            }

            /// <summary>
            /// When, if ever, to delete <see cref="FilePath"/>.
            /// </summary>
            public CleanupTime DeleteFile { get; set; }

            private Properties _SetWhenSending;
            /// <summary>
            /// Tells <see cref="FromFile"/> which properties to request from the file system when the message is sent
            /// just before the attachment data is accessed.
            /// </summary>
            /// <remarks>
            /// Even if <see cref="Properties.Size"/> is not selected, it will still be retrieved automatically, but
            /// only after the attachment data has been accessed. As for the rest, they will remain at their original
            /// values.
            /// </remarks>
            public Properties SetWhenSending
            {
                // Size is reported as requested whenever Size is null, so the getter shows what
                // the next send will measure rather than what was last assigned.
                get { return Size == null ? _SetWhenSending | Properties.Size : _SetWhenSending; }
                set
                {
                    // Size is never kept in the stored flags; a null Size is what makes
                    // GetDataStream measure it. Requesting Size clears it. Not requesting it turns
                    // an unknown Size into -1, so measuring is skipped, while a known Size is
                    // kept. Example: assigning Size|CreationDate stores CreationDate and nulls
                    // Size, and the getter then reports CreationDate|Size again.
                    _SetWhenSending = value & ~Properties.Size;
                    if (value.HasFlag(Properties.Size))
                        Size = null;
                    else if (Size == null)
                        Size = -1;
                }
            }

            #region Constructors
            /// <summary>
            /// Creates a <see cref="FromFile"/> instance.
            /// </summary>
            /// <param name="filePath">Path to the file to attach. Cannot be supplied later.</param>
            /// <param name="contentId">The message part ID to make the attachment embedded as inline content.</param>
            /// <param name="mediaType">The MIME media type of the file. Usually <c>null</c> to auto-detect.</param>
            public FromFile(string filePath, string contentId = null, string mediaType = null)
                : this(filePath, default(Properties), CleanupTime.Never, contentId, mediaType)
            { }

            /// <summary>
            /// Creates a <see cref="FromFile"/> instance.
            /// </summary>
            /// <param name="filePath">Path to the file to attach. Cannot be supplied later.</param>
            /// <param name="setWhenSending">The file system properties to obtain when sending the message.</param>
            /// <param name="contentId">The message part ID to make the attachment embedded as inline content.</param>
            /// <param name="mediaType">The MIME media type of the file. Usually <c>null</c> to auto-detect.</param>
            public FromFile(string filePath, Properties setWhenSending, string contentId = null, string mediaType = null)
                : this(filePath, setWhenSending, CleanupTime.Never, contentId, mediaType)
            { }

            /// <summary>
            /// Creates a <see cref="FromFile"/> instance.
            /// </summary>
            /// <param name="filePath">Path to the file to attach. Cannot be supplied later.</param>
            /// <param name="delete">When, if ever, to attempt removal of the file.</param>
            /// <param name="contentId">The message part ID to make the attachment embedded as inline content.</param>
            /// <param name="mediaType">The MIME media type of the file. Usually <c>null</c> to auto-detect.</param>
            public FromFile(string filePath, CleanupTime delete, string contentId = null, string mediaType = null)
                : this(filePath, default(Properties), delete, contentId, mediaType)
            { }

            /// <summary>
            /// Creates a <see cref="FromFile"/> instance.
            /// </summary>
            /// <param name="filePath">Path to the file to attach. Cannot be supplied later.</param>
            /// <param name="setWhenSending">The file system properties to obtain when sending the message.</param>
            /// <param name="delete">When, if ever, to attempt removal of the file.</param>
            /// <param name="contentId">The message part ID to make the attachment embedded as inline content.</param>
            /// <param name="mediaType">The MIME media type of the file. Usually <c>null</c> to auto-detect.</param>
            public FromFile(string filePath, Properties setWhenSending, CleanupTime delete,
                string contentId = null, string mediaType = null)
            {
                FilePath = filePath;
                SetWhenSending = setWhenSending;
                DeleteFile = delete;
                // FileName must be assigned before the media type switch, because its setter is
                // what computes Extension. For a null path, Path.GetFileName returns null.
                FileName = Name = Path.GetFileName(filePath);
                ContentId = contentId;
                // An explicit media type always wins over detection. Detection compares the
                // lowercased extension, so ".JPG" maps like ".jpg". Any extension not listed, or
                // none at all, keeps MediaTypes.Default.
                if (mediaType != null)
                    MediaType = mediaType;
                else switch (Extension?.ToLowerInvariant())
                {
                    case ".jpg": case ".jpeg": MediaType = MediaTypes.JpegImage; break;
                    case ".gif": MediaType = MediaTypes.GifImage; break;
                    case ".png": MediaType = MediaTypes.PngImage; break;
                    case ".bmp": MediaType = MediaTypes.BmpImage; break;
                    case ".eml": MediaType = MediaTypes.EmlMessage; break;
                    case ".txt": MediaType = MediaTypes.PlainText; break;
                    case ".html": MediaType = MediaTypes.HtmlText; break;
                }
            }
            #endregion

            public override void Dispose()
            {
                CleanUp(CleanupTime.WhenDisposing);
            }

            public override void CleanUpAfterSending()
            {
                CleanUp(CleanupTime.AfterSending);
            }

            protected override Stream SupplyDataStream()
            {
                // Size is stripped from _SetWhenSending, so default here means no dates were
                // requested and FileInfo can be skipped. The dates are read just before opening,
                // so they describe the file at send time.
                if (_SetWhenSending == default)
                    return File.OpenRead(FilePath);

                FileInfo info = new FileInfo(FilePath);
                if (_SetWhenSending.HasFlag(Properties.CreationDate))
                    CreationDate = info.CreationTime;
                if (_SetWhenSending.HasFlag(Properties.ModificationDate))
                    ModificationDate = info.LastWriteTime;
                if (_SetWhenSending.HasFlag(Properties.ReadDate))
                    ReadDate = info.LastAccessTime;

                return info.OpenRead();
            }

            private void CleanUp(CleanupTime occasion)
            {
                // CleanUp is only called with WhenDisposing or AfterSending, so Never never
                // deletes. A file set for AfterSending is not deleted again on Dispose, and the
                // reverse also holds.
                if (DeleteFile == occasion)
                    File.Delete(FilePath);
            }

            public bool Equals(FromFile other)
            {
                // Two attachments are equal when their paths match ignoring case, whatever their
                // other settings. GetHashCode uses the same comparer, so hash-based sets agree
                // with Equals.
                return !ReferenceEquals(other, null) && string.Equals(FilePath, other.FilePath, StringComparison.OrdinalIgnoreCase);
            }
            public override bool Equals(object obj)
            {
                return obj is FromFile file && Equals(file);
            }
            public override int GetHashCode()
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(FilePath);
            }
            public static bool operator ==(FromFile a, FromFile b)
            {
                // Null-safe: two nulls are equal, and a null left operand never calls Equals.
                return !ReferenceEquals(a, null) ? a.Equals(b) : ReferenceEquals(b, null);
            }
            public static bool operator !=(FromFile a, FromFile b)
            {
                return !(a == b);
            }
        }

        /// <summary>
        /// Represents an attachment based on a stream.
        /// </summary>
        public class FromStream : DraftAttachment
        {
            private Stream RecordedData;

            /// <summary>
            /// The stream from which to read the attachment.
            /// </summary>
            /// <remarks>
            /// The position will <em>not</em> be reset automatically!
            /// </remarks>
            public Stream Stream { get; }

            /// <summary>
            /// When to dispose <see cref="Stream"/>.
            /// </summary>
            public CleanupTime DisposeStream { get; set; }

            private readonly long StartPosition = -1;

            #region Constructors
            /// <summary>
            /// Creates a <see cref="FromStream"/> instance.
            /// </summary>
            /// <param name="stream">A readable <see cref="Stream"/> with the attachment data.</param>
            /// <param name="contentId">The message part ID to make the attachment embedded as inline content.</param>
            /// <param name="mediaType">The MIME media type of the file. Usually <c>null</c> to auto-detect.</param>
            public FromStream(Stream stream, string contentId = null, string mediaType = null)
                : this(stream, CleanupTime.Never, contentId, mediaType)
            { }

            /// <summary>
            /// Creates a <see cref="FromStream"/> instance.
            /// </summary>
            /// <param name="stream">A readable <see cref="Stream"/> with the attachment data.</param>
            /// <param name="dispose">When to dispose the <paramref name="stream"/>.</param>
            /// <param name="contentId">The message part ID to make the attachment embedded as inline content.</param>
            /// <param name="mediaType">The MIME media type of the file. Usually <c>null</c> to auto-detect.</param>
            public FromStream(Stream stream, CleanupTime dispose, string contentId = null, string mediaType = null)
            {
                if (!stream.CanRead)
                    throw new ArgumentOutOfRangeException(nameof(stream), "The stream must be readable.");

                Stream = stream;
                if (stream.CanSeek)
                {
                    // Position may throw even when CanSeek is true; StartPosition then stays -1
                    // and the data is recorded instead.
                    try { StartPosition = stream.Position; }
                    catch { }
                }
                DisposeStream = dispose;
                // Only a FileStream supplies a name. For any other stream, FileName stays empty
                // and Extension stays null until assigned. The catch covers names that
                // Path.GetFileName rejects. Unlike FromFile, no media type is detected from the
                // name.
                if (stream is FileStream fstream)
                    try { FileName = Name = Path.GetFileName(fstream.Name); }
                    catch { }
                ContentId = contentId;
                if (mediaType != null)
                    MediaType = mediaType;
            }
            #endregion

            public override void Dispose()
            {
                // The recorded copy is always released on Dispose, even when the source stream is
                // kept. Interlocked.Exchange hands the reference to one caller only, so the copy
                // is disposed once when Dispose and CleanUp overlap.
                Interlocked.Exchange(ref RecordedData, null)?.Dispose();
                CleanUp(CleanupTime.WhenDisposing);
            }

            public override void CleanUpAfterSending()
            {
                CleanUp(CleanupTime.AfterSending);
            }

            protected override Stream SupplyDataStream()
            {
                // StartPosition is -1 when the stream cannot seek, or when reading its Position
                // threw in the constructor; only then is recording used. A seekable stream is
                // rewound to its position at construction each time, e.g. 50, so repeated sends
                // read the same bytes.
                if (StartPosition >= 0)
                {
                    Stream.Position = StartPosition;
                    return new StreamView(Stream);
                }

                // Replays the recorded copy from its own start. The copy holds the bytes read on
                // the first pass, starting wherever the source was at that time.
                Stream data = RecordedData;
                if (data != null)
                {
                    data.Position = 0;
                    return new StreamView(data);
                }

                // First read of a non-seekable stream. The data passes through a CopyingStream
                // into RecordedData, which is assigned in the same expression, so the next call
                // takes the replay branch above. The source can only be consumed once, so any
                // later send depends on this copy.
                return new CopyingStream(new StreamView(Stream), RecordedData = new LumiSoft.Net.IO.MemoryStreamEx());
            }

            private void CleanUp(CleanupTime occasion)
            {
                // The caller's stream is disposed only on the chosen occasion. With Never it is
                // left open for the caller.
                if (DisposeStream == occasion)
                {
                    Stream.Dispose();
                    Interlocked.Exchange(ref RecordedData, null)?.Dispose();
                }
            }
        }

        /// <summary>
        /// Represents the occasion when a resource may/should be freed.
        /// </summary>
        public enum CleanupTime
        {
            /// <summary>
            /// Never is the zero value, so an unset CleanupTime means no cleanup.
            /// </summary>
            Never,
            WhenDisposing,
            AfterSending
        }

        /// <summary>
        /// Defines the file system properties <see cref="FromFile"/> can request when the message is sent, just before
        /// accessing the attachment's data.
        /// </summary>
        /// <remarks>
        /// After setting this, you can reset <see cref="DraftAttachment.Size"/> if you wish: changed and after sending,
        /// it is retrieved automatically regardless of having selected that property (though after accessing the data).
        /// Unset, it will always retain its previous value.
        /// </remarks>
        [Flags]
        public enum Properties
        {
            /// <summary>
            /// No extra properties are requested and the original ones are preserved.
            /// </summary>
            None = 0,
            /// <summary>
            /// Accepted in SetWhenSending but never stored as a flag there; it is expressed through
            /// Size being null.
            /// </summary>
            Size = 1 << 2,
            CreationDate = 1 << 3,
            ModificationDate = 1 << 4,
            ReadDate = 1 << 5
        }
    }
}
