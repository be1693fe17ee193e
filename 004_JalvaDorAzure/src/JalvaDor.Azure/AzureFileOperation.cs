/*
 * Ensures the node named by an operation's source location exists in blob storage, then reports
 * completion. A path whose parent is the provider's root is treated as a container and created if
 * absent. Its permissions come from an annotation if one is present, or else from the project's
 * default access type, but only for a newly created container. Any deeper path is created as a
 * directory. Progress is reported once, at 100 percent, and only after creation succeeds without
 * throwing.
 */
using JalvaDor.Azure.Contracts;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Projects;
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;

internal sealed class AzureFileOperation
{
    [Import]
    private Lazy<IAzureFileSystemService> m_BlobFileSystemService = null;

    public async Task CopyOrMoveAsync(FileOperationParameters p, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
    {
        // The provider is chosen per project; its NormalizeID and GetParentNodeID results decide
        // below whether the path names a container or something nested inside one.
        var inBlobProvider = m_BlobFileSystemService.Value.GetBlobsProvider(p.SourceLocation.Project);
        var inNormalPath = inBlobProvider.NormalizeID(p.SourceLocation.FileSystemNodeID);
        var inParentPath = inBlobProvider.GetParentNodeID(inNormalPath);

        inBlobProvider.AquireClient();

        // Ordinal comparison: a parent equal to the root ID means the path is a top-level
        // container rather than a folder.
        if (inBlobProvider.RootNodeID.Equals(inParentPath, StringComparison.Ordinal))
        {
            var inContainer = inBlobProvider.GetContainerReference(inNormalPath);

            try
            {
                var created = await inContainer.CreateIfNotExistsAsync(cancellationToken).ConfigureAwait(false);
                var o = inBlobProvider.Project.GetNewContainerAccessType();

                // An explicit permissions annotation wins and is applied even when the container
                // already existed; its value must be a BlobContainerPermissions, or the cast
                // throws InvalidCastException.
                if (p.Annotations.TryGetValue(StringLookup.GetString(988786132), out var oPermissionsObj))
                {
                    var oPermissions = (BlobContainerPermissions)oPermissionsObj;
                    await inContainer.SetPermissionsAsync(oPermissions, cancellationToken).ConfigureAwait(false);
                }
                else if (created && o.HasValue)
                {
                    // The project default is applied only to a container this call created, so an
                    // existing container keeps its access level; a null default leaves permissions
                    // untouched.
                    var oPermissions = new BlobContainerPermissions();
                    oPermissions.PublicAccess = o.Value;
                    await inContainer.SetPermissionsAsync(oPermissions, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (StorageException exception)
            {
                var oRequestInformation = exception.RequestInformation;
                var oExtendedInformation = oRequestInformation?.ExtendedErrorInformation;

                // A 409 Conflict with the ContainerBeingDeleted code is rethrown as a plain
                // Exception carrying the HTTP status message; every other storage error propagates
                // unchanged.
                if ((oRequestInformation?.HttpStatusCode == (int)HttpStatusCode.Conflict &&
                    oExtendedInformation?.ErrorCode == StorageErrorCodeStrings.ContainerBeingDeleted))
                {
                    throw new Exception(oRequestInformation.HttpStatusMessage);
                }

                throw;
            }
            finally
            {
                inContainer = null;
            }
        }
        else
        {
            // Deeper paths are passed to CreateDirectoryIfAbsentAsync as a blob directory
            // reference instead of creating a container.
            await StorageBlobExtensions.CreateDirectoryIfAbsentAsync(inBlobProvider.GetBlobDirectoryReference(inNormalPath), cancellationToken).ConfigureAwait(false);
        }

        // Progress is optional; a null reporter skips the report.
        progress?.Report(new FileOperationProgress { CompletionPercentage = 100 });
    }
}
