/*
 * Builds a shareable web link for a file, directory or container in the project's Azure blob
 * storage. The link is either an anonymous URI or a URI carrying a shared access signature.
 * `GetPublicLinkAsync` checks eligibility through `CanGetPublicLink` and forces the signed mode.
 * `RetrieveLinkAsync` can also resolve the Auto mode by reading the container's public access
 * level and then dispatches to the anonymous or signed builder. Both builders use the blob
 * provider to tell blobs, directories and containers apart and to obtain their references.
 */
using System;
using Gapotchenko.FX;
using Gapotchenko.FX.Linq;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.Storage.Blob;

using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;
using JalvaDor.Azure.Contracts.Connection;

using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.PublicLink;

namespace FilePublicLinks
{
    /// <summary>
    /// Registered for composition both under its own type and as an `IFilePublicLinkProvider`.
    /// </summary>
    [Export]
    [Export(typeof(IFilePublicLinkProvider))]
    sealed class AzureFilePublicLinkProvider2 : IFilePublicLinkProvider
    {
        /// <summary>
        /// Lazy imports are resolved only when `.Value` is first read, so construction does not
        /// depend on these services being ready.
        /// </summary>
        [Import]
        Lazy<IAzureFileSystemService> AzureFileSystemService;

        [Import]
        Lazy<IAzureConnectionService> AzureConnectionService;

        /// <summary>
        /// Chooses a mode from the container's public access level, which costs one permissions
        /// request. Off needs a signature. Blob-level access permits anonymous reads of single
        /// blobs but not listing, so it only suits a blob node. Any other level, such as full
        /// container access, is treated as public.
        /// </summary>
        async Task<AzurePublicLinkRetrievalMode> GetPublicLinkRetrievalModeAsync(AzurePublicLinkRetrievalConfiguration configuration, IAzureBlobFileSystemProvider p, CancellationToken cancellationToken)
        {
            var containerID = p.GetParentContainerID(configuration.FileSystemNodeID);
            var permissions = await p.GetContainerReference(containerID).GetPermissionsAsync(cancellationToken).ConfigureAwait(false);

            switch (permissions.PublicAccess)
            {
                case BlobContainerPublicAccessType.Off:
                    return AzurePublicLinkRetrievalMode.SharedAccessSignature;

                case BlobContainerPublicAccessType.Blob:
                    if (p.IsBlobID(configuration.FileSystemNodeID))
                        return AzurePublicLinkRetrievalMode.PublicContainer;
                    else
                        return AzurePublicLinkRetrievalMode.SharedAccessSignature;

                default:
                    return AzurePublicLinkRetrievalMode.PublicContainer;
            }
        }

        /// <summary>
        /// Computes the node's path relative to its parent container from the absolute paths of
        /// both nodes. It then wraps that path in a looked-up format string.
        /// </summary>
        string GetBlobPath(string nodeID, IAzureBlobFileSystemProvider p)
        {
            var containerID = p.GetParentContainerID(nodeID);
            var containerNode = p.GetNodeByID(containerID, FileSystemNodeProperties.Path);
            var node = p.GetNodeByID(nodeID, FileSystemNodeProperties.Path);
            var relativePath = p.GetRelativePathFromAbsolutePath(containerNode.Path, node.Path);
            return string.Format(StringLookup.GetString(988784988), relativePath);
        }

        /// <summary>
        /// A blob links straight to its own URI. A directory links to its container URI with the
        /// relative path appended. Any other node ID is handled as a container.
        /// </summary>
        string GetPublicLinkAnonymous(AzurePublicLinkRetrievalConfiguration configuration, IAzureBlobFileSystemProvider p)
        {
            var nodeID = configuration.FileSystemNodeID;

            string uri;

            if (p.IsBlobID(nodeID))
            {
                var blob = p.GetBlobReference(nodeID);
                uri = blob.Uri.OriginalString;
            }
            else if (p.IsDirectoryID(nodeID))
            {
                var directory = p.GetBlobDirectoryReference(nodeID);
                uri = AppendBlobPath(directory.Container.Uri.OriginalString, GetBlobPath(nodeID, p));
            }
            else
            {
                var container = p.GetContainerReference(nodeID);
                uri = AppendBlobPath(container.Uri.OriginalString, StringLookup.GetString(988785006));
            }

            // The CDN address replaces the storage URI only when the provider returns one; a null
            // result keeps the storage URI.
            if (configuration.ConsiderCdn)
            {
                var cdnUri = p.TryGetCdnUri(uri);
                if (cdnUri != null)
                    uri = cdnUri;
            }

            return uri;
        }

