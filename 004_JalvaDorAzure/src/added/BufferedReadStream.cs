// Missing from the first commit: the read stream the Azure providers return from OpenFileForReadingAsync, written
// from their calls. It reads a remote file of a known length block by block (ReadSizeInBytes at a time) through
// the callback, which downloads a range into a stream; seeking moves to another block. Internal to JalvaDor.Azure.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Framework.IO
{
    sealed class BufferedReadStreamParameters
    {
        public long Length { get; set; }
        public int ReadSizeInBytes { get; set; }
        /// <summary>Downloads <c>count</c> bytes starting at <c>start</c> into the given stream.</summary>
        public Func<Stream, long, int, CancellationToken, Task> ReadToStreamCallback { get; set; }
    }

    sealed class BufferedReadStream : Stream
    {
        readonly BufferedReadStreamParameters parameters;
        byte[] block = new byte[0];
        long blockStart, position;

        public BufferedReadStream(BufferedReadStreamParameters parameters) => this.parameters = parameters;

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => false;
        public override long Length => parameters.Length;
        public override long Position { get => position; set => position = value; }

        public override int Read(byte[] buffer, int offset, int count) =>
            ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            if (position >= Length || count == 0)
                return 0;
            if (position < blockStart || position >= blockStart + block.Length)
            {
                int size = (int)Math.Min(parameters.ReadSizeInBytes, Length - position);
                var ms = new MemoryStream(size);
                await parameters.ReadToStreamCallback(ms, position, size, cancellationToken).ConfigureAwait(false);
                block = ms.ToArray();
                blockStart = position;
                if (block.Length == 0)
                    throw new EndOfStreamException();
            }
            int n = (int)Math.Min(count, blockStart + block.Length - position);
            Buffer.BlockCopy(block, (int)(position - blockStart), buffer, offset, n);
            position += n;
            return n;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin: position = offset; break;
                case SeekOrigin.Current: position += offset; break;
                default: position = Length + offset; break;
            }
            return position;
        }

        public override void Flush() { }
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }

    static class PathEx
    {
        /// <summary>The extension of a file name or path (with its dot), without checking for invalid path characters.</summary>
        public static string GetExtensionNoChecks(string path)
        {
            if (path == null)
                return null;
            for (int i = path.Length - 1; i >= 0; i--)
            {
                char c = path[i];
                if (c == '.')
                    return i == path.Length - 1 ? string.Empty : path.Substring(i);
                if (c == '/' || c == '\\')
                    break;
            }
            return string.Empty;
        }
    }
}
