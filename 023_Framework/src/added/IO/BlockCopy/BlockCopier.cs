// Added: copies a source stream block by block to a block writer. A seekable source is read over several streams
// at once, each taking its own run of blocks; an empty source still makes one (empty) block, so that the target is made.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Framework.IO.BlockCopy
{
    public sealed class BlockInfo
    {
        public long Position { get; set; }
        public int Length { get; set; }
        public int Index { get; set; }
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

        // The Azure uploads' form: with CreateHashProvider set, the source is read by one stream in order, each block
        // goes with its own hash (when ComputeBlockHash) and the completion gets the hash of the whole source.
        public Func<HashAlgorithm> CreateHashProvider { get; set; }
        public bool ComputeBlockHash { get; set; }
        /// <summary>Writes one block: (data, block hash, block, cancellation).</summary>
        public Func<byte[], byte[], BlockInfo, CancellationToken, Task> WriteHashedBlock { get; set; }
        public Func<byte[], Task> OnHashedCompleted { get; set; }
    }

    public sealed class BlockCopier
    {
        const int MaxStreamCount = 4;
        readonly BlockCopierParameters p;

        public BlockCopier(BlockCopierParameters parameters) => p = parameters;

        public async Task Copy(CancellationToken cancellationToken)
        {
            if (p.CreateHashProvider != null)
            {
                await CopyHashed(cancellationToken).ConfigureAwait(false);
                return;
            }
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
                    await p.WriteBlock(streamIndex, buffer, new BlockInfo { Position = position, Length = buffer.Length, Index = (int)block }, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        async Task CopyHashed(CancellationToken cancellationToken)
        {
            using (var whole = p.CreateHashProvider())
            using (var source = await p.OpenSourceStream(cancellationToken).ConfigureAwait(false))
            {
                var blockCount = Math.Max(1, (p.TotalSize + p.BlockSize - 1) / p.BlockSize);
                for (var block = 0; block < blockCount; block++)
                {
                    var position = block * (long)p.BlockSize;
                    var buffer = new byte[(int)Math.Max(0, Math.Min(p.BlockSize, p.TotalSize - position))];
                    for (int read = 0, n; read < buffer.Length; read += n)
                        if ((n = await source.ReadAsync(buffer, read, buffer.Length - read, cancellationToken).ConfigureAwait(false)) == 0)
                            throw new EndOfStreamException();
                    whole.TransformBlock(buffer, 0, buffer.Length, null, 0);
                    byte[] blockHash = null;
                    if (p.ComputeBlockHash)
                        using (var h = p.CreateHashProvider())
                            blockHash = h.ComputeHash(buffer);
                    await p.WriteHashedBlock(buffer, blockHash, new BlockInfo { Position = position, Length = buffer.Length, Index = block }, cancellationToken).ConfigureAwait(false);
                }
                whole.TransformFinalBlock(new byte[0], 0, 0);
                await p.OnHashedCompleted(whole.Hash).ConfigureAwait(false);
            }
        }
    }
}
