// Missing from the first commit: written from its callers (the storage providers read a remote file in ranged blocks).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Framework.IO
{
    /// <summary>What a <see cref="BufferedReadStream"/> reads: the length, the block size and the call that reads one block.</summary>
    public sealed class BufferedReadStreamParameters
    {
        public long Length { get; set; }

        public int ReadSizeInBytes { get; set; }

        /// <summary>Writes <c>count</c> bytes from <c>offset</c> of the source into the stream.</summary>
        public Func<Stream, long, int, CancellationToken, Task> ReadToStreamCallback { get; set; }
    }

    /// <summary>A read-only, seekable stream over a remote file, read one block at a time.</summary>
    public sealed class BufferedReadStream : Stream
    {
        private readonly BufferedReadStreamParameters parameters;
        private byte[] block = new byte[0];
        private long blockStart;
        private long position;

        public BufferedReadStream(BufferedReadStreamParameters parameters)
        {
            this.parameters = parameters;
        }

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => false;
        public override long Length => parameters.Length;

        public override long Position
        {
            get => position;
            set => position = value;
        }

        public override int Read(byte[] buffer, int offset, int count) => ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            if (position >= Length || count == 0)
                return 0;

            if (position < blockStart || position >= blockStart + block.Length)
            {
                var size = (int)Math.Min(parameters.ReadSizeInBytes, Length - position);
                using (var target = new MemoryStream(size))
                {
                    await parameters.ReadToStreamCallback(target, position, size, cancellationToken).ConfigureAwait(false);
                    block = target.ToArray();
                }
                blockStart = position;
                if (block.Length == 0)
                    return 0;
            }

            var read = (int)Math.Min(count, blockStart + block.Length - position);
            Buffer.BlockCopy(block, (int)(position - blockStart), buffer, offset, read);
            position += read;
            return read;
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

        public override void Flush()
        {
        }

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
