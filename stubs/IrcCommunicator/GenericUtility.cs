// Stand-in for the GenericUtility helpers shipped with the IrcCommunicator library: a stream that reads several
// streams one after another, and the info message (written to the trace listeners).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GenericUtility
{
    public static class InfoMessage
    {
        public static void CreateMessage(string title, string message)
        {
            Trace.WriteLine(title + ": " + message);
        }
    }

    /// <summary>Reads the given streams in order as one stream; disposing it disposes them all.</summary>
    public class StreamChain : Stream
    {
        private readonly Stream[] _streams;
        private int _current;
        private long _position;

        public StreamChain(Stream[] streams)
        {
            _streams = streams;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => _streams.Sum(s => s.Length);
        public override long Position { get => _position; set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            while (_current < _streams.Length)
            {
                int n = _streams[_current].Read(buffer, offset, count);
                if (n > 0)
                {
                    _position += n;
                    return n;
                }
                _current++;
            }
            return 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                foreach (var s in _streams)
                    s.Dispose();
            base.Dispose(disposing);
        }

        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
