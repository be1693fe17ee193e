/*
 * Decides whether a file operation is an Azure delete and, if so, builds an agent that performs
 * it. TryGetFileOperationAgent checks the parameters, wraps ExecuteAsync in an
 * AsyncFileOperationAgent, lets the composition service fill the agent's imports, and returns the
 * agent. When the agent runs, ExecuteAsync walks one operation or the composite list in order,
 * sends each item to the share or blob delete routine, and reports progress after each. Both
 * delete routines test the node ID with the project's provider to choose between the whole
 * container or share, a directory, or a single item.
 */
using System;

using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.Shares.FileSystem;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Files;

[Export(typeof(IFileOperationAgentFactory))]
sealed partial class FileOperationAgentFactory2 : IFileOperationAgentFactory
{
    [Import]
    IComponentCompositionService ComponentCompositionService;

    [Import]
    IAzureConnectionService AzureConnectionService;

    /// <summary>
    /// Lazy, so the file system service is resolved only when the first delete actually runs, not
    /// when the factory is created.
    /// </summary>
    [Import]
    Lazy<IAzureFileSystemService> AzureFileSystemService;

    public FileOperationAgentFactory2()
    {
    }

    public int Priority => 0;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent result)
    {
        result = null;
        if (!AreParametersSupported(parameters))
            return false;

        // The routine is chosen per item, so a composite operation may mix share and blob targets.
        Func<FileOperationParameters, CancellationToken, Task> executeNonCompositeAsync = (op, cancellationToken) =>
            IsShareLocation(op) ?
                ExecuteDeleteShareCoreAsync(op, cancellationToken) :
                ExecuteDeleteBlobCoreAsync(op, cancellationToken);

        // The agent captures the original parameters, and nothing is deleted until the agent's own
        // run invokes this lambda.
        IFileOperationAgent agent = AsyncFileOperationAgent.Create(
            (progress, cancellationToken) => ExecuteAsync(executeNonCompositeAsync, parameters, progress, cancellationToken));

        // Satisfy the imports.
        ComponentCompositionService.SatisfyImportsOnce(agent);

        // Set the parameters for good measure.
        agent.Parameters = parameters;

        result = agent;

        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        // Only deletes are handled. For composite operations only the top-level SourceLocation's
        // project is checked, not the locations of the items in Operations.
        if (parameters == null || parameters.OperationType != FileOperationType.Delete)
            return false;

        return AzureConnectionService.IsProjectValid(parameters.SourceLocation.Project);
    }

    async Task ExecuteAsync(
        Func<FileOperationParameters, CancellationToken, Task> executeNonCompositeAsync,
        FileOperationParameters parameters,
        IProgress<FileOperationProgress> progress,
        CancellationToken cancellationToken)
    {
        // Single mode runs the parameters themselves, and any other mode runs the Operations list
        // in order.
        var operations = parameters.Mode == FileOperationMode.Single ?
             new[] { parameters } :
             parameters.Operations;

        int i = 0;
        foreach (var op in operations)
        {
            // Each item is awaited before the next starts, so deletes run one at a time and an
            // exception stops the remaining items.
            await executeNonCompositeAsync(op, cancellationToken).ConfigureAwait(false);

            // Report progress.
            progress?.Report(new FileOperationProgress
            {
                CompletionPercentage = (i + 1) * 100 / operations.Count(),
            });

            // Cancellation is checked after the progress report, so a cancelled run still reports
            // the item that just finished before it throws. Integer division gives, for 3 items,
            // 33, 66 and then 100.
            cancellationToken.ThrowIfCancellationRequested();
            ++i;
        }
    }

    async Task ExecuteDeleteBlobCoreAsync(FileOperationParameters parameters, CancellationToken cancellationToken)
    {
        var id = parameters.SourceLocation.FileSystemNodeID;

        var itemProvider = AzureFileSystemService.Value.GetBlobsProvider(parameters.SourceLocation.Project);
        // The ID is tested as a container first and then as a directory. Anything else is treated
        // as a single blob and deleted together with its snapshots.
        if (itemProvider.IsContainerID(id))
        {
            await itemProvider.GetContainerReference(id).DeleteIfExistsAsync(cancellationToken).ConfigureAwait(false);
        }
        else if (itemProvider.IsDirectoryID(id))
        {
            await StorageBlobExtensions.TryDeleteDirectoryAsync(itemProvider.GetBlobDirectoryReference(id), cancellationToken).ConfigureAwait(false);
        }
        else
        {
            await StorageBlobExtensions.TryDeleteBlobWithOptionsAsync(itemProvider.GetBlobReference(id), DeleteSnapshotsOption.IncludeSnapshots, null, null, null, cancellationToken).ConfigureAwait(false);
        }
    }

    async Task ExecuteDeleteShareCoreAsync(FileOperationParameters parameters, CancellationToken cancellationToken)
    {
        var id = parameters.SourceLocation.FileSystemNodeID;

        var itemProvider = AzureFileSystemService.Value.GetSharesProvider(parameters.SourceLocation.Project);
        // This follows the same order as the blob case: share, then directory, then file, each
        // deleted only if it exists.
        if (itemProvider.IsShareID(id))
        {
            await itemProvider.GetShareReference(id).DeleteIfExistsAsync(cancellationToken).ConfigureAwait(false);
        }
        else if (itemProvider.IsDirectoryID(id))
        {
            await itemProvider.GetDirectoryReference(id).DeleteIfExistsAsync(cancellationToken).ConfigureAwait(false);
        }
        else
        {
            await itemProvider.GetFileReference(id).DeleteIfExistsAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
