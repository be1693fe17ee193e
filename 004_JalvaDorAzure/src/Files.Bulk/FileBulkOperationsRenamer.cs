/*
 * Runs a rename on an Azure file share through the generic bulk-operation service. It gets the
 * shares provider for the project and writes annotations into the parameters. When the source is
 * not a share, it compares the paths of the source and target nodes. It then builds the default
 * rename list builder, forwards its confirmation events to the caller's callback and runs the
 * agent. For a share rename, the source share's permissions are attached to the matching operation
 * item. Both imports are Lazy, so they are resolved on first use.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Azure.Contracts.FilesCommon;
using Microsoft.WindowsAzure.Storage.File;

sealed class FileBulkOperationsRenamer {
  [System.ComponentModel.Composition.Import]
  private Lazy<IFileBulkOperationsService> FileBulkOperationsService { get; set; }

  [System.ComponentModel.Composition.Import]
  private Lazy<IAzureFileSystemService> AzureFileSystemService { get; set; }

  public FileBulkOperationsRenamer() {
  }

  public async Task<FileBulkOperationParameters> RenameAsync(
    RenameFileListBuilderParameters parameters,
    Action<RenameFileListBuilderConfirmationEventArgs> onConfirmation,
    CancellationToken ct
  ) {
    var providerShares = this.AzureFileSystemService.Value.GetSharesProvider(parameters.Project);

    var shares = providerShares.IsShareID(parameters.SourceFileNodeID);

    parameters.Annotations[StringLookup.GetString(988786121)] = null;
    parameters.Annotations[StringLookup.GetString(988786157)] = 11;

    // The path check runs only for non-share sources whose IDs compare equal under the default
    // comparison, and each fetch asks for the Path property alone.
    if (!shares && providerShares.CompareNodesByID(parameters.SourceFileNodeID, parameters.TargetFileNodeID, IDComparisonType.Default)) {
      var n = await providerShares.GetNodeByIDAsync(
        parameters.SourceFileNodeID,
        FileSystemNodeProperties.Path,
        ct
      ).ConfigureAwait(false);

      var srcPath = n.Path;

      n = await providerShares.GetNodeByIDAsync(
        parameters.TargetFileNodeID,
        FileSystemNodeProperties.Path,
        ct
      ).ConfigureAwait(false);

      var tgtPath = n.Path;

      // The ordinal comparison is case-sensitive, so "dir/File" and "dir/file" count as different
      // and the annotation is added.
      if (string.CompareOrdinal(srcPath, tgtPath) != 0)
        parameters.Annotations[StringLookup.GetString(988784515)] = null;
    }
    
    var lister = this.FileBulkOperationsService.Value.GetDefaultRenameFileListBuilder(parameters);
    // Only the event args are passed on; the sender is dropped.
    lister.ConfirmationRequired += (o, ea) => onConfirmation(ea);

    var r = await lister.RunBulkOperationAgentAsync(ct);

    // preserve share permissions when a share is renamed
    if (providerShares.IsShareID(parameters.SourceFileNodeID)) {
      // get single item rename operation if any
      var rn = r.OperationItems.FirstOrDefault(n => n.SourceLocation.FileSystemNodeID == parameters.TargetFileNodeID);

      if (rn != null) {
        // Permissions are read from the source share ID after the bulk agent has finished.
        var sharePermissions = await providerShares.GetShareReference(parameters.SourceFileNodeID).GetPermissionsAsync(ct).ConfigureAwait(false);
      
        if (sharePermissions != null)
          rn.Annotations[StringLookup.GetString(988784490)] = sharePermissions;
      }
    }

    return r;
  }
}
