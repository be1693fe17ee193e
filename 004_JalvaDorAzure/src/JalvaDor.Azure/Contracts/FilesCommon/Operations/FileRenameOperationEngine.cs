/*
 * Prepares a rename by running the default rename file list builder with two annotations set on
 * the parameters, forwarding its confirmation events to the caller's callback. When the source
 * node is a blob container, the container's access permissions are read afterwards. They are
 * attached to the result item whose source node ID equals the rename target ID, so those
 * permissions travel with the operation.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Rename;

/// <summary>
/// Prepares file rename operations.
/// </summary>
internal sealed class RenameFileListBuilderService
{
    #region Public Members

    /// <summary>
    /// Prepares the list of operations that perform the rename.
    /// </summary>
    /// <param name="parameters">The rename parameters.</param>
    /// <param name="confirmationCallback">The callback invoked when a confirmation is required.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <returns>The bulk operation parameters.</returns>
    public async Task<FileBulkOperationParameters> PrepareRenameAsync(RenameFileListBuilderParameters parameters, Action<RenameFileListBuilderConfirmationEventArgs> confirmationCallback, CancellationToken cancellationToken)
    {
        // Both annotations are set before the builder is requested from these parameters, so it is
        // built with them.
        parameters.Annotations[StringLookup.GetString(988786121)] = null;
        parameters.Annotations[StringLookup.GetString(988786157)] = 11;

        var builder = m_FileBulkOperationsService.Value.GetDefaultRenameFileListBuilder(parameters);
        // The handler is attached before the agent runs so that confirmations raised during the
        // run reach the callback.
        builder.ConfirmationRequired += (sender, e) => confirmationCallback(e);

        var result = await builder.RunBulkOperationAgentAsync(cancellationToken);

        //
        // Keep the access permissions of a renamed container.
        //
        var provider = m_AzureFileSystemService.Value.GetBlobsProvider(parameters.Project);
        // Non-container sources return the builder's result unchanged.
        if (provider.IsContainerID(parameters.SourceFileNodeID))
        {
            // Only the first matching item receives the permissions. If no item matches, the
            // permissions are not read at all.
            var firstItem = result.OperationItems.FirstOrDefault(item => item.SourceLocation.FileSystemNodeID == parameters.TargetFileNodeID);
            if (firstItem != null)
            {
                var permissions = await provider.GetContainerReference(parameters.SourceFileNodeID).GetPermissionsAsync(cancellationToken).ConfigureAwait(false);
                // A null permissions result leaves the item without the annotation.
                if (permissions != null)
                    firstItem.Annotations[StringLookup.GetString(988786132)] = permissions;
            }
        }

        return result;
    }

    #endregion

    #region Imports

    /// <summary>
    /// Both services are resolved lazily, on the first rename.
    /// </summary>
    [Import]
    private System.Lazy<IFileBulkOperationsService> m_FileBulkOperationsService = default!;

    [Import]
    private System.Lazy<IAzureFileSystemService> m_AzureFileSystemService = default!;

    #endregion
}
