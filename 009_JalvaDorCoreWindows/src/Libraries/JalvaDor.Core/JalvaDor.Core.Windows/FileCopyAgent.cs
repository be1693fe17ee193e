/*
 * Copies one file from a source file-system provider to a local target path, handing the block
 * reads and writes to a BlockCopier. ExecuteAsync first gets the source size and reading
 * capabilities, resolves the target path through the local provider, and makes sure the target
 * directory exists. When a progress sink is given, it starts a speed-measurement autoprober that
 * polls the shared TotalBytesWritten counter. The WriteBlock callback opens one target FileStream
 * per copier stream index. OnCompleted closes those streams, copies attributes and the
 * modification time, and reports completion. If the copy throws, the agent stops progress,
 * releases the streams, deletes the partial target and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;

using JalvaDor.Framework.IO.BlockCopy;
using System.IO;

/// <summary>
/// The three imported services stay null until composition fills them, so ExecuteAsync must only
/// run on a composed instance; the constructor sets nothing.
/// </summary>
internal sealed class FileCopyAgent
{
    [Import]
    private ILocalFileSystemService localFileSystemService;

    [Import]
    private IFileSystemProviderService fileSystemProviderService;

    [Import]
    private ISpeedMeasurementService speedMeasurementService;

    public FileCopyAgent()
        : base()
    {
    }

    public async Task ExecuteAsync(FileOperationParameters operationParameters, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
    {
        long TotalBytesWritten;
        IFileSystemProvider sourceProvider;
        FileReadingParameters readingParameters;
        Dictionary<int, Stream> openStreams;
        string targetPath;
        ISpeedMeasurementAgent speedAgent;
        FileReadingSupportInfo sourceSupportInfo;

        // The source provider is picked by the project and service name of the source location,
        // which need not be local.
        sourceProvider = fileSystemProviderService.GetProvider(operationParameters.SourceLocation.Project, operationParameters.SourceLocation.ServiceName);
        // The support info supplies everything the copy later depends on: size, seek support,
        // block size hint and last modification time.
        sourceSupportInfo = await sourceProvider.GetFileReadingSupportInfoWithFileSizeAsync(operationParameters.SourceLocation.FileSystemNodeID, cancellationToken).ConfigureAwait(false);

        string targetDirectory;

        ILocalFileSystemProvider localProvider;
        // Only the Path property is requested, because the target is written directly through
        // FileStream and File APIs rather than through the provider.
        targetPath = ((IFileSystemProvider)(localProvider = localFileSystemService.GetProvider())).GetNodeByID(operationParameters.TargetLocation.FileSystemNodeID, FileSystemNodeProperties.Path).Path;
        targetDirectory = Path.GetDirectoryName(targetPath);

        // CreateDirectory also creates any missing parent folders, so the FileStream opened later
        // with OpenOrCreate can find its folder.
        if (!Directory.Exists(targetDirectory))
            Directory.CreateDirectory(targetDirectory);

        // This local is captured by the WriteBlock lambda, which adds to it, and by the autoprober
        // getter, which reads it.
        TotalBytesWritten = 0;
        speedAgent = null;

        // Without a progress sink no speed agent exists, and WriteBlock then skips byte counting
        // entirely.
        if (progress != null)
        {
            // The agent is given the total size so it can turn bytes written into a completion
            // percentage.
            speedAgent = speedMeasurementService.GetSpeedMeasurementAgent(sourceSupportInfo.FileSize.Value);
            speedAgent.StartAutoprober
            (
                () => TotalBytesWritten,
                report => progress.Report(new FileOperationProgress
                {
                    BytesTransferred = report.TotalBytesTransferred,
                    CompletionPercentage = report.CompletionPercentage ?? 100 // none for an empty file
                })
            );
        }

        // Maps each copier stream index to the target FileStream opened for it; WriteBlock reads
        // and writes it under a lock.
        openStreams = new Dictionary<Int32, Stream>();

        // StreamLengthHint passes the already known size to the source provider when the read
        // stream is opened.
        readingParameters = new FileReadingParameters
        {
            FileNodeID = operationParameters.SourceLocation.FileSystemNodeID,
            StreamLengthHint = sourceSupportInfo.FileSize
        };

        BlockCopierParameters blockParams = new BlockCopierParameters
        {
            TotalSize = sourceSupportInfo.FileSize.Value,
            BlockSize = GetBlockSize(sourceSupportInfo),
            OpenSourceStream = token =>
            {
                // Each call opens a fresh reading stream with the same parameters, using the token
                // supplied by the copier.
                return sourceProvider.OpenFileForReadingAsync(readingParameters, token);
            },
            SourceStreamSupportsSeek = sourceSupportInfo.StreamSupportsSeek,

            WriteBlock = async (streamIndex, buffer, blockInfo, blockCancellationToken) =>
            {
                Stream stream;

                lock (openStreams)
                {
                    openStreams.TryGetValue(streamIndex, out stream);
                }

                // The first block seen for an index opens its own handle. FileShare.Write lets
                // handles for other indexes write the same file. OpenOrCreate keeps existing
                // bytes, which OnCompleted later trims.
                if (stream == null)
                {
                    stream = new FileStream(targetPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write);

                    lock (openStreams)
                    {
                        openStreams[streamIndex] = stream;
                    }
                }

                // An empty buffer skips the seek and write but still goes through the counting
                // below.
                if (buffer.Length > 0)
                {
                    // Seeking to the block's Position puts each block at its own offset, whatever
                    // order the blocks arrive in.
                    stream.Seek(blockInfo.Position, SeekOrigin.Begin);
                    await stream.WriteAsync(buffer, 0, buffer.Length, blockCancellationToken).ConfigureAwait(false);
                }

                if (speedAgent != null)
                {
                    // Interlocked keeps the sum exact while the autoprober reads it; for example,
                    // two 4096-byte blocks bring it to 8192.
                    Interlocked.Add(ref TotalBytesWritten, blockInfo.Length);
                    speedAgent.UpdateAutoprober();
                }
            },

            OnCompleted = async () =>
            {
                foreach (Stream stream in openStreams.Values)
                {
                    using (stream)
                    {
                        stream.SetLength(sourceSupportInfo.FileSize.Value); // a longer target file is cut to the copied size
                        await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
                    }
                }

                // Clearing leaves no disposed streams in the dictionary for later code that walks
                // it.
                openStreams.Clear();

                FileAttributes fileAttributes;
                // Starts with no flags; each matching node flag is ORed in, so a Readonly and
                // Hidden node yields ReadOnly | Hidden.
                fileAttributes = FileAttributes.Normal;

                FileSystemNodeAttributes nodeAttributes;
                // The attributes come from the operation's annotations under a key from
                // StringResolver; a missing entry gives the default value with no flags set.
                nodeAttributes = operationParameters.Annotations.GetValueOrDefault<FileSystemNodeAttributes>(StringResolver.GetString(-1741631783));

                if (nodeAttributes.HasFlag(FileSystemNodeAttributes.Readonly))
                    fileAttributes |= FileAttributes.ReadOnly;

                if (nodeAttributes.HasFlag(FileSystemNodeAttributes.System))
                    fileAttributes |= FileAttributes.System;

                if (nodeAttributes.HasFlag(FileSystemNodeAttributes.Hidden))
                    fileAttributes |= FileAttributes.Hidden;

                // Attributes are only written when at least one flag was added, and a failure here
                // does not fail the copy.
                if (fileAttributes != FileAttributes.Normal)
                {
                    try
                    {
                        File.SetAttributes(targetPath, fileAttributes);
                    }
                    catch
                    {
                    }
                }

                // The time is copied only when the source reports one; errors are ignored like the
                // attribute step.
                if (sourceSupportInfo.LastModificationTimeUtc != null)
                {
                    try
                    {
                        File.SetLastWriteTimeUtc(targetPath, sourceSupportInfo.LastModificationTimeUtc.Value);
                    }
                    catch
                    {
                    }
                }

                // The final report always shows the full size and 100 percent, independent of the
                // autoprober's last sample.
                if (progress != null)
                {
                    progress.Report(new FileOperationProgress()
                    {
                        BytesTransferred = sourceSupportInfo.FileSize.Value,
                        CompletionPercentage = 100
                    });
                }
            }
        };

        try
        {
            await new BlockCopier(blockParams).Copy(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // The autoprober is stopped and the handles are released before the delete, so the
            // partial file is not held open while it is removed.
            speedAgent?.CancelAutoprober();

            foreach (Stream stream in openStreams.Values)
                stream.Dispose();

            try
            {
                if (File.Exists(targetPath))
                    File.Delete(targetPath);
            }
            catch
            {
            }


            // A bare throw rethrows the original exception with its stack trace after cleanup.
            throw;
        }
    }
    /// <summary>
    /// Uses the provider's read block size hint but never goes below 4096: a null hint gives 4096,
    /// a hint of 1024 gives 4096, and 65536 stays 65536.
    /// </summary>
    private Int32 GetBlockSize(FileReadingSupportInfo supportInfo)
    {
        const Int32 minimumBlockSize = 4096;

        if (supportInfo.ReadBlockSizeHint == null)
            return minimumBlockSize;

        return Math.Max(supportInfo.ReadBlockSizeHint.Value, minimumBlockSize);
    }
}
