/*
 * Copies one file from a source file system provider into an Azure file share, writing it in
 * hashed blocks through BlockCopier. CopyFileAsync creates the target at the source's full size,
 * then wires callbacks: each block is written to its position with an ID taken from the block
 * hash, and completion stores the whole-file hash and content type on the target. A counter shared
 * by the block writer and a speed measurement agent drives progress reports. On any failure the
 * agent is cancelled, the partial target is deleted and the exception is rethrown.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;
using JalvaDor.Contracts.Files.ContentType;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Framework.IO.BlockCopy;
using JalvaDor.Framework.Security.Cryptography;
using Microsoft.WindowsAzure.Storage.RetryPolicies;

sealed class FileCopier
{
    [Import]
    IAzureFileSystemService m_FileSystemService;

    [Import]
    JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemProviderService m_FileSystemProviderService;

    [Import]
    JalvaDor.Contracts.Data.Statistics.SpeedMeasurement.ISpeedMeasurementService m_SpeedMeasurementService;

    [Import]
    IFileContentTypeDetectionService m_FileContentTypeDetectionService;

    public async Task CopyFileAsync(FileOperationParameters parameters, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
    {
        var sourceFileSystemProvider = m_FileSystemProviderService.GetProvider(parameters.SourceLocation.Project, parameters.SourceLocation.ServiceName);
        // FileSize is read with .Value throughout, so the source must report a size or this method
        // throws.
        var sourceStreamInfo = await JalvaDor.Contracts.Files.FileSystem.Provider.FileSystemProviderExtensions.GetFileReadingSupportInfoWithFileSizeAsync(
            sourceFileSystemProvider,
            parameters.SourceLocation.FileSystemNodeID,
            cancellationToken).ConfigureAwait(false);
        var targetSharesProvider = m_FileSystemService.GetSharesProvider(parameters.TargetLocation.Project);

        var targetFile = targetSharesProvider.GetFileReference(targetSharesProvider.NormalizeID(parameters.TargetLocation.FileSystemNodeID));
        var fileRequestOptions = new Microsoft.WindowsAzure.Storage.File.FileRequestOptions()
        {
            RetryPolicy = new LinearRetry(TimeSpan.FromSeconds(2), Int32.MaxValue),
        };
        // Creating the target at its final length lets each block be written at its own position.
        await targetFile.CreateAsync(sourceStreamInfo.FileSize.Value, null, fileRequestOptions, null, cancellationToken).ConfigureAwait(false);

        // Read by the autoprober lambda and increased with Interlocked by the block writer, so
        // both see one running total.
        long bytesTransferredTotalValue = 0;

        ISpeedMeasurementAgent speedMeasurementAgent = null;
        if (progress != null)
        {
            speedMeasurementAgent = m_SpeedMeasurementService.GetSpeedMeasurementAgent(sourceStreamInfo.FileSize.Value);
            speedMeasurementAgent.StartAutoprober(() => bytesTransferredTotalValue, progressData =>
                progress.Report(new FileOperationProgress
                {
                    BytesTransferred = progressData.TotalBytesTransferred,
                    CompletionPercentage = sourceStreamInfo.FileSize.Value == 0 ? 100 : (int)(progressData.TotalBytesTransferred * 100 / sourceStreamInfo.FileSize.Value),
                }));
        }

        var fileReadingParameters = new FileReadingParameters { FileNodeID = parameters.SourceLocation.FileSystemNodeID, StreamLengthHint = sourceStreamInfo.FileSize };
        var copierParameters = new BlockCopierParameters
        {
            TotalSize = sourceStreamInfo.FileSize.Value,
            BlockSize = ComputeReadBlockSize(sourceStreamInfo),
            CreateHashProvider = () => new MultipleHashAlgorithmWrapper(HashAlgorithmType.Md5, HashAlgorithmType.Sha1),
            ComputeBlockHash = true,
            OpenSourceStream = async (ct) => await sourceFileSystemProvider.OpenFileForReadingAsync(fileReadingParameters, ct).ConfigureAwait(false),
            SourceStreamSupportsSeek = sourceStreamInfo.StreamSupportsSeek,
            WriteHashedBlock = async (buffer, blockHash, blockInfo, ct) =>
                 {
                     // An empty block writes nothing but still counts toward progress.
                     if (buffer.Length != 0)
                     {
                         // The range ID is the first 16 bytes of that block's hash,
                         // base64-encoded.
                         string blockID = Convert.ToBase64String(blockHash, 0, 16);
                         using (var stream = new MemoryStream(buffer, false))
                             await targetFile.WriteRangeAsync(stream, blockInfo.Position, blockID, null, fileRequestOptions, null, ct).ConfigureAwait(false);
                     }
                     if (speedMeasurementAgent != null)
                     {
                         Interlocked.Add(ref bytesTransferredTotalValue, blockInfo.Length);
                         speedMeasurementAgent.UpdateAutoprober();
                     }
                 },
            OnHashedCompleted = async (hashValue) =>
                {
                    var b64Hash = Convert.ToBase64String(hashValue);
                    // The source's own content type wins; otherwise it is detected from the source
                    // node's name, which needs an extra node lookup.
                    var contentType = sourceStreamInfo.ContentType ?? m_FileContentTypeDetectionService.DetectContentType(
                        sourceFileSystemProvider.GetNodeByID(parameters.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Name).Name);

                    // Fetching first loads the target's current properties, so setting them sends
                    // back the existing values along with the two changed here. These calls use
                    // the outer token, not the copier's.
                    await targetFile.FetchAttributesAsync(null, fileRequestOptions, null, cancellationToken).ConfigureAwait(false);
                    targetFile.Properties.ContentMD5 = b64Hash;
                    targetFile.Properties.ContentType = contentType;
                    await targetFile.SetPropertiesAsync(null, fileRequestOptions, null, cancellationToken).ConfigureAwait(false);

                    if (progress != null)
                    {
                        // Sends a final 100% report, since the sampled reports may stop short of
                        // it.
                        progress.Report(new FileOperationProgress { BytesTransferred = sourceStreamInfo.FileSize.Value, CompletionPercentage = 100 });
                    }
                 }
        };

        try
        {
            await new BlockCopier(copierParameters).Copy(cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            if (speedMeasurementAgent != null)
                speedMeasurementAgent.CancelAutoprober();

            try
            {
                // No token is passed, so cleanup still runs after cancellation; its own errors are
                // swallowed so the original exception is the one rethrown.
                await targetFile.DeleteIfExistsAsync().ConfigureAwait(false);
            }
            catch { }

            throw;
        }
    }

    /// <summary>
    /// Starts at 512 KiB and grows by 100 KiB until floor(size / block) + 1 is at most 262,143. For
    /// a 200 GiB file (214,748,364,800 bytes), 524,288 gives 409,601 blocks, and three steps later
    /// 831,488 gives 258,270, which fits.
    /// </summary>
    int ComputeReadBlockSize(FileReadingSupportInfo readingSupportInfo)
    {
        const int MinimalBlockSize = 512 * 1024;
        const int BlockSizeIncrement = 100 * 1024;
        const int MaxBlockCount = 256 * 1024 - 1;
        const int MaxBlockSize = 4 * 1024 * 1024;
        long blockSize = MinimalBlockSize;
        var readBlockSizeHint = readingSupportInfo.ReadBlockSizeHint;

        while (((int)Math.Floor((double)(readingSupportInfo.FileSize.Value / blockSize))) + 1 > MaxBlockCount)
        {
            blockSize += BlockSizeIncrement;
        }

        // Past 4 MiB the file is too large to fit the block count limit, so the copy is refused
        // before any data moves.
        if (blockSize > MaxBlockSize)
        {
            throw new ArgumentException(StringLookup.GetString(988784459));
        }

        if (readBlockSizeHint != null)
        {
            // A reader hint larger than the computed size replaces it; the 4 MiB limit is checked
            // only on the computed value.
            return (int)Math.Max(readBlockSizeHint.Value, blockSize);
        }
        else
        {
            return (int)blockSize;
        }
    }
}