        string GetPublicLinkSigned(AzurePublicLinkRetrievalConfiguration configuration, IAzureBlobFileSystemProvider p)
        {
            var nodeID = configuration.FileSystemNodeID;

            // The start is two days in the past, so the signature is already valid on issue even
            // if a server clock lags by up to two days. Expiry is ten years after that start, so
            // for a link made at time T it ends at T − 2 days + 10 years.
            var sharedAccessStartTime = DateTime.UtcNow.AddDays(-2);
            var sharedAccessEndTime = sharedAccessStartTime.AddYears(10);

            string sas;
            if (p.IsBlobID(nodeID))
            {
                var blob = p.GetBlobReference(nodeID);

                // A blob gets a read-only signature scoped to that blob alone.
                sas = blob.GetSharedAccessSignature(new SharedAccessBlobPolicy
                {
                    Permissions = SharedAccessBlobPermissions.Read,
                    SharedAccessStartTime = sharedAccessStartTime,
                    SharedAccessExpiryTime = sharedAccessEndTime
                });

                return blob.Uri.OriginalString + sas;
            }
            else if (p.IsDirectoryID(nodeID))
            {
                var directory = p.GetBlobDirectoryReference(nodeID);

                // A blob directory has no signature of its own, so a container-wide signature with
                // List permission is issued. The directory is then selected by its path in the
                // query.
                sas = directory.Container.GetSharedAccessSignature(new SharedAccessBlobPolicy
                {
                    Permissions = SharedAccessBlobPermissions.List,
                    SharedAccessStartTime = sharedAccessStartTime,
                    SharedAccessExpiryTime = sharedAccessEndTime
                });

                // The path is escaped because it is placed inside the query string of the URI.
                var path = Uri.EscapeUriString(GetBlobPath(nodeID, p));

                // The leading '?' is stripped so the token can follow the other query parts in the
                // format. For example, "?sv=…&sig=…" becomes "sv=…&sig=…".
                sas = string.Format(StringLookup.GetString(988785035), path, sas.TrimStart('?'));

                return directory.Container.Uri.OriginalString + sas;
            }
            else
            {
                var container = p.GetContainerReference(nodeID);

                sas = container.GetSharedAccessSignature(new SharedAccessBlobPolicy
                {
                    Permissions = SharedAccessBlobPermissions.List,
                    SharedAccessStartTime = sharedAccessStartTime,
                    SharedAccessExpiryTime = sharedAccessEndTime
                });

                // Same container-wide List signature, combined with a fixed looked-up value in
                // place of a directory path.
                sas = string.Format(StringLookup.GetString(988785035), StringLookup.GetString(988785006), sas.TrimStart('?'));

                return container.Uri.OriginalString + sas;
            }
        }

        /// <summary>
        /// Joins URI and path with a single looked-up separator. The separator is appended to the
        /// URI if it is missing, and the path's first character is dropped if the path starts with
        /// the separator.
        /// </summary>
        string AppendBlobPath(string blobUri, string blobPath)
        {
            if (!blobUri.EndsWith(StringLookup.GetString(988785764)))
                blobUri += StringLookup.GetString(988785764);

            if (blobPath.StartsWith(StringLookup.GetString(988785764)))
                blobPath = blobPath.Remove(0, 1);

            return blobUri + blobPath;
        }

        /// <summary>
        /// The blobs provider is obtained per project on each call. Only Auto triggers the
        /// permissions lookup; an explicit mode is used as given.
        /// </summary>
        public async Task<string> RetrieveLinkAsync(AzurePublicLinkRetrievalConfiguration configuration, CancellationToken cancellationToken)
        {
            var p = AzureFileSystemService.Value.GetBlobsProvider(configuration.Project);

            var mode = configuration.Mode;

            if (mode == AzurePublicLinkRetrievalMode.Auto)
                mode = await GetPublicLinkRetrievalModeAsync(configuration, p, cancellationToken).ConfigureAwait(false);

            switch (mode)
            {
                case AzurePublicLinkRetrievalMode.PublicContainer:
                    return GetPublicLinkAnonymous(configuration, p);

                case AzurePublicLinkRetrievalMode.SharedAccessSignature:
                    return GetPublicLinkSigned(configuration, p);

                // Any mode other than the two handled above, including an unresolved value, raises
                // an exception.
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Links are offered only for the matching storage mode and a valid project, and never for
        /// a development-storage connection.
        /// </summary>
        public bool CanGetPublicLink(IProject project, string storageMode)
        {
            if (storageMode != StringLookup.GetString(988785809))
                return false;

            return AzureConnectionService.Value.IsProjectValid(project) &&
                !AzureConnectionService.Value.GetConnectionData(project).IsDevelopmentStorage;
        }

        /// <summary>
        /// Always requests a signed link, so no container permissions are read. The method is not
        /// async, so an ineligible request throws directly to the caller instead of returning a
        /// faulted task.
        /// </summary>
        public Task<string> GetPublicLinkAsync(IProject project, string storageMode, string nodeID, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!CanGetPublicLink(project, storageMode))
                throw new Exception();

            var configuration = new AzurePublicLinkRetrievalConfiguration()
            {
                Project = project,
                FileSystemNodeID = nodeID,
                Mode = AzurePublicLinkRetrievalMode.SharedAccessSignature
            };

            return RetrieveLinkAsync(configuration, cancellationToken);
        }
    }
}
