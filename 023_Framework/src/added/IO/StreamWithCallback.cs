// Added: the stream wrapper the storage agents (FTP, Google) read their uploads through, lost from the first commit:
// it hands reads and writes on to the inner stream and reports each read (buffer, offset, count, bytes read) to
// ReadCallback, for the progress of a transfer. ownsStream: the inner stream is disposed with it.
using System;
using System.IO;

namespace JalvaDor.Framework.IO
{
    public class StreamWithCallback : Stream
    {
        readonly Stream inner;
        readonly bool ownsStream;

        public StreamWithCallback(Stream inner, bool ownsStream)
        {
            this.inner = inner ?? throw new ArgumentNullException(nameof(inner));
            this.ownsStream = ownsStream;
        }

        public Action<byte[], int, int, int> ReadCallback { get; set; }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = inner.Read(buffer, offset, count);
            ReadCallback?.Invoke(buffer, offset, count, read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);
        public override bool CanRead => inner.CanRead;
        public override bool CanSeek => inner.CanSeek;
        public override bool CanWrite => inner.CanWrite;
        public override long Length => inner.Length;
        public override long Position { get => inner.Position; set => inner.Position = value; }
        public override void Flush() => inner.Flush();
        public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);
        public override void SetLength(long value) => inner.SetLength(value);

        protected override void Dispose(bool disposing)
        {
            if (disposing && ownsStream)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
