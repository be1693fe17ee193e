// Added: copies a source stream block by block to a block writer. A seekable source is read over several streams
// at once, each taking its own run of blocks; an empty source still makes one (empty) block, so that the target is made.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Framework.IO.BlockCopy
{
    public sealed class BlockInfo
    {
        public long Position { get; set; }
        public int Length { get; set; }
    }

    public sealed class BlockCopierParameters
    {
        public long TotalSize { get; set; }
        public int BlockSize { get; set; }
        public Func<CancellationToken, Task<Stream>> OpenSourceStream { get; set; }
        public bool SourceStreamSupportsSeek { get; set; }
        /// <summary>Writes one block: (source stream index, data, block, cancellation).</summary>
        public Func<int, byte[], BlockInfo, CancellationToken, Task> WriteBlock { get; set; }
        public Func<Task> OnCompleted { get; set; }
    }

    public sealed class BlockCopier
    {
        const int MaxStreamCount = 4;
        readonly BlockCopierParameters p;

        public BlockCopier(BlockCopierParameters parameters) => p = parameters;

        public async Task Copy(CancellationToken cancellationToken)
        {
            var blockCount = (p.TotalSize + p.BlockSize - 1) / p.BlockSize;
            if (blockCount == 0)
                await p.WriteBlock(0, new byte[0], new BlockInfo(), cancellationToken).ConfigureAwait(false);
            else
            {
                var streamCount = p.SourceStreamSupportsSeek ? (int)Math.Min(MaxStreamCount, blockCount) : 1;
                var perStream = (blockCount + streamCount - 1) / streamCount;
                await Task.WhenAll(Enumerable.Range(0, streamCount).Select(i =>
                    CopyBlocks(i, i * perStream, Math.Min(blockCount, (i + 1) * perStream), cancellationToken))).ConfigureAwait(false);
            }
            await p.OnCompleted().ConfigureAwait(false);
        }

        async Task CopyBlocks(int streamIndex, long firstBlock, long endBlock, CancellationToken cancellationToken)
        {
            using (var source = await p.OpenSourceStream(cancellationToken).ConfigureAwait(false))
            {
                if (firstBlock > 0)
                    source.Seek(firstBlock * p.BlockSize, SeekOrigin.Begin);
                for (var block = firstBlock; block < endBlock; block++)
                {
                    var position = block * p.BlockSize;
                    var buffer = new byte[(int)Math.Min(p.BlockSize, p.TotalSize - position)];
                    for (int read = 0, n; read < buffer.Length; read += n)
                        if ((n = await source.ReadAsync(buffer, read, buffer.Length - read, cancellationToken).ConfigureAwait(false)) == 0)
                            throw new EndOfStreamException();
                    await p.WriteBlock(streamIndex, buffer, new BlockInfo { Position = position, Length = buffer.Length }, cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }
}
