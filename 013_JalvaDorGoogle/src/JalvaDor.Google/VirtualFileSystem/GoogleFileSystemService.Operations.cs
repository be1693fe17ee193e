/*
 * Deletes the source nodes described by file-operation parameters, one after another, through the
 * Google file-system provider. ExecuteAsync turns a single operation into a one-element list,
 * walks the list in order and reports percentage progress after each item. DeleteSourceAsync
 * either recurses into ExecuteAsync for a nested batch or deletes the object, directory or bucket
 * named by the item's node ID.
 */
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Google.Contracts.FileSystem;
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

internal sealed class FileOperationExecutor
{
    /// <summary>
    /// Lazy defers resolving the service until the first single-item deletion reads Value.
    /// </summary>
    [Import]
    private Lazy<IGoogleFileSystemService> GoogleFileSystemService { get; set; }

    async public Task ExecuteAsync(FileOperationParameters parameters, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
    {
        IList<FileOperationParameters> plist;
        if (parameters.Mode == FileOperationMode.Single)
            plist = new[] { parameters };
        else
            plist = parameters.Operations;

        // Progress uses integer division: three items report 33, 66, then 100. An empty Operations
        // list does nothing and reports nothing. Cancellation is also checked between items, after
        // each report.
        for (var i = 0; i < plist.Count; ++i)
        {
            await DeleteSourceAsync(plist[i], cancellationToken).ConfigureAwait(false);

            progress?.Report(new FileOperationProgress { CompletionPercentage = (i + 1) * 100 / plist.Count });
            cancellationToken.ThrowIfCancellationRequested();
        }
    }

    async Task DeleteSourceAsync(FileOperationParameters parameters, CancellationToken cancellationToken)
    {
        if (parameters.Mode != FileOperationMode.Single)
        {
            // A nested batch runs with null progress, so only the top-level list reports.
            await ExecuteAsync(parameters, null, cancellationToken).ConfigureAwait(false);
            return;
        }

        var nodeId = parameters.SourceLocation.FileSystemNodeID;

        // GetProvider builds a new provider for every item and throws ArgumentException if the
        // project is not valid.
        var provider = GoogleFileSystemService.Value.GetProvider(parameters.SourceLocation.Project);

        // ID kinds are tested in the order object, directory, bucket; an ID matching none is
        // skipped without error.
        if (provider.IsObjectID(nodeId))
            await provider.GetObjectReference(nodeId).DeleteIfExistsAsync(cancellationToken).ConfigureAwait(false);
        else if (provider.IsDirectoryID(nodeId))
            await provider.GetDirectoryReference(nodeId).DeleteIfExistsAsync(cancellationToken).ConfigureAwait(false);
        else if (provider.IsBucketID(nodeId))
            await provider.GetBucketReference(nodeId).DeleteIfExistsAsync(cancellationToken).ConfigureAwait(false);
    }
}
