/*
 * Applies a batch of property edits to the blob storage nodes of one project, one change at a time
 * in array order. Each change's ChangeType is matched against looked-up strings to pick the edit:
 * content type or cache control on a file blob, public access on a container, the service's CORS
 * configuration, or replacing the metadata of a file or container. Blob and container edits fetch
 * current attributes before writing, so the object sent back holds the existing values beside the
 * changed one. An unknown change type or a node of the wrong type throws and stops the batch,
 * while changes already saved stay saved. SetProject must be called before saving.
 */
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.FilesCommon.Cors;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Projects;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

internal sealed class AzureFilePropertySavingProvider : IFilePropertySavingProvider
{
    [Import]
    private IAzureFileSystemService m_BlobFileSystemService = null;

    [Import]
    private IAzureCorsService m_CorsService = null;

    /// <summary>
    /// SaveChangesAsync reads this to pick the blob provider, so SetProject has to come first.
    /// </summary>
    private IProject m_Project;

    public IProject GetProject()
    {
        return m_Project;
    }

    public void SetProject(IProject value)
    {
        m_Project = value;
    }

    public async Task SaveChangesAsync(
        FilePropertyChangeInfo[] changes,
        Action<FilePropertySavingChangesProgressInfo> progress,
        CancellationToken cancellationToken = default)
    {
        if (changes == null)
            throw new ArgumentNullException(StringLookup.GetString(988786421));

        var fileSystemProvider = m_BlobFileSystemService.GetBlobsProvider(GetProject());
        // Counts completed changes for the progress callback.
        var saved = 0;

        foreach (var node in changes)
        {
            var changeType = node.ChangeType;

            if (changeType == StringLookup.GetString(988786407))
            {
                // Content type and cache control exist only on blobs, so the node must be a file;
                // a folder or container throws.
                if (fileSystemProvider.GetNodeByID(node.FileNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.File)
                    throw new Exception();

                var blob = fileSystemProvider.GetBlobReference(node.FileNodeID);
                // Fetching first fills Properties with the current values, so SetPropertiesAsync
                // writes back everything except the one field changed here.
                await blob.FetchAttributesAsync(cancellationToken).ConfigureAwait(false);
                blob.Properties.ContentType = node.NewValue as string;
                await blob.SetPropertiesAsync(cancellationToken).ConfigureAwait(false);
                blob = null;
            }
            else if (changeType == StringLookup.GetString(988784917))
            {
                if (fileSystemProvider.GetNodeByID(node.FileNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.File)
                    throw new Exception();

                var blob = fileSystemProvider.GetBlobReference(node.FileNodeID);
                await blob.FetchAttributesAsync(cancellationToken).ConfigureAwait(false);
                blob.Properties.CacheControl = node.NewValue as string;
                await blob.SetPropertiesAsync(cancellationToken).ConfigureAwait(false);
                blob = null;
            }
            else if (changeType == StringLookup.GetString(988784898))
            {
                if (fileSystemProvider.GetNodeByID(node.FileNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.Container)
                    throw new Exception();

                var container = fileSystemProvider.GetContainerReference(node.FileNodeID);
                var permissions = await container.GetPermissionsAsync(cancellationToken);
                // NewValue must be a BlobContainerPublicAccessType, or the cast throws; the
                // permissions are read first so that only PublicAccess changes.
                permissions.PublicAccess = (Microsoft.WindowsAzure.Storage.Blob.BlobContainerPublicAccessType)node.NewValue;
                await container.SetPermissionsAsync(permissions, cancellationToken).ConfigureAwait(false);
                container = null;
            }
            else if (changeType == StringLookup.GetString(988784934))
            {
                // CORS is set for the whole service of the project, so FileNodeID plays no part in
                // this branch.
                await m_CorsService.SetCorsAsync(
                    fileSystemProvider.Project,
                    fileSystemProvider.ServiceName,
                    (CorsConfiguration)node.NewValue,
                    cancellationToken).ConfigureAwait(false);
            }
            else if (changeType == StringLookup.GetString(988784939))
            {
                CloudBlob blob = null;
                Microsoft.WindowsAzure.Storage.Blob.CloudBlobContainer container = null;

                // Metadata applies to both kinds: a file node uses its blob, and any other node
                // type is treated as a container.
                if (fileSystemProvider.GetNodeByID(node.FileNodeID, FileSystemNodeProperties.Type).NodeType == FileSystemNodeType.File)
                {
                    blob = fileSystemProvider.GetBlobReference(node.FileNodeID);
                    await blob.FetchAttributesAsync().ConfigureAwait(false);
                }
                else
                {
                    container = fileSystemProvider.GetContainerReference(node.FileNodeID);
                    await container.FetchAttributesAsync().ConfigureAwait(false);
                }

                var metadata = (blob != null) ? blob.Metadata : container.Metadata;

                // Clearing before re-adding makes NewValue the complete metadata set: existing
                // {a:1, b:2} with NewValue {b:3} ends as {b:3}, so keys missing from NewValue are
                // deleted.
                metadata.Clear();
                foreach (var metadataKeyPairValue in (System.Collections.Generic.IDictionary<string, string>)node.NewValue)
                    metadata.Add(metadataKeyPairValue.Key, metadataKeyPairValue.Value);

                if (blob != null)
                    await blob.SetMetadataAsync(cancellationToken).ConfigureAwait(false);
                else
                    await container.SetMetadataAsync(cancellationToken).ConfigureAwait(false);

                blob = null;
                container = null;
            }
            else
            {
                throw new Exception();
            }

            // Progress counts changes, not distinct files: two edits to one blob report
            // ProcessedFiles 1 and then 2, with TotalFiles equal to the array length.
            saved++;
            progress?.Invoke(new FilePropertySavingChangesProgressInfo() { TotalFiles = changes.Length, ProcessedFiles = saved });
        }
    }
}
