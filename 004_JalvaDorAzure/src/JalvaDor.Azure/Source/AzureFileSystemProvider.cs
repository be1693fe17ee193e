/*
 * Exposes an Azure blob storage account as a tree of nodes with a root, containers, virtual
 * directories and blobs, and builds, lists, locates and opens them. Every non-root node ID is a
 * type prefix followed by an absolute blob URI, and an ID is recognised only when that URI starts
 * with the account's base URI. Listing flows from GetChildNodes through ListChildNodes to either
 * the root or the directory lister, which turn storage items into nodes via the Build*Node
 * methods. Each Build*Node method fills only the properties named in the requested flags. One
 * CloudBlobClient is created lazily from the project's connection string and shared by all calls,
 * and SetConfiguration discards it and the cached connection data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts.Blobs;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.UI;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local.Images;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Framework;
using JalvaDor.Framework.IO;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using BlobProperties = JalvaDor.Azure.Contracts.Blobs.FileSystem.AzureBlobFileSystemNodeProperties;
using NodeProperties = JalvaDor.Contracts.Files.FileSystem.Provider.FileSystemNodeProperties;

/// <summary>
/// Provides access to MIcrosoft Azure blob storage system.
/// </summary>
sealed partial class AzureBlobFileSystemProvider : AbstractFileSystemProvider, IAzureBlobFileSystemProvider, IFileSystemProvider, IFileSystemContextInfoProvider
{
    /// <summary>
    /// Current provider configuration, read and written under lock(this) in GetConfiguration and
    /// SetConfiguration; replacing it with a different instance resets the cached client and
    /// connection data.
    /// </summary>
    AzureFileSystemProviderConfiguration configuration;

    /// <summary>
    /// Filled by MEF composition through the Import attribute; used to load CDN connection data for
    /// the project.
    /// </summary>
    [Import]
    IAzureConnectionService connectionService;

    /// <summary>
    /// Filled by MEF composition; supplies the small and large images shown for container nodes.
    /// </summary>
    [Import]
    IAzureFileSystemUIService uiService;

    /// <summary>
    /// Filled by MEF composition; supplies blob icons by file extension and the directory icons.
    /// </summary>
    [Import]
    ILocalFileImagesService imagesService;

    /// <summary>
    /// Cached on the first directory node that asks for a small image, then reused for every later
    /// directory node.
    /// </summary>
    object smallDirectoryImage;
    /// <summary>
    /// Cached the same way as smallDirectoryImage, for large directory images.
    /// </summary>
    object largeDirectoryImage;

    /// <summary>
    /// Shared root node whose ID and Path are both RootNodeID; GetNodeByID returns this same
    /// instance whatever properties are requested.
    /// </summary>
    readonly IFileSystemNode rootNode = new AzureBlobFileSystemNode { ID = RootNodeID, Name = RootNodeName, Path = RootNodeID };

    public AzureBlobFileSystemProvider()
    {
    }

    /// <summary>
    /// Only container IDs may be deleted with content; directory, blob and root IDs give false.
    /// </summary>
    public override bool CanDeleteNonEmpty(string path)
    {
        return IsContainerID(path);
    }

    /// <summary>
    /// The root takes only containers and a blob takes no children. Any other ID, such as a
    /// container or virtual directory, takes both folders and blobs.
    /// </summary>
    public override FileSystemNodeType GetAllowedChildNodeTypes(string parentID)
    {
        if (RootNodeID.Equals(parentID, StringComparison.Ordinal))
        {
            return FileSystemNodeType.Container;
        }
        if (IsBlobID(parentID))
            return FileSystemNodeType.None;
        return FileSystemNodeType.Container | FileSystemNodeType.File;
    }

    public override string GetChildFileTerm(string parentNodeID, TermCompositionFlags flags = 0)
    {
        // Without the IncludeGenericTerms flag the short term is used; the parent ID does not
        // affect the result.
        if (((flags & TermCompositionFlags.IncludeGenericTerms) != TermCompositionFlags.IncludeGenericTerms))
        {
            return "Blob";
        }
        return "Azure Blob";
    }

    public override string GetChildContainerTerm(string parentNodeID, TermCompositionFlags flags = 0)
    {
        // Directly under the root a child container is an Azure container; at any deeper level it
        // is a virtual folder, so the wording changes with the parent.
        var includeGenericTerms = ((flags & TermCompositionFlags.IncludeGenericTerms) == TermCompositionFlags.IncludeGenericTerms);
        if (RootNodeID.Equals(parentNodeID, StringComparison.Ordinal))
        {
            if (!includeGenericTerms)
                return "Container";
            return "Blob Container";
        }
        if (!includeGenericTerms)
            return "Folder";
        return "Azure Folder";
    }

    public override string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters)
    {
        // Under the root only containers can be created, and they must satisfy the container
        // naming rules.
        if (IsRootNodeID(parameters.ParentID))
        {
            if (parameters.NodeType == FileSystemNodeType.Container)
                return ValidateContainerName(parameters.NodeName);
            return "Wrong node type.";
        }
        else
        {
            // Below a container, names are rejected if they contain '/', which would split them
            // into extra virtual folders, or the RootNodeID text; a null result means the name is
            // accepted.
            if (parameters.NodeName.Contains("/") || parameters.NodeName.Contains(RootNodeID))
                return "Syntax of the node name is invalid.";
            return null;
        }
    }

    public AzureFileSystemProviderConfiguration GetConfiguration()
    {
        lock (this)
        {
            return configuration;
        }
    }

    public void SetConfiguration(AzureFileSystemProviderConfiguration value)
    {
        lock (this)
        {
            // Passing the same instance again is a no-op, so the cached client survives.
            if (ReferenceEquals(value, configuration))
                return;
            configuration = value;
            // Both caches are cleared so the next request rebuilds them from the new
            // configuration's project.
            connectionData = null;
            blobClient = null;
        }
    }

    Microsoft.WindowsAzure.Storage.Blob.CloudBlobClient blobClient;

    /// <summary>
    /// Creates the client on first use and returns the same instance afterwards, until
    /// SetConfiguration clears it.
    /// </summary>
    CloudBlobClient EnsureBlobClient()
    {
        if (blobClient == null)
            blobClient = CreateBlobClient();
        return blobClient;
    }

    CloudBlobClient CreateBlobClient()
    {
        // The connection string comes from the configured project, so SetConfiguration must have
        // supplied a configuration before the first storage call.
        var storageAccount = CloudStorageAccount.Parse(
            GetConfiguration().Project.GetProperty(AzureProjectProperties.ConnectionStringPropertyName));

        var result = storageAccount.CreateCloudBlobClient();
        // The application MUST NOT use any retry policies, as the follow-up request would hardly have succeeded immediately.
        result.DefaultRequestOptions.RetryPolicy = new NoRetry();
        // Each request made with the default options gets a 30 second server-side timeout.
        result.DefaultRequestOptions.ServerTimeout = TimeSpan.FromSeconds(30);

        return result;
    }

    /// <summary>
    /// Acquires a client instance.
    /// </summary>
    /// <remarks>
    /// <para>When you use a client instance, you need to dispose it using <see cref="RevokeClient"/> once your work is finished.</para>
    /// <para>Performance note: this function is lightweight enough so you can safely avoid client caching
    /// to keep your source code tidy.</para>
    /// </remarks>
    public CloudBlobClient AquireClient()
    {
        // Returns the shared cached client rather than a new one, so RevokeClient has nothing to
        // release and callers may pair the two calls freely.
        return EnsureBlobClient();
    }

    /// <summary>
    /// Revokes a client instance.
    /// </summary>
    /// <param name="client">The client interface.</param>
    public void RevokeClient(CloudBlobClient client)
    {
    }

    #region IFileSystemProvider

    protected override string RootPath()
    {
        // Root paths are expressed by the root node ID itself.
        return RootNodeID;
    }

    protected override Uri BasePath
    {
        get
        {
            // Path on blob storage is always: http://example.blob.core.windows.net/
            return EnsureBlobClient().BaseUri;
        }
    }

    protected override IFileSystemNode RootNode
    {
        get { return rootNode; }
    }

    public override IEnumerable<IFileSystemNode> GetChildNodes(string parentNodeID, FileSystemChildNodeRetrievalOptions options, NodeProperties properties)
    {
        // No blob data properties are requested here, so ordinary listings never ask for the blob
        // type.
        return ListChildNodes(parentNodeID, options, properties, (BlobProperties)0);
    }

    IEnumerable<IAzureBlobFileSystemNode> ListChildNodes(string parentNodeID, FileSystemChildNodeRetrievalOptions options, NodeProperties properties, BlobProperties dataProperties)
    {
        var client = AquireClient();
        try
        {
            // A null options object falls back to the default retrieval options.
            if (options == null)
                options = FileSystemChildNodeRetrievalOptions.Default;

            // The root lists containers, and any other ID is treated as a container or virtual
            // directory.
            if (IsRootNodeID(parentNodeID))
            {
                return ListRootChildren(client, options, properties, dataProperties);
            }
            else
            {
                return ListDirectoryChildren(client, parentNodeID, options, properties, dataProperties);
            }
        }
        finally
        {
            // The returned sequences are LINQ queries, so most node building happens later, when
            // the caller enumerates them.
            RevokeClient(client);
        }
    }

    IEnumerable<IAzureBlobFileSystemNode> ListRootChildren(CloudBlobClient client, FileSystemChildNodeRetrievalOptions options, NodeProperties properties, BlobProperties dataProperties)
    {
        var result = Enumerable.Empty<IAzureBlobFileSystemNode>();

        // The container list is wrapped in Lazy so it is requested only when one of the branches
        // below actually needs it.
        var d = new Lazy<IEnumerable<CloudBlobContainer>>(() => client.ListContainers());

        // A filter of None means no filtering, so containers are included unless the filter
        // explicitly leaves out Container.
        if (options.NodeTypeFilter == FileSystemNodeType.None || options.NodeTypeFilter.HasFlag(FileSystemNodeType.Container))
        {
            result = result.Concat(
                from c in d.Value
                select BuildContainerNode(
                    client,
                    BlobFileSystemNodeIDs.ContainerPrefix + ToNodePathFromUri(c.Uri.AbsoluteUri, true).TrimEnd(new[] { '/' }),
                    properties,
                    dataProperties));
        }

        // In AllChildren mode the contents of every container are appended after the containers
        // themselves, giving a flat listing of the whole account.
        if (options.RetrievalMode == FileSystemChildNodeRetrievalMode.AllChildren)
        {
            result = result.Concat(
                from c in d.Value
                from n in ListDirectoryChildren(
                    client,
                    BlobFileSystemNodeIDs.ContainerPrefix + ToNodePathFromUri(c.Uri.AbsoluteUri, true).TrimEnd(new[] { '/' }),
                    options,
                    properties,
                    dataProperties)
                select n);
        }

        return result;
    }

    /// <summary>
    /// Derives virtual folder identifier based on a given Azure URI.
    /// </summary>
    /// <param name="client">The Azure blob client.</param>
    /// <param name="uri">Blob storage path.</param>
    /// <param name="failIfNotVirtual">Whether to fail the operation if the URI does not represent a virtual folder URI.</param>
    /// <returns>
    /// The virtual folder identifier or <c>null</c> if URI is not virtual folder-based.
    /// </returns>
    /// <remarks>
    /// <para>Azure SDK is notorious for not giving a proper way to handle the difference
    /// between virtual folders and physical container folders. This difference is critically important
    /// in case of Azure blob storage. So to handle this "contradiction" between an API and a problem
    /// we have to manually convert container URI path into virtual path.</para>
    /// </remarks>
    string ToBlobPath(CloudBlobClient client, string uri, bool failIfNotVirtual)
    {
        // When failIfNotVirtual is set, only a trailing slash is appended; null is returned solely
        // when the URI lies outside the client's base URI.
        if (failIfNotVirtual && !uri.EndsWith("/"))
        {
            uri = uri + "/";
        }

        // The base URI is compared case-insensitively, and a URI belonging to another account
        // yields null.
        var baseUri = client.BaseUri.ToString();
        // Remove storage name.
        if (!uri.StartsWith(baseUri, StringComparison.InvariantCultureIgnoreCase))
        {
            return null;
        }
        uri = GetRelativePathFromAbsolutePath(baseUri, uri);
        // The relative part is unescaped and given a leading '/', and then the trailing '/' is
        // dropped. For example, a relative part of 'photos/a%20b/' becomes '/photos/a b'.
        var path = Uri.UnescapeDataString(uri);
        if (!path.StartsWith("/"))
        {
            path = "/" + path;
        }
        // Remove slash at end for directories.
        return path.TrimEnd('/');
    }

    /// <summary>
    /// Retrieves list of nodes inside directory.
    /// </summary>
    /// <param name="client">The Azure blob client.</param>
    /// <param name="id">The directory node id.</param>
    /// <param name="options">The retrieval options.</param>
    /// <param name="properties">The properties.</param>
    /// <param name="dataProperties">Data properties of a node.</param>
    /// <returns>The list of node.</returns>
    IEnumerable<IAzureBlobFileSystemNode> ListDirectoryChildren(CloudBlobClient client, String id, FileSystemChildNodeRetrievalOptions options, NodeProperties properties, BlobProperties dataProperties)
    {
        // Storage listings filter only by prefix, so any pattern other than empty or '*' is
        // rejected.
        if (!string.IsNullOrEmpty(options.FilterPattern) && options.FilterPattern != "*")
        {
            // Blob storage don't support file system pattern.
            throw new NotSupportedException("Not supported");
        }

        string parentPath;
        string baseUriPrefixPath;

        // A directory ID is tried first. A container ID is accepted in its place, and its URI
        // serves as the directory, while any other ID throws.
        var directoryId = ExtractDirectoryPath(id);
        if (directoryId == null)
        {
            var containerId = ExtractContainerPath(id);
            if (containerId == null)
                throw new Exception(String.Format("ID '{0}' is unrecognized.", id));
            directoryId = containerId;
        }
        // Despite its name, parentPath holds the client's delimiter, which is used below to
        // normalise both paths.
        parentPath = client.DefaultDelimiter;

        // Full directory URI with a trailing delimiter, passed to WrapBlobItems in AllChildren
        // mode.
        var parentDirPath = directoryId.ToString();
        if (!parentDirPath.EndsWith(parentPath))
        {
            parentDirPath += parentPath;
        }
        // The listing prefix must read container/dir/ relative to the account. For example, a
        // relative path of '/photos/2020' becomes 'photos/2020/', which is then unescaped before
        // being passed to ListBlobs.
        baseUriPrefixPath = GetRelativePathFromAbsolutePath(client.BaseUri.ToString(), directoryId);
        if (baseUriPrefixPath.StartsWith(parentPath))
        {
            baseUriPrefixPath = baseUriPrefixPath.Remove(0, 1);
        }
        if (!baseUriPrefixPath.EndsWith(parentPath))
        {
            baseUriPrefixPath = baseUriPrefixPath + parentPath;
        }

        IEnumerable<IAzureBlobFileSystemNode> result = null;

        // Both AllChildren and FlatListing ask storage for a flat listing without virtual
        // directory items, but only AllChildren goes through WrapBlobItems below.
        bool flat = options.RetrievalMode == FileSystemChildNodeRetrievalMode.AllChildren
                    || options.RetrievalMode == FileSystemChildNodeRetrievalMode.FlatListing;

        // With a prefix that starts with the container name, the client lists within that
        // container, either flat or one delimiter level deep.
        var blobItems = client.ListBlobs(
            Uri.UnescapeDataString(baseUriPrefixPath),
            flat
            );

        // Flat items are wrapped together with the parent directory path and options before each
        // one is mapped to a node.
        if (options.RetrievalMode == FileSystemChildNodeRetrievalMode.AllChildren)
        {
            // "Flatten Blob Items" retrieval.
            result = WrapBlobItems(client, parentDirPath, blobItems, options)
                    .Select(item => CreateNodeFromBlobItem(client, item, properties, dataProperties));
        }
        else
        {
            // "Virtual Directory" retrieval.

            result = blobItems
                .SelectMany(item => CreateBlobListing(client, item, options, properties, dataProperties));
        }

        return result;
    }

    /// <summary>
    /// Special behavior is applicable if URI represents virtual folder.
    /// </summary>
    static bool IsFolderPath(string path)
    {
        // True when the path ends with one of three marker strings from BlobFileSystemNodeIDs;
        // BuildBlobNode uses this to flag such blobs as VirtualDirectoryFile.
        if (path.EndsWith(BlobFileSystemNodeIDs.RawBlobIDPrefix, StringComparison.Ordinal))
        {
            return true;
        }

        if (path.EndsWith(BlobFileSystemNodeIDs.ZipBlobIDPrefix, StringComparison.Ordinal))
        {
            return true;
        }

        if (path.EndsWith(BlobFileSystemNodeIDs.DirectoryBlobIDSuffix, StringComparison.Ordinal))
        {
            return true;
        }

        return false;
    }

    IAzureBlobFileSystemNode CreateNodeFromBlobItem(CloudBlobClient client, IListBlobItem item, NodeProperties properties, BlobProperties dataProperties)
    {
        // A blob item becomes a file node with ID FlatFilePrefix plus its node path.
        var blob = item as ICloudBlob;
        if (blob != null)
        {
            return BuildBlobNode(
                client: client,
                nodeId: BlobFileSystemNodeIDs.FlatFilePrefix + ToNodePathFromUri(blob.Uri.AbsoluteUri, true),
                blob: blob,
                properties: properties,
                dataProperties: dataProperties);
        }
        // A directory item becomes a folder node, and its trailing delimiter is removed from the
        // ID.
        var directory = item as CloudBlobDirectory;
        if (directory != null)
        {
            return BuildDirectoryNode(
                client: client,
                nodeId: BlobFileSystemNodeIDs.FlatFolderPrefix + ToNodePathFromUri(directory.Uri.AbsoluteUri, true).TrimEnd(new[] { client.DefaultDelimiter[0] }),
                properties: properties,
                dataProperties: dataProperties
                );
        }
        // Any other kind of list item yields null.
        return null;
    }

    string ExtractContainerPath(string path)
    {
        // Returns the absolute container URI embedded in the ID, or null if the prefix or account
        // does not match.
        return TrimIdPrefix(path, BlobFileSystemNodeIDs.ContainerPrefix);
    }

    string ExtractDirectoryPath(string path)
    {
        return TrimIdPrefix(path, BlobFileSystemNodeIDs.FlatFolderPrefix);
    }

    string ExtractBlobPath(string path)
    {
        return TrimIdPrefix(path, BlobFileSystemNodeIDs.FlatFilePrefix);
    }

    /// <summary>
    /// Removes the given prefix and checks that what remains is an absolute URI under this account.
    /// The result keeps the full URI, and null means the prefix is absent or the account differs.
    /// </summary>
    string TrimIdPrefix(string path, string prefix)
    {
        string id = RemovePrefix(path, prefix);
        if (id == null)
        {
            return null;
        }
        var baseUri = BasePath.ToString();
        if (!id.StartsWith(baseUri, StringComparison.InvariantCultureIgnoreCase))
        {
            return null;
        }
        return id;
    }

    public bool IsContainerID(string nodeID)
    {
        // An empty remainder after the prefix also counts as not a container.
        return !string.IsNullOrEmpty(ExtractContainerPath(nodeID));
    }

    public bool IsDirectoryID(string nodeID)
    {
        return !string.IsNullOrEmpty(ExtractDirectoryPath(nodeID));
    }

    public bool IsBlobID(string nodeID)
    {
        return !string.IsNullOrEmpty(ExtractBlobPath(nodeID));
    }

    /// <summary>
    /// Retrieves a blob reference from an identifier.
    /// </summary>
    public CloudBlob GetBlobReference(string nodeID)
    {
        // The client is used only for its credentials; the blob is addressed by the absolute URI
        // taken from the ID.
        var client = AquireClient();
        try
        {
            var uri = ExtractBlobPath(nodeID);
            if (String.IsNullOrEmpty(uri))
            {
                throw new ArgumentException(Resources.Message_BlobIdIsUnrecognized);
            }
            return new CloudBlob(new Uri(uri), client.Credentials);
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Retrieves a blob directory reference from an identifier.
    /// </summary>
    public CloudBlobDirectory GetBlobDirectoryReference(string nodeID)
    {
        var client = AquireClient();
        try
        {
            // Only directory IDs are accepted here; container IDs throw even though they also
            // denote folders.
            var directoryId = ExtractDirectoryPath(nodeID);
            if (string.IsNullOrEmpty(directoryId))
            {
                throw new ArgumentException(Resources.Message_BlobIdIsUnrecognized);
            }

            return GetDirectoryReferenceFromID(client, directoryId);
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Retrieves a blob container reference from an identifier.
    /// </summary>
    public CloudBlobContainer GetContainerReference(string nodeID)
    {
        var client = AquireClient();
        try
        {
            var containerID = ExtractContainerPath(nodeID);
            if (string.IsNullOrEmpty(containerID))
            {
                throw new ArgumentException(Resources.Message_BlobIdIsUnrecognized);
            }

            // The base URI is given a trailing delimiter so that stripping it leaves a bare
            // container name. For example, '<base>/photos' becomes 'photos'.
            var uri = client.BaseUri.ToString();
            if (!uri.EndsWith(client.DefaultDelimiter))
                uri += client.DefaultDelimiter;

            var storageNodeID = containerID.Replace(uri, String.Empty);
            return client.GetContainerReference(storageNodeID);
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Splits the path relative to the account at its first delimiter into a container and a
    /// directory. For example, 'photos/2020/jan' becomes container 'photos' and directory
    /// '2020/jan', which is unescaped before use.
    /// </summary>
    CloudBlobDirectory GetDirectoryReferenceFromID(CloudBlobClient client, string folderID)
    {
        var uri = client.BaseUri.ToString();
        if (!uri.EndsWith(client.DefaultDelimiter))
            uri += client.DefaultDelimiter;

        var storageFolderPath = folderID.Replace(uri, String.Empty);

        int index = storageFolderPath.IndexOf(client.DefaultDelimiter);
        // A path without any delimiter names only a container, so no directory can be built from
        // it.
        if (index == -1)
            throw new InvalidOperationException();

        string directoryPath = storageFolderPath.Substring(index + 1, storageFolderPath.Length - index - 1);
        storageFolderPath = storageFolderPath.Substring(0, index);
        return client.GetContainerReference(storageFolderPath).GetDirectoryReference(Uri.UnescapeDataString(directoryPath));
    }

    public override string GetParentNodeID(string nodeID)
    {
        // The root has no parent, and every container sits directly under the root.
        if (IsRootNodeID(nodeID))
        {
            return null;
        }

        if (IsContainerID(nodeID))
        {
            return RootNode.ID;
        }

        var blobPath = ExtractBlobPath(nodeID);
        if (blobPath != null)
        {
            // A block blob reference is built only to read its parent and container from the URI;
            // no request is sent here.
            var blob = new CloudBlockBlob(new Uri(blobPath));
            // When the blob's parent is a virtual directory rather than the container itself, the
            // parent is that directory.
            if (blob.Parent != null && blob.Parent.Uri != blob.Parent.Container.Uri)
            {
                return BlobFileSystemNodeIDs.FlatFolderPrefix + ToNodePathFromUri(blob.Parent.Uri.AbsoluteUri, true).TrimEnd(new[] { '/' });
            }
            // When the container name reported by the SDK equals RootNodeID but the URI segment
            // before the blob name is not that name, the blob has no explicit container segment
            // and belongs to the root node.
            if (blob.Container.Name == RootNodeID &&
                blob.Uri.Segments.Length >= 2 &&
                blob.Uri.Segments[blob.Uri.Segments.Length - 2].Trim(new[] { '\\', '/' }) != blob.Container.Name)
            {
                return RootNode.ID;
            }
            return BlobFileSystemNodeIDs.ContainerPrefix + ToNodePathFromUri(blob.Container.Uri.AbsoluteUri, true).TrimEnd(new[] { '/' });
        }

        var directoryPath = ExtractDirectoryPath(nodeID);
        if (directoryPath != null)
        {
            // A dummy blob named 'placeholder' is placed under the directory so that its Parent is
            // the directory itself, which gives access to the directory's own parent and
            // container.
            if (!directoryPath.EndsWith("/"))
                directoryPath += "/";

            var directory = new CloudBlockBlob(new Uri(CombinePaths(directoryPath, "placeholder"))).Parent;
            var containerPath = ToNodePathFromUri(directory.Container.Uri.AbsoluteUri, true);

            // A directory whose parent is missing or is the container root sits directly under the
            // container.
            if (directory.Parent == null || directory.Parent.Uri == directory.Parent.Container.Uri)
            {
                return BlobFileSystemNodeIDs.ContainerPrefix + containerPath.TrimEnd(new[] { '/' });
            }

            var parentPath = ToNodePathFromUri(directory.Parent.Uri.AbsoluteUri, true);
            // If the parent path differs from the container path plus '/', the parent is another
            // virtual directory.
            if (!string.Equals(parentPath, containerPath + "/", StringComparison.Ordinal))
            {
                return BlobFileSystemNodeIDs.FlatFolderPrefix + parentPath.TrimEnd(new[] { '/' });
            }
            return BlobFileSystemNodeIDs.ContainerPrefix + containerPath.TrimEnd(new[] { '/' });
        }

        // IDs that are neither root, container, blob nor directory are rejected.
        throw new Exception(String.Format("ID '{0}' is unrecognized.", nodeID));
    }

    IAzureBlobFileSystemNode BuildContainerNode(CloudBlobClient client, string nodeId, NodeProperties properties, BlobProperties dataProperties)
    {
        var node = new AzureBlobFileSystemNode();

        if ((properties & NodeProperties.ID) != 0)
        {
            node.ID = nodeId;
        }

        var containerPath = ExtractContainerPath(nodeId);
        // The path is computed at most once and shared by the Path and Name properties, and it is
        // computed only when one of them is requested.
        var path = new Lazy<string>(() => ToBlobPath(client, containerPath, true));

        if ((properties & NodeProperties.Path) != 0)
        {
            node.Path = path.Value;
        }

        if ((properties & NodeProperties.Type) != 0)
        {
            node.NodeType = FileSystemNodeType.Container;
        }

        if ((properties & NodeProperties.FileTypeSmallImage) != 0)
        {
            node.FileTypeSmallImage = uiService.ContainerSmallImage;
        }

        if ((properties & NodeProperties.FileTypeLargeImage) != 0)
        {
            node.FileTypeLargeImage = uiService.ContainerLargeImage;
        }

        if ((properties & NodeProperties.Name) != 0)
        {
            // The container name is the path without its surrounding delimiters. For example,
            // '/photos' becomes 'photos'.
            node.Name = path.Value.Trim(new[] { client.DefaultDelimiter[0] });
        }

        return node;
    }

    IAzureBlobFileSystemNode BuildBlobNode(CloudBlobClient client, string nodeId, ICloudBlob blob, NodeProperties properties, BlobProperties dataProperties)
    {
        var node = new AzureBlobFileSystemNode();

        if ((properties & NodeProperties.ID) != 0)
        {
            node.ID = nodeId;
        }

        // The blob URI is recovered from the ID, so nodeId must carry FlatFilePrefix even when the
        // ID property itself is not requested.
        var uri = ExtractBlobPath(nodeId);
        var path = new Lazy<string>(() => ToBlobPath(client, uri, false));

        if ((properties & NodeProperties.Path) != 0)
        {
            node.Path = path.Value;
        }

        string name;
        int index;
        var delimiter = client.DefaultDelimiter;
        if ((properties & NodeProperties.Name) != 0)
        {
            // The name is the text after the last delimiter. For example, '/photos/2020/a.jpg'
            // gives 'a.jpg'; a path without a delimiter throws.
            name = path.Value;
            index = name.LastIndexOf(delimiter);
            if (index == -1)
                throw new Exception();
            node.Name = name.Substring(index + 1, name.Length - index - 1);
        }

        // Include attributes before NodeType determination below...
        if (((properties & NodeProperties.Attributes) != 0) && IsFolderPath(uri))
        {
            node.Attributes |= FileSystemNodeAttributes.VirtualDirectoryFile;
        }

        if ((properties & NodeProperties.FileTypeSmallImage) != 0)
        {
            // Blob icons are chosen by file extension, so a blob named 'a.jpg' gets the image
            // associated with '.jpg'.
            node.FileTypeSmallImage = imagesService.GetImageAssociatedWithFileExtension(
                LocalFileImageType.SmallIcon,
                PathEx.GetExtensionNoChecks(path.Value));
        }

        if ((properties & NodeProperties.FileTypeLargeImage) != 0)
        {
            node.FileTypeLargeImage = imagesService.GetImageAssociatedWithFileExtension(
                LocalFileImageType.LargeIcon,
                PathEx.GetExtensionNoChecks(path.Value));
        }

        if ((properties & NodeProperties.Type) != 0)
        {
            node.NodeType = FileSystemNodeType.File;
        }

        // Data properties.

        bool getSize = (properties & NodeProperties.Size) != 0;
        bool getLastModificationTime = (properties & NodeProperties.LastModificationTimeUtc) != 0;
        bool getChecksum = (properties & NodeProperties.Checksum) != 0;
        bool getContentType = (properties & NodeProperties.ContentType) != 0;
        // Blob type is the only flag taken from dataProperties; every other data flag comes from
        // the common node properties.
        bool getBlobType = (dataProperties & BlobProperties.BlobType) != 0;
        bool getCacheControl = (properties & NodeProperties.CacheControl) != 0;

        bool fetchedAttributes = false;

        // A blob from a listing already carries its properties, but a null blob, as passed by
        // GetNodeByID, is loaded from the server only when some data property is wanted. That load
        // also fills the attributes, which avoids a second fetch for the checksum.
        if (blob == null && (getSize || getLastModificationTime || getChecksum || getContentType || getBlobType || getCacheControl))
        {
            blob = client.GetBlobReferenceFromServer(new Uri(uri));
            fetchedAttributes = true;
        }

        if (getSize)
        {
            node.Size = blob.Properties.Length;
        }

        if (getBlobType)
        {
            // Blob types other than the three listed leave BlobType unset.
            switch (blob.BlobType)
            {
                case BlobType.BlockBlob:
                    node.BlobType = "Block";
                    break;
                case BlobType.PageBlob:
                    node.BlobType = "Page";
                    break;
                case BlobType.Unspecified:
                    node.BlobType = "Unknown";
                    break;
            }
        }

        if (getChecksum)
        {
            // For a blob that came from a listing, the attributes are fetched again before the MD5
            // is read.
            if (!fetchedAttributes)
            {
                blob.FetchAttributes();
            }
            node.Checksum = blob.Properties.ContentMD5;
        }
        if (getContentType)
        {
            node.ContentType = blob.Properties.ContentType;
        }
        if (getLastModificationTime)
        {
            // A missing modification time stays null instead of defaulting to a date.
            if (blob.Properties.LastModified == null)
            {
                node.LastModificationTimeUtc = null;
            }
            else
            {
                node.LastModificationTimeUtc = blob.Properties.LastModified.Value.UtcDateTime;
            }
        }
        if (getCacheControl)
        {
            node.CacheControl = blob.Properties.CacheControl;
        }
        return node;
    }

    IAzureBlobFileSystemNode BuildDirectoryNode(CloudBlobClient client, string nodeId, NodeProperties properties, BlobProperties dataProperties)
    {
        var node = new AzureBlobFileSystemNode();
        string delimiter;
        if ((properties & NodeProperties.ID) != 0)
        {
            node.ID = nodeId;
        }

        var directoryPath = ExtractDirectoryPath(nodeId);
        // The path is computed lazily with a trailing slash appended, and it is shared by Path and
        // Name.
        var path = new Lazy<string>(() => ToBlobPath(client, directoryPath, true));

        if ((properties & NodeProperties.Path) != 0)
        {
            node.Path = path.Value;
        }

        if ((properties & NodeProperties.Type) != 0)
        {
            node.NodeType = FileSystemNodeType.Container;
        }

        if ((properties & NodeProperties.Name) != 0)
        {
            delimiter = client.DefaultDelimiter;
            // The trailing delimiter is trimmed before the last segment is taken. For example,
            // '/photos/2020/' gives '2020'.
            var p = path.Value.TrimEnd(new[] { delimiter[0] });
            int index = p.LastIndexOf(delimiter);
            if (index == -1)
                throw new Exception();
            node.Name = p.Substring(index + 1, p.Length - index - 1);
        }

        if ((properties & NodeProperties.Attributes) != 0)
        {
            // Nodes whose ID is not a container ID are marked as virtual directories.
            if (!IsContainerID(nodeId))
            {
                node.Attributes = FileSystemNodeAttributes.VirtualDirectory;
            }
        }

        if ((properties & NodeProperties.FileTypeSmallImage) != 0)
        {
            // Directory images do not depend on the node, so the first one loaded is cached in the
            // field.
            if (this.smallDirectoryImage == null)
                this.smallDirectoryImage = imagesService.GetDirectoryImage(DirectoryImageType.SmallIconClosed, null);
            node.FileTypeSmallImage = this.smallDirectoryImage;
        }
        if ((properties & NodeProperties.FileTypeLargeImage) != 0)
        {
            if (this.largeDirectoryImage == null)
                this.largeDirectoryImage = (object)imagesService.GetDirectoryImage(DirectoryImageType.LargeIconClosed, null);
            node.FileTypeLargeImage = this.largeDirectoryImage;
        }

        return node;
    }

    /// <summary>
    /// Retrieves a node by the specified ID.
    /// </summary>
    /// <param name="nodeID">The nodeID of the node to retrieve.</param>
    /// <param name="properties">The requested node properties.</param>
    /// <returns>The retrieved node.</returns>
    public override IFileSystemNode GetNodeByID(string nodeID, NodeProperties properties)
    {
        // The common interface carries no blob data properties, so none are requested.
        return GetNodeByID(nodeID, properties, 0);
    }

    public IAzureBlobFileSystemNode GetNodeByID(string nodeID, NodeProperties properties, BlobProperties dataProperties)
    {
        var client = AquireClient();
        try
        {
            // The checks run in this order: root, container, blob, then directory; an unmatched ID
            // throws.
            if (IsRootNodeID(nodeID))
            {
                // Root node.

                return (IAzureBlobFileSystemNode)this.RootNode;
            }
            else if (IsContainerID(nodeID))
            {
                var id = nodeID;
                return BuildContainerNode(client, id, properties, dataProperties);
            }
            else if (IsBlobID(nodeID))
            {
                var uri = nodeID;
                // Passing a null blob makes BuildBlobNode fetch the blob from the server only if
                // data properties are requested.
                return BuildBlobNode(client, uri, null, properties, dataProperties);
            }
            else if (IsDirectoryID(nodeID))
            {
                var id = nodeID;
                return BuildDirectoryNode(client, id, properties, dataProperties);
            }
            else
            {
                throw new Exception(String.Format("ID '{0}' is unrecognized.", nodeID));
            }
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Gets the project associated with this instance of file system provider.
    /// </summary>
    public override IProject Project
    {
        get
        {
            // The configuration is read here without the lock used by GetConfiguration.
            if (configuration != null)
                return configuration.Project;
            return null;
        }
    }

    public override string ServiceName
    {
        get { return "Blobs"; }
    }

    public override bool DoesNodeExist(string path)
    {
        try
        {
            if (IsRootNodeID(path))
            {
                return true;
            }

            // Normalising lowercases and validates the container name and can throw; any
            // exception, including a failed storage call, makes the result false.
            path = NormalizeID(path);

            if (IsBlobID(path))
            {
                return GetBlobReference(path).Exists();
            }
            else if (IsDirectoryID(path))
            {
                // A virtual directory exists only while it holds at least one blob.
                return StorageBlobExtensions.DirectoryHasBlobs(GetBlobDirectoryReference(path), null, null);
            }
            else if (IsContainerID(path))
            {
                return GetContainerReference(path).Exists();
            }
        }
        catch
        {
        }

        return false;
    }

    public override string GetNodeIDFromPath(string path, FileSystemNodeType type)
    {
        var client = AquireClient();
        try
        {
            // The node type decides the ID prefix, so None is rejected first.
            if (type == FileSystemNodeType.None)
            {
                throw new ArgumentException(Resources.Message_NodeTepIsNotSet);
            }
            else if (path == "/")
            {
                // '/' means the root, and it is accepted only as a container.
                if (type != FileSystemNodeType.Container)
                {
                    throw new Exception();
                }
                return RootNode.ID;
            }
            else
            {
                // Path to blob.
                var uri = CombinePaths(client.BaseUri.ToString(), this.ToNodePath(path, true));
                // The ID embeds the full URI, so a File type yields FlatFilePrefix plus the base
                // URI combined with the node path.
                if (type == FileSystemNodeType.File)
                {
                    return BlobFileSystemNodeIDs.FlatFilePrefix + uri;
                }
                else
                {
                    // After trimming spaces and slashes, a path with no '/' names a container and
                    // anything deeper names a virtual directory. For example, 'photos' becomes a
                    // container ID and 'photos/2020' becomes a directory ID.
                    if (path.Trim(new[] { ' ', '\\', '/' }).Count(ch => ch == '/') == 0)
                    {
                        return (BlobFileSystemNodeIDs.ContainerPrefix + uri).TrimEnd(new[] { client.DefaultDelimiter[0] });
                    }
                    else
                    {
                        return BlobFileSystemNodeIDs.FlatFolderPrefix + uri;
                    }
                }
            }
        }
        finally
        {
            RevokeClient(client);
        }
    }

    public string GetNodeUriByID(string nodeID)
    {
        var client = AquireClient();
        try
        {
            if (IsRootNodeID(nodeID))
            {
                // IDs embed absolute URIs, so the root maps to the base URI and every other ID
                // maps to its URI once the prefix is removed.
                return client.BaseUri.ToString();
            }
            else
            {
                var blobID = ExtractBlobPath(nodeID);
                if (blobID != null)
                    return blobID;

                var folderID = ExtractContainerPath(nodeID);
                if (folderID != null)
                    return folderID;

                var directoryID = ExtractDirectoryPath(nodeID);
                if (directoryID != null)
                    return directoryID;
            }
            // Reached when the ID matches no known prefix for this account.
            throw new InvalidOperationException();
        }
        finally
        {
            RevokeClient(client);
        }
    }

    public string NormalizeID(string id)
    {
        // Only Path is requested, so building a blob node here makes no server call.
        var path = GetNodeByID(id, NodeProperties.Path).Path;
        string firstSegment;

        if (IsContainerID(id))   // Container ID
        {
            // For a container the whole path is the name, which is lowercased and validated before
            // the ID is rebuilt.
            firstSegment = ToValidatedLowerName(path.Trim(new[] { '/' }));
            return GetNodeIDFromPath(firstSegment, FileSystemNodeType.Container);
        }
        else
        {
            // Node is a blob.

            var segmentedPath = path.TrimStart(new[] { '/' });
            // Name of container.
            var index = segmentedPath.IndexOf('/');
            // A non-container path must contain a container segment followed by '/', otherwise the
            // ID is rejected.
            if (index == -1)
                throw new Exception(Resources.Message_InvalidVirtualFolderPathFormat);
            firstSegment = segmentedPath.Substring(0, index);

            firstSegment = ToValidatedLowerName(firstSegment);

            // Only the container segment is lowercased and the rest keeps its case. For example,
            // '/Photos/2020/A.jpg' becomes 'photos/2020/A.jpg'.
            path = firstSegment + segmentedPath.Substring(index, segmentedPath.Length - index);

            // Blob IDs are rebuilt as file IDs, and directories are rebuilt as container-type
            // paths, which have a '/' and therefore become directory IDs.
            return GetNodeIDFromPath(path, IsBlobID(id) ? FileSystemNodeType.File : FileSystemNodeType.Container);
        }
    }

    string ToValidatedLowerName(string target)
    {
        // The name is lowercased before validation, so mixed-case input passes as long as its
        // lowercase form is valid; an invalid name throws with the validation message.
        target = target.ToLower();

        var nameError = ValidateContainerName(target);
        if (nameError != null)
            throw new Exception(nameError);

        return target;
    }

    static string ValidateContainerName(string name)
    {
        // RootNodeID and 'blob', compared case-insensitively, bypass the regular naming rules.
        if (name.Equals(RootNodeID, StringComparison.OrdinalIgnoreCase) ||
            name.Equals("blob", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        // Other names are checked against the container-name pattern stored in resources; null
        // means valid.
        return StorageNameValidator.ValidateStorageName(Resources.ContainerName_ValidationRegex, name, true);
    }

    public string GetParentContainerID(string id)
    {
        CloudBlobContainer container;
        // Blob and directory references give their container directly; any other ID goes to
        // GetContainerReference, which throws for unrecognised IDs.
        if (IsBlobID(id))
        {
            // Blob
            container = GetBlobReference(id).Container;
        }
        else if (IsDirectoryID(id))
        {
            container = GetBlobDirectoryReference(id).Container;
        }
        else
        {
            container = GetContainerReference(id);
        }
        // The result takes the same form as a container ID built elsewhere: prefix plus container
        // URI without a trailing '/'.
        return (BlobFileSystemNodeIDs.ContainerPrefix + container.Uri).TrimEnd(new[] { '/' });
    }

    public override async Task<Stream> OpenFileForReadingAsync(FileReadingParameters parameters, CancellationToken cancellationToken = default(CancellationToken))
    {
        // Start with blob opening so any potential problems will be reported fast before we get a chance to
        // set up the BufferedReadStream.
        var blob = GetBlobReference(parameters.FileNodeID);

        // A caller-supplied length hint avoids a round trip; without it, the attributes are
        // fetched to learn the size.
        var length = parameters.StreamLengthHint;

        if (length == null)
        {
            await blob.FetchAttributesAsync(cancellationToken).ConfigureAwait(false);
            // The length is fixed when the stream is opened, so later growth of the blob is not
            // visible through this stream.
            length = blob.Properties.Length;
        }

        // Blob retrieval options:
        // We want to specify retry policy that never gives up even on repeated failures.
        var blobRequestOptions = new BlobRequestOptions { RetryPolicy = new LinearRetry(TimeSpan.FromSeconds(2), Int32.MaxValue) };

        // The stream pulls data in 512 KiB ranges through the callback, and each range is
        // downloaded with these request options, which override the client's default NoRetry.
        var rs = new BufferedReadStream(new BufferedReadStreamParameters
        {
            Length = length.Value,
            ReadSizeInBytes = 512 * 1024,
            ReadToStreamCallback = (stream, start, count, ct) => blob.DownloadRangeToStreamAsync(stream, start, count, null, blobRequestOptions, null, ct),
        });

        return rs;
    }

    public override async Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string fileNodeID, CancellationToken cancellationToken = default(CancellationToken))
    {
        var blob = GetBlobReference(fileNodeID);
        // The attributes are fetched so that size, content type and time reflect the server's
        // current state.
        await blob.FetchAttributesAsync(cancellationToken).ConfigureAwait(false);

        return new FileReadingSupportInfo
        {
            ReadBlockSizeHint = 512 * 1024,
            StreamSupportsSeek = true,
            FileSize = blob.Properties.Length,
            ContentType = blob.Properties.ContentType,
            LastModificationTimeUtc = blob.Properties.LastModified?.UtcDateTime
        };
    }
    #endregion

    #region Azure-specific

    /// <summary>
    /// Lazily retrieved Azure connection data.
    /// </summary>
    AzureConnectionData connectionData;

    AzureConnectionData GetConnectionData()
    {
        // The lock makes loading and caching atomic; while there is no project, nothing is cached
        // and the next call tries again.
        lock (this)
        {
            if (connectionData == null)
            {
                // SetConfiguration clears the cache, so the data always belongs to the current
                // project.
                var project = Project;
                if (project != null)
                    connectionData = connectionService.GetConnectionData(project);
            }

            return connectionData;
        }
    }

    /// <summary>
    /// Whether CDN endpoint is provided.
    /// </summary>
    public bool HasCdnEndpoint
    {
        get
        {
            // False when no connection data is available or no CDN endpoint is configured.
            var cd = GetConnectionData();
            if (cd == null)
                return false;

            return cd.CdnEndpoint != null;
        }
    }

    /// <summary>
    /// Tries to convert a node URI to CDN URI, if possible.
    /// </summary>
    /// <param name="nodeUri">The node URI.</param>
    /// <returns>The CDN URI.</returns>
    /// <see cref="HasCdnEndpoint"/>
    public String TryGetCdnUri(String nodeUri)
    {
        var connectionData = GetConnectionData();
        // Returns null when there is no connection data, no CDN endpoint, or no valid absolute
        // node URI.
        if (connectionData == null)
            return null;

        var cdnEndpoint = connectionData.CdnEndpoint;
        if (cdnEndpoint == null)
            return null;

        Uri nodeUriObj;
        try
        {
            nodeUriObj = new Uri(nodeUri, UriKind.Absolute);
        }
        catch
        {
            // Uri is not valid...
            return null;
        }

        // An endpoint given without a scheme is assumed to be http.
        if (!cdnEndpoint.Contains("://"))
            cdnEndpoint = "http://" + cdnEndpoint;

        var cdnEndpointUriObj = new Uri(cdnEndpoint, UriKind.Absolute);

        // Create a new Uri using blob endpoint URI and original blob path/query.
        var cdnUri = new Uri(cdnEndpointUriObj, nodeUriObj.PathAndQuery);

        return cdnUri.AbsoluteUri;
    }

    #endregion
}
