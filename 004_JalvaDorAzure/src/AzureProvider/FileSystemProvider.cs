/*
 * Presents Azure file storage as a tree of nodes: a fixed root, shares under it, and directories
 * and files inside shares. Each node ID is one of three looked-up prefixes followed by an absolute
 * storage URI that must begin with the client's base URI. The ID predicates strip those prefixes,
 * and on that basis the resolver, parent lookup, normalisation, existence check and reference
 * builders choose between file, directory and share handling. A configuration must be set before
 * any client work. The storage client built from its project is cached until the configuration
 * changes, and file reads go through a buffered stream that downloads ranges on demand.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

using Gapotchenko.FX.Collections.Async;
using Gapotchenko.FX.Linq.Async;

using JalvaDor.Framework.IO;

using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local.Images;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Azure.Contracts.UI;

using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using Microsoft.WindowsAzure.Storage.RetryPolicies;

internal sealed partial class AzureShareFileSystemProvider :
    FileSystemNodeProviderBase,
    IAzureShareFileSystemProvider
{
    #region Configuration

    /// <summary>
    /// Guarded by lock(this) in both accessors; replacing it also drops the cached client so the
    /// next use rebuilds one from the new project.
    /// </summary>
    AzureFileSystemProviderConfiguration configuration;

    public AzureFileSystemProviderConfiguration GetConfiguration()
    {
        lock (this)
            return configuration;
    }

    /// <summary>
    /// Returns early when the new value compares equal with ==, which keeps the cached client
    /// alive. Otherwise fileClient is cleared inside the same lock, so EnsureFileClient builds a
    /// fresh client from the new project's connection string.
    /// </summary>
    public void SetConfiguration(AzureFileSystemProviderConfiguration configuration)
    {
        lock (this)
        {
            if (configuration == this.configuration)
                return;

            this.configuration = configuration;
            fileClient = null;
        }
    }

    /// <summary>
    /// Null while no configuration has been set, because of the null-conditional access.
    /// </summary>
    public override IProject Project =>
        configuration?.Project;

    public override string ServiceName =>
        StringLookup.GetString(988786369);

    /// <summary>
    /// Reads the connection string from a project property, so it depends on SetConfiguration
    /// having been called; a null configuration fails on the Project access. Requests made through
    /// this client default to no retries and a 30 second server timeout. OpenFileForReadingAsync
    /// overrides this with its own retry policy.
    /// </summary>
    CloudFileClient CreateFileClient()
    {
        var connectionString = GetConfiguration().Project.GetProperty(StringLookup.GetString(988786515));

        var storageAccount = CloudStorageAccount.Parse(connectionString);
        var client = storageAccount.CreateCloudFileClient();

        client.DefaultRequestOptions.RetryPolicy = new NoRetry();
        client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromSeconds(30);

        return client;
    }

    CloudFileClient fileClient;

    /// <summary>
    /// Builds the client on first use and reuses it until SetConfiguration clears the field.
    /// BasePath and every ID check reach this method, so even classifying an ID can parse the
    /// connection string.
    /// </summary>
    CloudFileClient EnsureFileClient()
    {
        if (fileClient is null)
            fileClient = CreateFileClient();

        return fileClient;
    }

    /// <summary>
    /// Hands out the shared cached client. Callers pair it with RevokeClient in a finally block,
    /// and RevokeClient's body is empty, so nothing is released per call.
    /// </summary>
    public CloudFileClient AquireClient()
    {
        return EnsureFileClient();
    }

    public void RevokeClient(CloudFileClient client)
    {
    }

    protected override string PathSeparator =>
        StringLookup.GetString(988785764);

    protected override Uri BasePath =>
        EnsureFileClient().BaseUri;

    protected override IFileSystemNode RootNode =>
        rootNode;

    #endregion

    #region Properties

    [Import]
    IAzureFileSystemUIService uiService;

    [Import]
    ILocalFileImagesService localImages;

    object smallFolderImage;
    object largeFolderImage;

    /// <summary>
    /// Single root instance returned as-is by ResolveNodeAsync. Its Path uses the same lookup key
    /// as PathSeparator, which is why GetNodeIDFromPath maps a lone separator to this node.
    /// </summary>
    readonly IFileSystemNode rootNode = new AzureShareFileSystemNode
    {
        ID = StringLookup.GetString(988784604),
        Name = StringLookup.GetString(988784586),
        Path = StringLookup.GetString(988785764)
    };

    #endregion

    #region ContextInfo

    /// <summary>
    /// Only shares may be deleted while they still have content; directories and files get false.
    /// </summary>
    public override bool CanDeleteNonEmpty(string nodeID)
    {
        return IsShareID(nodeID);
    }

    /// <summary>
    /// The root holds containers only (the shares), files hold nothing, and shares and directories
    /// can hold both files and containers.
    /// </summary>
    public override FileSystemNodeType GetAllowedChildNodeTypes(string nodeID)
    {
        if (RootNodeID.Equals(nodeID, StringComparison.Ordinal))
            return FileSystemNodeType.Container;

        if (IsFileID(nodeID))
            return FileSystemNodeType.None;

        return FileSystemNodeType.File | FileSystemNodeType.Container;
    }

    /// <summary>
    /// Returns the singular term unless the Plural flag is set; nodeID is not consulted.
    /// </summary>
    public override string GetChildFileTerm(string nodeID, TermCompositionFlags flags = TermCompositionFlags.None)
    {
        if ((flags & TermCompositionFlags.Plural) != TermCompositionFlags.Plural)
            return StringLookup.GetString(988784637);

        return StringLookup.GetString(988786369);
    }

    /// <summary>
    /// The root gets its own pair of singular and plural terms for its children, and every other
    /// node gets a second pair.
    /// </summary>
    public override string GetChildContainerTerm(string nodeID, TermCompositionFlags flags = TermCompositionFlags.None)
    {
        bool plural = (flags & TermCompositionFlags.Plural) == TermCompositionFlags.Plural;

        if (RootNodeID.Equals(nodeID, StringComparison.Ordinal))
        {
            if (!plural)
                return StringLookup.GetString(988784610);

            return StringLookup.GetString(988784586);
        }

        if (!plural)
            return StringLookup.GetString(988785845);

        return StringLookup.GetString(988785829);
    }

    /// <summary>
    /// A null result means the name is accepted. Directly under the root only containers are
    /// allowed: their names go through StorageNameValidator with the fixed kind string and the true
    /// flag, and any other type gets a fixed message. Below a share, a name containing the
    /// separator or the other looked-up string is rejected with a fixed message.
    /// </summary>
    public override string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters)
    {
        if (IsRootNodeID(parameters.ParentID))
        {
            if (parameters.NodeType == FileSystemNodeType.Container)
                return StorageNameValidator.ValidateStorageName(StringLookup.GetString(988784150), parameters.NodeName, true);

            return StringLookup.GetString(988784154);
        }

        if (parameters.NodeName.Contains(StringLookup.GetString(988785896)) || parameters.NodeName.Contains(StringLookup.GetString(988785764)))
            return StringLookup.GetString(988786448);

        return null;
    }

    #endregion

    #region IncapsulatedNodes

    /// <summary>
    /// Asks the listing for the ID property alone and projects each node to its ID.
    /// </summary>
    public IAsyncEnumerable<string> GetChildNodeNames(string nodeID, FileSystemChildNodeRetrievalOptions options, CancellationToken cancellationToken)
    {
        return
            GetChildNodesAsync(nodeID, options, FileSystemNodeProperties.ID, cancellationToken)
            .Select(x => x.ID);
    }

    public override IAsyncEnumerable<IFileSystemNode> GetChildNodesAsync(string nodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, CancellationToken cancellationToken)
    {
        return
            GetChildNodesInternal(
                nodeID,
                options,
                properties,
                AzureShareFileSystemNodeProperties.None,
                cancellationToken);
    }

    /// <summary>
    /// A filter pattern is only accepted when it is empty or exactly "*"; anything else throws
    /// NotSupportedException. The null-conditional check lets null options through, and those are
    /// then replaced with the defaults.
    /// </summary>
    IAsyncEnumerable<IAzureShareFileSystemNode> GetChildNodesInternal(string nodeID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, AzureShareFileSystemNodeProperties xproperties, CancellationToken cancellationToken)
    {
        if (!string.IsNullOrEmpty(options?.FilterPattern) && options.FilterPattern != "*")
            throw new NotSupportedException("Azure provider doesn't support filter patterns natively.");

        if (options is null)
            options = FileSystemChildNodeRetrievalOptions.Default;

        var client = AquireClient();
        try
        {
            return ListChildNodes(client, nodeID, options, properties, AzureShareFileSystemNodeProperties.None, cancellationToken);
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Returns null when the ID has neither the file prefix nor the directory prefix. Otherwise the
    /// text after the prefix is scanned for the fourth separator: if the separator sits at
    /// positions 6, 7, 30 and 36, then s ends at 36, characters 0–35 keep their case and the rest
    /// is lowercased. If fewer than four separators exist, or the fourth is the last character, the
    /// ID comes back unchanged.
    /// </summary>
    public override string GetNodeIDComparisonKey(string nodeID, IDComparisonType comparison = IDComparisonType.Default)
    {
        //  OPTIMISATION: share ID shouldn't require any transformations.
        if (string.IsNullOrEmpty(nodeID) || IsRootNodeID(nodeID) || IsShareID(nodeID))
            return nodeID;

        string id;

        //  HACK: test if the ID is file
        bool isFile = true;
        // RemovePrefix returns null when the prefix is absent, so a null result falls through to
        // the directory prefix.
        id = RemovePrefix(nodeID, StringLookup.GetString(988784552));
        if (id is null)
        {
            isFile = false;
            id = RemovePrefix(nodeID, StringLookup.GetString(988785710));
        }

        if (id is null)
            return null;

        //  find share name, skipping leading /
        int s = -1;
        for (int i = 0; i < 4; ++i)
        {
            s = id.IndexOf(PathSeparator[0], s + 1);

            //  there is no folders nor files path
            if (s < 0 || s == id.Length - 1)
                return nodeID;
        }

        // Text before the fourth separator keeps its case; everything from it onwards is
        // lowercased before the original prefix is put back.
        id = id.Substring(0, s) + id.Substring(s).ToLower();

        return (isFile ? StringLookup.GetString(988784552) : StringLookup.GetString(988785710)) + id;
    }

    #endregion

    #region Unsorted

    /// <summary>
    /// Turns an absolute storage URI into an unescaped path that starts with the separator and has
    /// no trailing '/'. It returns null when the URI does not start with the client's base URI,
    /// compared case-insensitively. For shares the separator is appended first so the base-relative
    /// conversion sees a trailing separator.
    /// </summary>
    string ToNodeID(CloudFileClient client, string path, bool isShare)
    {
        if (isShare && !path.EndsWith(PathSeparator))
        {
            path += PathSeparator;
        }

        string baseUri = client.BaseUri.ToString();

        if (!path.StartsWith(baseUri, StringComparison.InvariantCultureIgnoreCase))
            return null;

        path = GetRelativePathFromAbsolutePath(baseUri, path);

        //  unescape server uri, it also returns special paths
        string unescapedPath = Uri.UnescapeDataString(path);

        if (!unescapedPath.StartsWith(PathSeparator))
        {
            unescapedPath = PathSeparator + unescapedPath;
        }

        return unescapedPath.TrimEnd('/');
    }

    //  Get share id from UNC path. Return relative uri path or null.
    string ExtractShareID(string uncPath)
    {
        return ExtractID(uncPath, StringLookup.GetString(988784549));
    }

    string ExtractDirectoryID(string uncPath)
    {
        return ExtractID(uncPath, StringLookup.GetString(988785710));
    }

    string ExtractFileID(string uncPath)
    {
        return ExtractID(uncPath, StringLookup.GetString(988784552));
    }

    //  Get relative path. If uncPath is not UNC path, returns null
    string ExtractID(string uncPath, string prefix)
    {
        string relative = RemovePrefix(uncPath, prefix);

        if (relative is null)
            return null;

        //  converted share must start with filestore uri
        if (!relative.StartsWith(BasePath.ToString(), StringComparison.InvariantCultureIgnoreCase))
            return null;

        return relative;
    }

    /// <summary>
    /// True only when the share prefix is present and the rest starts with the base URI.
    /// IsDirectoryID and IsFileID apply the same rule with their own prefixes.
    /// </summary>
    public bool IsShareID(string nodeID)
    {
        return !string.IsNullOrEmpty(ExtractShareID(nodeID));
    }

    public bool IsDirectoryID(string nodeID)
    {
        return !string.IsNullOrEmpty(ExtractDirectoryID(nodeID));
    }

    public bool IsFileID(string nodeID)
    {
        return !string.IsNullOrEmpty(ExtractFileID(nodeID));
    }

    /// <summary>
    /// Throws ArgumentException for anything that is not a share ID. The share name is whatever
    /// remains after removing the base URI with a trailing separator added; if the share URI is the
    /// base URI plus separator plus docs, the share name is docs.
    /// </summary>
    public CloudFileShare GetShareReference(string uncPath)
    {
        var client = AquireClient();
        try
        {
            string uriPath = ExtractShareID(uncPath);

            if (string.IsNullOrEmpty(uriPath))
            {
                throw new ArgumentException("The path isn't azure fileshare UNC path");
            }

            string baseUri = client.BaseUri.ToString();

            if (!baseUri.EndsWith(PathSeparator))
            {
                baseUri += PathSeparator;
            }

            string shareName = uriPath.Replace(baseUri, string.Empty);

            return client.GetShareReference(shareName);
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Builds the directory from the absolute URI in the ID with the client's credentials and
    /// throws ArgumentException for non-directory IDs; no request is sent here. GetFileReference
    /// works the same way for file IDs.
    /// </summary>
    public CloudFileDirectory GetDirectoryReference(string uncPath)
    {
        var client = AquireClient();
        try
        {
            string uri = ExtractDirectoryID(uncPath);

            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentException("The path isn't azure fileshare UNC path");
            }

            return new CloudFileDirectory(
                new Uri(uri),
                client.Credentials);
        }
        finally
        {
            RevokeClient(client);
        }
    }

    public CloudFile GetFileReference(string uncPath)
    {
        var client = AquireClient();
        try
        {
            string uri = ExtractFileID(uncPath);

            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentException("The path isn't azure fileshare UNC path");
            }

            return new CloudFile(
                new Uri(uri),
                client.Credentials);
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Shares map to the root ID and the root has no parent. File IDs return the enclosing
    /// directory, or the share when the parent URI equals the share URI. Directory IDs return the
    /// share when there is no parent or the parent is the share itself. Otherwise they compare the
    /// parent's node path with the share path plus separator, and return the share on a match or
    /// the parent directory if they differ. IDs of any other form throw.
    /// </summary>
    public override string GetParentNodeID(string nodeID)
    {
        if (IsRootNodeID(nodeID))
            return null;

        if (IsShareID(nodeID))
            return RootNode.ID;

        CloudFile file;
        CloudFileDirectory directory;
        string relativePath;

        string filePath = ExtractFileID(nodeID);
        if (filePath != null)
        {
            // These CloudFile and CloudFileDirectory objects are built without credentials and are
            // only used to derive parent and share URIs.
            file = new CloudFile(new Uri(filePath));
            if (file.Parent != null && file.Parent.Uri != file.Parent.Share.Uri)
            {
                return StringLookup.GetString(988785710) + TrimSeparator(ToNodePathFromUri(file.Parent.Uri.AbsoluteUri, true));
            }
            else
            {
                return StringLookup.GetString(988784549) + TrimSeparator(ToNodePathFromUri(file.Share.Uri.AbsoluteUri, true));
            }
        }

        string directoryPath = ExtractDirectoryID(nodeID);
        if (directoryPath != null)
        {
            directory = new CloudFileDirectory(new Uri(directoryPath));
            relativePath = ToNodePathFromUri(directory.Share.Uri.AbsoluteUri, true);

            if (directory.Parent is null || directory.Parent.Uri == directory.Parent.Share.Uri)
            {
                return StringLookup.GetString(988784549) + TrimSeparator(relativePath);
            }
            else
            {
                string potentialDirectoryPath = ToNodePathFromUri(directory.Parent.Uri.AbsoluteUri, true);
                if (!string.Equals(potentialDirectoryPath, relativePath + PathSeparator, StringComparison.Ordinal))
                {
                    return StringLookup.GetString(988785710) + TrimSeparator(potentialDirectoryPath);
                }
                else
                {
                    return StringLookup.GetString(988784549) + TrimSeparator(relativePath);
                }
            }
        }

        throw new Exception(String.Format("Unknown provider path {0}", nodeID));

        // Local helper used by every return above, so parent IDs never end with the separator.
        string TrimSeparator(string path) => path.TrimEnd(PathSeparator[0]);
    }

    /// <summary>
    /// Completes synchronously. The lazy path is computed at most once even when both Path and Name
    /// are requested, and Name is that path with separators trimmed from both ends. Container icons
    /// come from the UI service.
    /// </summary>
    Task<IAzureShareFileSystemNode> BuildShareNode(CloudFileClient client, string nodeID, FileSystemNodeProperties properties, AzureShareFileSystemNodeProperties xproperties, CancellationToken cancellationToken)
    {
        var node = new AzureShareFileSystemNode();

        if (properties.HasFlag(FileSystemNodeProperties.ID))
        {
            node.ID = nodeID;
        }

        string relativePath = ExtractShareID(nodeID);
        var path = new Lazy<string>(() => ToNodeID(client, relativePath, true));

        if (properties.HasFlag(FileSystemNodeProperties.Path))
        {
            node.Path = path.Value;
        }

        if (properties.HasFlag(FileSystemNodeProperties.Type))
        {
            node.NodeType = FileSystemNodeType.Container;
        }

        if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
        {
            node.FileTypeSmallImage = uiService.ContainerSmallImage;
        }

        if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
        {
            node.FileTypeLargeImage = uiService.ContainerLargeImage;
        }

        if (properties.HasFlag(FileSystemNodeProperties.Name))
        {
            node.Name = path.Value.Trim(PathSeparator[0]);
        }

        return Task.FromResult<IAzureShareFileSystemNode>(node);
    }

    /// <summary>
    /// The name is the text after the last separator of the node path; a path with no separator
    /// throws. Icons are looked up by file extension. The file is fetched remotely only when size,
    /// time, checksum, content type or cache control are requested; a reference is created from the
    /// ID when none was passed in.
    /// </summary>
    async Task<IAzureShareFileSystemNode> BuildFileNodeAsync(CloudFileClient client, string nodeID, CloudFile cloudFile, FileSystemNodeProperties properties, AzureShareFileSystemNodeProperties xproperties, CancellationToken cancellationToken)
    {
        var node = new AzureShareFileSystemNode();

        if (properties.HasFlag(FileSystemNodeProperties.ID))
        {
            node.ID = nodeID;
        }

        string relativePath = ExtractFileID(nodeID);
        var stringPath = new Lazy<string>(() => ToNodeID(client, relativePath, false));

        if (properties.HasFlag(FileSystemNodeProperties.Path))
        {
            node.Path = stringPath.Value;
        }

        if (properties.HasFlag(FileSystemNodeProperties.Name))
        {
            string path = stringPath.Value;

            int index = path.LastIndexOf(PathSeparator);

            if (index == -1)
            {
                throw new Exception();
            }

            node.Name = path.Substring(index + 1, path.Length - index - 1);
        }

        if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
        {
            node.FileTypeSmallImage = localImages.GetImageAssociatedWithFileExtension(LocalFileImageType.SmallIcon, PathEx.GetExtensionNoChecks(stringPath.Value));
        }

        if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
        {
            node.FileTypeLargeImage = localImages.GetImageAssociatedWithFileExtension(LocalFileImageType.LargeIcon, PathEx.GetExtensionNoChecks(stringPath.Value));
        }

        if (properties.HasFlag(FileSystemNodeProperties.Type))
        {
            node.NodeType = FileSystemNodeType.File;
        }

        bool fetchCloudFile =
            properties.HasFlag(FileSystemNodeProperties.Size) ||
            properties.HasFlag(FileSystemNodeProperties.LastModificationTimeUtc) ||
            properties.HasFlag(FileSystemNodeProperties.Checksum) ||
            properties.HasFlag(FileSystemNodeProperties.ContentType) ||
            properties.HasFlag(FileSystemNodeProperties.CacheControl);

        if (fetchCloudFile)
        {
            if (cloudFile is null)
                cloudFile = GetFileReference(nodeID);

            await cloudFile.FetchAttributesAsync(cancellationToken).ConfigureAwait(false);

            if (properties.HasFlag(FileSystemNodeProperties.Size))
            {
                node.Size = cloudFile.Properties.Length;
            }

            if (properties.HasFlag(FileSystemNodeProperties.Checksum))
            {
                node.Checksum = cloudFile.Properties.ContentMD5;
            }
        }

        // These fields reuse the attributes fetched above; ContentType, LastModificationTimeUtc
        // and CacheControl each also set fetchCloudFile, so cloudFile is populated whenever these
        // branches run.
        if (properties.HasFlag(FileSystemNodeProperties.ContentType))
        {
            node.ContentType = cloudFile.Properties.ContentType;
        }

        if (properties.HasFlag(FileSystemNodeProperties.LastModificationTimeUtc))
        {
            // Null when the service reported no last-modified value.
            node.LastModificationTimeUtc = cloudFile.Properties.LastModified?.UtcDateTime;
        }

        if (properties.HasFlag(FileSystemNodeProperties.CacheControl))
        {
            node.CacheControl = cloudFile.Properties.CacheControl;
        }

        return node;
    }

    /// <summary>
    /// The name is the last segment after trailing separators are trimmed; a path with no separator
    /// throws. Folder icons are loaded once and kept in the provider's fields for later calls.
    /// </summary>
    Task<IAzureShareFileSystemNode> BuildDirectoryNode(CloudFileClient client, string nodeID, FileSystemNodeProperties properties, AzureShareFileSystemNodeProperties xproperties, CancellationToken cancellationToken)
    {
        var node = new AzureShareFileSystemNode();

        if (properties.HasFlag(FileSystemNodeProperties.ID))
        {
            node.ID = nodeID;
        }

        string relativePath = ExtractDirectoryID(nodeID);
        var path = new Lazy<string>(() => ToNodeID(client, relativePath, false));

        if (properties.HasFlag(FileSystemNodeProperties.Path))
        {
            node.Path = path.Value;
        }

        if (properties.HasFlag(FileSystemNodeProperties.Type))
        {
            node.NodeType = FileSystemNodeType.Container;
        }

        if (properties.HasFlag(FileSystemNodeProperties.Name))
        {
            string separator = PathSeparator;

            string splittingPath = path.Value.TrimEnd(separator[0]);
            int index = splittingPath.LastIndexOf(separator);

            if (index == -1)
            {
                throw new Exception();
            }

            node.Name = splittingPath.Substring(index + 1, splittingPath.Length - index - 1);
        }

        if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
        {
            if (smallFolderImage is null)
            {
                smallFolderImage = localImages.GetDirectoryImage(DirectoryImageType.SmallIconClosed, null);
            }

            node.FileTypeSmallImage = smallFolderImage;
        }

        if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
        {
            if (largeFolderImage is null)
            {
                largeFolderImage = localImages.GetDirectoryImage(DirectoryImageType.LargeIconClosed, null);
            }

            node.FileTypeLargeImage = largeFolderImage;
        }

        return Task.FromResult<IAzureShareFileSystemNode>(node);
    }

    public override async Task<IFileSystemNode> GetNodeByIDAsync(string nodeID, FileSystemNodeProperties properties, CancellationToken cancellationToken = default)
    {
        return
            await ResolveNodeAsync(
                nodeID,
                properties,
                AzureShareFileSystemNodeProperties.None,
                cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Completes synchronously for the root, directories and shares; only the file branch can await
    /// a remote fetch. The root branch returns the shared rootNode instance whatever properties
    /// were asked for. Prefixes are tested in the order file, directory, share, and an ID matching
    /// none of them throws.
    /// </summary>
    public async Task<IAzureShareFileSystemNode> ResolveNodeAsync(string nodeID, FileSystemNodeProperties properties, AzureShareFileSystemNodeProperties xproperties, CancellationToken cancellationToken)
    {
        var client = AquireClient();
        try
        {
            if (IsRootNodeID(nodeID))
            {
                return (IAzureShareFileSystemNode)RootNode;
            }
            else if (IsFileID(nodeID))
            {
                return await BuildFileNodeAsync(client, nodeID, null, properties, xproperties, cancellationToken).ConfigureAwait(false);
            }
            else if (IsDirectoryID(nodeID))
            {
                return await BuildDirectoryNode(client, nodeID, properties, xproperties, cancellationToken).ConfigureAwait(false);
            }
            else if (IsShareID(nodeID))
            {
                return await BuildShareNode(client, nodeID, properties, xproperties, cancellationToken).ConfigureAwait(false);
            }

            throw new Exception(String.Format("Unknown provider path {0}", nodeID));
        }
        finally
        {
            RevokeClient(client);
        }
    }

    #endregion

    #region Indirect

    /// <summary>
    /// The ID is normalised before the check, so a share name that fails validation, an
    /// unresolvable path or any service error makes the method return false rather than throw.
    /// </summary>
    public override bool DoesNodeExist(string nodeID)
    {
        try
        {
            if (IsRootNodeID(nodeID))
                return true;

            nodeID = NormalizeID(nodeID);

            if (IsFileID(nodeID))
                return GetFileReference(nodeID).Exists();
            else if (IsDirectoryID(nodeID))
                return GetDirectoryReference(nodeID).Exists();
            else if (IsShareID(nodeID))
                return GetShareReference(nodeID).Exists();
        }
        catch
        {
        }

        return false;
    }

    //  For share, path is relative without starting '/'
    //  For folder and files path is relative or absolyte unix path, starting from '/'
    public override string GetNodeIDFromPath(string path, FileSystemNodeType type)
    {
        var client = AquireClient();
        try
        {
            if (type == FileSystemNodeType.None)
            {
                throw new ArgumentException("Documents aren't supported by this provider");
            }

            if (path == PathSeparator)
            {
                if (type != FileSystemNodeType.Container)
                    throw new Exception();

                return RootNode.ID;
            }

            string uri = CombinePaths(client.BaseUri.ToString(), ToNodePath(path, true));

            if (type == FileSystemNodeType.File)
                return StringLookup.GetString(988784552) + uri;

            if (path.Trim(' ', '\\', '/').Count(x => x == '/') == 0)
                return (StringLookup.GetString(988784549) + uri).TrimEnd('/');

            return StringLookup.GetString(988785710) + uri;
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Returns the base URI for the root and otherwise the absolute URI carried in the ID, trying
    /// the file, directory and share prefixes in that order; an unknown ID throws
    /// InvalidOperationException.
    /// </summary>
    public string GetNodeUriByID(string nodeID)
    {
        var client = AquireClient();
        try
        {
            if (IsRootNodeID(nodeID))
                return client.BaseUri.ToString();

            string fileUri = ExtractFileID(nodeID);
            if (fileUri != null)
                return fileUri;

            string directoryUri = ExtractDirectoryID(nodeID);
            if (directoryUri != null)
                return directoryUri;

            string shareUri = ExtractShareID(nodeID);
            if (shareUri != null)
                return shareUri;

            throw new InvalidOperationException();
        }
        finally
        {
            RevokeClient(client);
        }
    }

    /// <summary>
    /// Rebuilds the ID from the node's Path with only the share segment lowercased and validated,
    /// so the rest keeps its case. A Path of /Abc/Docs/A.txt gives abc/Docs/A.txt, which then goes
    /// through GetNodeIDFromPath as a file or a container. A share ID is rebuilt from its trimmed,
    /// lowercased name as a container.
    /// </summary>
    public string NormalizeID(string nodeID)
    {
        string path = GetNodeByID(nodeID, FileSystemNodeProperties.Path).Path;
        string shareName;

        if (IsShareID(nodeID))
        {
            shareName = NormalizeShareName(path.Trim('/'));
            return GetNodeIDFromPath(shareName, FileSystemNodeType.Container);
        }

        string checkedPath = path.TrimStart(PathSeparator[0]);//"abc/smth.txt"
        int index = checkedPath.IndexOf(PathSeparator[0]);//3
        if (index == -1)
        {
            throw new Exception("Bunny is this a file in root? Not possible!");
        }

        shareName = checkedPath.Substring(0, index);
        shareName = NormalizeShareName(shareName);

        path = shareName + checkedPath.Substring(index, checkedPath.Length - index);

        return GetNodeIDFromPath(path, IsFileID(nodeID) ? FileSystemNodeType.File : FileSystemNodeType.Container);
    }

    /// <summary>
    /// Lowercases first and then validates with the same rule used for new root-level names; a
    /// validation message is thrown as an exception.
    /// </summary>
    string NormalizeShareName(string shareName)
    {
        shareName = shareName.ToLower();
        string message = StorageNameValidator.ValidateStorageName(StringLookup.GetString(988784150), shareName, true);
        if (message != null)
        {
            throw new Exception(message);
        }
        return shareName;
    }

    /// <summary>
    /// Anything that is neither a file nor a directory ID is handed to GetShareReference, which
    /// throws for IDs that are not shares. The result is the share prefix plus the share URI with
    /// trailing separators trimmed.
    /// </summary>
    public string GetParentShareID(string nodeID)
    {
        CloudFileShare share;
        if (IsFileID(nodeID))
        {
            share = GetFileReference(nodeID).Share;
        }
        else if (IsDirectoryID(nodeID))
        {
            var dir = GetDirectoryReference(nodeID);
            share = dir.Share;
        }
        else
        {
            share = GetShareReference(nodeID);
        }

        return (StringLookup.GetString(988784549) + share.Uri?.ToString())
            .TrimEnd(PathSeparator[0]);
    }

    /// <summary>
    /// Without a length hint the size is fetched once from the node, and a missing size becomes 0.
    /// Range downloads use a linear retry every 2 seconds with Int32.MaxValue attempts, which
    /// replaces the client's default of no retries. The stream reads in 524288-byte (512 KiB)
    /// blocks.
    /// </summary>
    public override async Task<Stream> OpenFileForReadingAsync(FileReadingParameters parameters, CancellationToken cancellationToken = default)
    {
        long fileSize;
        if (parameters.StreamLengthHint is null)
        {
            var node = await GetNodeByIDAsync(parameters.FileNodeID, FileSystemNodeProperties.Size, cancellationToken).ConfigureAwait(false);
            fileSize = node.Size.GetValueOrDefault();
        }
        else
        {
            fileSize = parameters.StreamLengthHint.Value;
        }

        var fileRequestOptions = new FileRequestOptions
        {
            RetryPolicy = new LinearRetry(TimeSpan.FromSeconds(2), Int32.MaxValue)
        };

        return new BufferedReadStream(new BufferedReadStreamParameters
        {
            Length = fileSize,
            ReadSizeInBytes = 524288,
            ReadToStreamCallback = ReadToStream,
        });

        // Called by the buffered stream for each block; it builds a new file reference from the ID
        // on every call and downloads readSize bytes starting at sourceOffset into the target
        // stream.
        Task ReadToStream(Stream targetStream, long sourceOffset, int readSize, CancellationToken readCancellationToken)
        {
            var azureFile = GetFileReference(parameters.FileNodeID);
            return azureFile.DownloadRangeToStreamAsync(targetStream, sourceOffset, readSize, null, fileRequestOptions, null, readCancellationToken);
        }
    }

    /// <summary>
    /// Fetches size, modification time and content type in one node request. The block hint matches
    /// the 524288-byte read size used by OpenFileForReadingAsync, and seeking is reported as
    /// supported.
    /// </summary>
    public override async Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string nodeID, CancellationToken cancellationToken = default)
    {
        var fileNode = await GetNodeByIDAsync(nodeID, FileSystemNodeProperties.Size | FileSystemNodeProperties.LastModificationTimeUtc | FileSystemNodeProperties.ContentType, cancellationToken).ConfigureAwait(false);
        return new FileReadingSupportInfo
        {
            ReadBlockSizeHint = 524288,
            StreamSupportsSeek = true,
            FileSize = fileNode.Size,
            ContentType = fileNode.ContentType,
            LastModificationTimeUtc = fileNode.LastModificationTimeUtc,
        };
    }

    #endregion
}
