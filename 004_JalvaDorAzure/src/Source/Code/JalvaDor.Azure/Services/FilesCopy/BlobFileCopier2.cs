/*
 * Copies one file from a file-system provider into an Azure storage blob. The target is a block
 * blob, or a page blob padded to a multiple of 512 bytes when the source is a link node.
 * CopyFileAsync puts all per-copy state in a CopyContext, deletes any existing target and creates
 * a page blob up front. It then runs a BlockCopier with three callbacks on that context: opening
 * the source, writing each hashed block and finalizing the blob. WriteBlockAsync updates shared
 * state under a lock and through Interlocked calls. On failure the prober is cancelled and a
 * created target is deleted before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Files.ContentType;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;
using JalvaDor.Framework.IO.BlockCopy;
using FilePublicLinks;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;

sealed partial class BlobFileCopier2
{
    [Import]
    Lazy<IAzureFileSystemService> fileSystemService;

    [Import]
    Lazy<FileNameSuffixMatcher> linkMatcher;

    [Import]
    Lazy<IFileSystemProviderService> providerService;

    [Import]
    Lazy<ISpeedMeasurementService> speedMeasurementService;

    [Import]
    Lazy<IFileContentTypeDetectionService> contentTypeDetectionService;

    public async Task CopyFileAsync(FileOperationParameters operationParameters, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
    {
        // One context per call carries the state that the BlockCopier callbacks share, since those
        // callbacks are methods on the context.
        var context = new CopyContext();
        context.progress = progress;
        context.cancellationToken = cancellationToken;
        context.owner = this;
        context.operationParameters = operationParameters;
        context.provider = providerService.Value.GetProvider(context.operationParameters.SourceLocation.Project, context.operationParameters.SourceLocation.ServiceName);

        context.supportInfo = await context.provider.GetFileReadingSupportInfoWithFileSizeAsync(context.operationParameters.SourceLocation.FileSystemNodeID, context.cancellationToken).ConfigureAwait(false);
        // Link nodes become page blobs; every other node becomes a block blob.
        context.isBlockBlob = !linkMatcher.Value.IsLinkNode(context.operationParameters.SourceLocation.Project, context.operationParameters.SourceLocation.ServiceName, context.operationParameters.SourceLocation.FileSystemNodeID);
        context.totalSize = context.supportInfo.FileSize.Value;
        if (!context.isBlockBlob)
        {
            // Page blob sizes must be multiples of 512, so the size is rounded up: 1000 bytes
            // leaves remainder 488 and becomes 1024.
            var remainder = context.totalSize % 512;
            if (remainder > 0)
                context.totalSize = context.totalSize + (512 - remainder);
        }

        context.targetBlob = CreateBlobReference(context.operationParameters.TargetLocation.Project, context.operationParameters.TargetLocation.FileSystemNodeID, context.isBlockBlob);
        // Each storage call below retries every two seconds, with int.MaxValue as the attempt
        // limit.
        context.blobRequestOptions = new BlobRequestOptions()
        {
            RetryPolicy = new LinearRetry(TimeSpan.FromSeconds(2), int.MaxValue)
        };
        // Clearing any existing target first means the copy never builds on earlier content at
        // that location.
        await StorageBlobExtensions.TryDeleteBlobWithOptionsAsync(context.targetBlob, DeleteSnapshotsOption.None, null /* AccessCondition */, context.blobRequestOptions, null /* OperationContext */, context.cancellationToken).ConfigureAwait(false);

        // Set to 1 once the target exists, so the catch block knows whether there is a blob to
        // delete; it is an int so WriteBlockAsync can use Interlocked.Exchange.
        context.targetCreated = 0;
        if (!context.isBlockBlob)
        {
            // A page blob must exist at its full padded size before pages are written, so creation
            // happens here. A block blob is marked as created only after its first block is
            // uploaded.
            await ((CloudPageBlob) context.targetBlob).CreateAsync(context.totalSize, null /* AccessCondition */, context.blobRequestOptions, null /* OperationContext */, context.cancellationToken).ConfigureAwait(false);
            context.targetCreated = 1;
        }

        context.bytesTransferred = 0;
        context.speedAgent = null;
        // Speed measurement runs only when someone listens for progress; the prober reads the byte
        // count through GetBytesTransferred.
        if (context.progress != null)
        {
            context.speedAgent = speedMeasurementService.Value.GetSpeedMeasurementAgent(context.totalSize);
            context.speedAgent.StartAutoprober(context.GetBytesTransferred, context.ReportSpeedMeasurement);
        }

        context.readingParameters = new FileReadingParameters()
        {
            FileNodeID = context.operationParameters.SourceLocation.FileSystemNodeID,
            StreamLengthHint = context.supportInfo.FileSize,
        };

        // Sorting by block index lets FinalizeBlobAsync commit ids in file order, whatever order
        // the uploads finish in.
        context.blockIdsByIndex = new SortedDictionary<int, string>();

        var copierParameters = new BlockCopierParameters
        {
            TotalSize = context.totalSize,
            BlockSize = GetBlockSize(context.supportInfo, context.isBlockBlob),
            CreateHashProvider = () => MD5.Create(),
            ComputeBlockHash = true,
            OpenSourceStream = context.OpenSourceStreamAsync,
            SourceStreamSupportsSeek = context.supportInfo.StreamSupportsSeek,
            WriteHashedBlock = context.WriteBlockAsync,
            OnHashedCompleted = context.FinalizeBlobAsync
        };

        try
        {
            await new BlockCopier(copierParameters).Copy(context.cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            // The prober stops on failure so it does not keep reporting a copy that has ended.
            context.speedAgent?.CancelAutoprober();

            if (context.targetCreated != 0)
            {
                try
                {
                    // The delete gets a default token and no retry options, so it still runs when
                    // the caller's token caused the failure. Its errors are swallowed so the
                    // original exception is the one rethrown.
                    await StorageBlobExtensions.TryDeleteBlobWithOptionsAsync(context.targetBlob, DeleteSnapshotsOption.None, null /* AccessCondition */, null /* BlobRequestOptions */, null /* OperationContext */, default(CancellationToken)).ConfigureAwait(false);
                }
                catch
                {
                }
            }

            throw;
        }
    }

    /// <summary>
    /// Block blobs start at 512 KiB blocks and grow by 100 KiB until the block count is at most
    /// 49999. A 30,000,000,000-byte file needs 57221 blocks at 524288 bytes, but only 48024 at
    /// 624688. Past 4 MiB it throws. Page blobs use 256 KiB. A read-size hint can only enlarge the
    /// result.
    /// </summary>
    int GetBlockSize(FileReadingSupportInfo supportInfo, bool isBlockBlob)
    {
        long blockSize;
        if (isBlockBlob)
        {
            blockSize = 524288;

            // Both operands are long, so the division already truncates before Math.Floor.
            while ((int) Math.Floor((double) (supportInfo.FileSize.Value / blockSize)) + 1 > 49999)
            {
                blockSize += 102400;
            }

            if (blockSize > 4194304)
                throw new ArgumentException(StringLookup.GetString(988785984));
        }
        else
        {
            blockSize = 262144;
        }
        return (int) (supportInfo.ReadBlockSizeHint.HasValue ?
            Math.Max((long) supportInfo.ReadBlockSizeHint.Value, blockSize) : blockSize);
    }

    /// <summary>
    /// Builds the reference from the node's URI and the client's credentials. The client goes back
    /// to the provider in the finally block, even if resolving the URI throws.
    /// </summary>
    CloudBlob CreateBlobReference(IProject project, string nodeId, bool isBlockBlob)
    {
        var blobsProvider = fileSystemService.Value.GetBlobsProvider(project);

        var client = blobsProvider.AquireClient();
        try
        {
            var nodeUri = new Uri(blobsProvider.GetNodeUriByID(blobsProvider.NormalizeID(nodeId)));
            return isBlockBlob ? (CloudBlob) new CloudBlockBlob(nodeUri, client.Credentials) : new CloudPageBlob(nodeUri, client.Credentials);
        }
        finally
        {
            blobsProvider.RevokeClient(client);
        }
    }

    sealed partial class CopyContext
    {
        public long bytesTransferred;
        public IProgress<FileOperationProgress> progress;
        public IFileSystemProvider provider;
        public FileReadingParameters readingParameters;
        public bool isBlockBlob;
        public FileReadingSupportInfo supportInfo;
        public long totalSize;
        public CloudBlob targetBlob;
        public BlobRequestOptions blobRequestOptions;
        public SortedDictionary<int, string> blockIdsByIndex;
        public int targetCreated;
        public ISpeedMeasurementAgent speedAgent;
        public CancellationToken cancellationToken;
        public BlobFileCopier2 owner;
        public FileOperationParameters operationParameters;

        internal async Task<Stream> OpenSourceStreamAsync(CancellationToken cancellationToken)
        {
            Stream stream = await provider.OpenFileForReadingAsync(readingParameters, cancellationToken).ConfigureAwait(false);
            // Only padded page-blob copies wrap the stream, passing both the padded size and the
            // real size to LengthLimitedStream.
            if (!isBlockBlob && supportInfo.FileSize.Value != totalSize)
                return new LengthLimitedStream(totalSize, stream, supportInfo.FileSize.Value);
            return stream;
        }

        internal async Task WriteBlockAsync(byte[] blockData, byte[] contentHashBuffer, BlockInfo blockInfo, CancellationToken cancellationToken)
        {
            // An empty block is not uploaded, but its length is still counted toward progress.
            if (blockData.Length != 0)
            {
                // The first 16 bytes of the buffer are the MD5 of this block, sent so storage can
                // check the upload.
                string contentMd5 = Convert.ToBase64String(contentHashBuffer, 0, 16);
                using (var blockStream = new MemoryStream(blockData, false))
                {
                    if (isBlockBlob)
                    {
                        // Index 7 gives "BLOCK00000007". The fixed eight-digit width keeps every
                        // id the same length, which block blobs require.
                        string blockId = Convert.ToBase64String(Encoding.ASCII.GetBytes("BLOCK" + blockInfo.Index.ToString("00000000")));
                        await ((CloudBlockBlob) targetBlob).PutBlockAsync(
                            blockId,
                            blockStream,
                            contentMd5,
                            null /* AccessCondition */, blobRequestOptions,
                            null /* OperationContext */,
                            cancellationToken)
                            .ConfigureAwait(false);
                        // The dictionary is not thread-safe, so inserts are locked.
                        lock (blockIdsByIndex)
                        {
                            blockIdsByIndex[blockInfo.Index] = blockId;
                        }
                        // After one block is uploaded there is uncommitted data at the target, so
                        // the failure path should delete it.
                        Interlocked.Exchange(ref targetCreated, 1);
                    }
                    else
                    {
                        // Each page block is written at its own offset in the already-sized blob.
                        await ((CloudPageBlob) targetBlob).WritePagesAsync(blockStream, blockInfo.Position, contentMd5,
                                null /* AccessCondition */, blobRequestOptions, null /* OperationContext */, cancellationToken)
                            .ConfigureAwait(false);
                    }
                }
            }

            // The byte count is only kept when the prober exists to read it.
            if (speedAgent != null)
            {
                Interlocked.Add(ref bytesTransferred, (long) blockInfo.Length);
                speedAgent.UpdateAutoprober();
            }
        }

        internal async Task FinalizeBlobAsync(byte[] contentMd5Bytes)
        {
            // Ids come out in index order because the dictionary is sorted.
            var blockIds = blockIdsByIndex.Select(pair => pair.Value);
            if (isBlockBlob)
            {
                await ((CloudBlockBlob) targetBlob).PutBlockListAsync(blockIds,
                        null /* AccessCondition */, blobRequestOptions, null /* OperationContext */, cancellationToken)
                    .ConfigureAwait(false);
            }

            // The whole-file MD5 from the copier becomes the blob's ContentMD5.
            string contentMd5 = Convert.ToBase64String(contentMd5Bytes);

            // When the source gives no content type, it is detected from the node's name.
            var contentType = supportInfo.ContentType ??
                              owner.contentTypeDetectionService.Value.DetectContentType(provider.GetNodeByID(operationParameters.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Name).Name);

            // Fetching first loads the current properties, so SetPropertiesAsync rewrites them
            // with only these two values changed.
            await targetBlob.FetchAttributesAsync(null /* AccessCondition */, blobRequestOptions, null /* OperationContext */, cancellationToken)
                .ConfigureAwait(false);

            targetBlob.Properties.ContentMD5 = contentMd5;
            targetBlob.Properties.ContentType = contentType;

            await targetBlob.SetPropertiesAsync(null /* AccessCondition */, blobRequestOptions, null /* OperationContext */, cancellationToken)
                .ConfigureAwait(false);

            // A final 100% report covers the full padded size, independent of the prober.
            progress?.Report(new FileOperationProgress
            {
                BytesTransferred = totalSize,
                CompletionPercentage = 100,
            });
        }
    }
}
