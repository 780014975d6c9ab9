using System;
using System.IO;

namespace RalviDor.EmailClient
{
    /// <summary>Read-only pass-through over another stream; the base of the wrappers below.</summary>
    public abstract class ReadThroughStream : Stream
    {
        protected ReadThroughStream(Stream inner)
        {
            Inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        protected Stream Inner { get; }

        public override bool CanRead => Inner.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => Inner.Length;
        public override long Position { get { return Inner.Position; } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override int Read(byte[] buffer, int offset, int count) => Inner.Read(buffer, offset, count);
    }

    /// <summary>A view that reads from a stream it does not own: disposing the view leaves the stream open.</summary>
    public class StreamView : ReadThroughStream
    {
        public StreamView(Stream inner) : base(inner) { }
    }

    public class CountChangedEventArgs : EventArgs
    {
        public CountChangedEventArgs(long newCount) { NewCount = newCount; }
        public long NewCount { get; }
    }

    /// <summary>Counts the bytes read and reports the running count after each read; disposing it disposes the inner stream.</summary>
    public class CountingStream : ReadThroughStream
    {
        private readonly EventHandler<CountChangedEventArgs> countChanged;

        public CountingStream(Stream inner, EventHandler<CountChangedEventArgs> countChanged) : base(inner)
        {
            this.countChanged = countChanged;
        }

        public long Count { get; private set; }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = Inner.Read(buffer, offset, count);
            Count += read;
            countChanged?.Invoke(this, new CountChangedEventArgs(Count));
            return read;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Writes every byte read from the source into the copy as well; disposing it disposes the source, not the copy.</summary>
    public class CopyingStream : ReadThroughStream
    {
        private readonly Stream copy;

        public CopyingStream(Stream source, Stream copy) : base(source)
        {
            this.copy = copy ?? throw new ArgumentNullException(nameof(copy));
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = Inner.Read(buffer, offset, count);
            copy.Write(buffer, offset, read);
            return read;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
