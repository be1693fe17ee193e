// Added: the body of GoogleFileSystemProvider (only its two enumerator fragments survive, out of the build): a
// connection's buckets, folders and objects as file system nodes, after the local and Azure providers.
// Node IDs: "" is the project (its children are the buckets), "D:bucket[/dir]" a bucket or folder, "F:bucket/key"
// an object. Node paths: "/bucket/dir/key". A folder is a common prefix, or the empty object "dir/" that marks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Auth;
using JalvaDor.Google.Client.Storage.Auth.OAuth;
using JalvaDor.Google.Contracts.Authentication;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Contracts.FileSystem.StorageClass;
using JalvaDor.Google.Contracts.Region;
using JalvaDor.Google.Files.FileSystem.StorageClass;
using JalvaDor.Google.Region;
using System.ComponentModel.Composition;

internal sealed partial class GoogleFileSystemProvider : IGoogleFileSystemProvider, IFileSystemContextInfoProvider
{
    const string FilePrefix = "F:";
    const string DirectoryPrefix = "D:";
    const char Delimiter = '/';

    GoogleFileSystemProviderConfiguration m_Configuration;
    GoogleConnectionData m_Connection;

    [Import]
    IGoogleConnectionService m_ConnectionService = null;

    // an OAuth2 connection's sign-in (the service needs the sign-in window, which only the Windows UI exports)
    [Import(AllowDefault = true)]
    Lazy<IGoogleOAuthService> m_OAuthService = null;

    public void Initialize(GoogleFileSystemProviderConfiguration configuration)
    {
        m_Configuration = configuration;
        m_Connection = m_ConnectionService.GetConnectionData(configuration.Project);
    }

    public IProject Project => m_Configuration.Project;

    public string ServiceName => "Google Cloud Storage";

    public string RootNodeID => string.Empty;

    public string GetRootNodeID() => RootNodeID;

    public char DirectorySeparatorChar => Delimiter;

    public StringComparison PathComparisonType => StringComparison.Ordinal;

    public bool IsRecycleBinSupported => false;

    #region Client

    public GoogleStorageClient AquireClient()
    {
        var data = m_Connection;
        Uri endpoint = string.IsNullOrEmpty(data.Endpoint)
            ? new Uri((data.UseSsl ? "https://" : "http://") + GoogleStorageClient.DefaultBaseUri.Host)
            : new Uri(data.Endpoint);
        // an OAuth2 connection's requests carry the bearer token of the sign-in GoogleOAuthService keeps for its client
        var credentials = data.IsOpenAuth
            ? new StorageCredentials(() => m_OAuthService.Value.GetAuthorization(new NativeApplicationClient(NativeApplicationClient.GoogleAuthenticationServer, data.ClientID, data.ClientSecret)).AccessToken)
            : new StorageCredentials(data.AccessKey, data.SecretKey);
        return new GoogleStorageClient(endpoint, credentials) { ProjectId = data.ProjectID };
    }

    public void RevokeClient(GoogleStorageClient client)
    {
    }

    #endregion

    #region IDs

    public bool IsObjectID(string nodeID) => nodeID != null && nodeID.StartsWith(FilePrefix, StringComparison.Ordinal);

    public bool IsDirectoryID(string nodeID) => nodeID != null && nodeID.StartsWith(DirectoryPrefix, StringComparison.Ordinal) && nodeID.IndexOf(Delimiter) > 0;

    public bool IsBucketID(string nodeID) => nodeID != null && nodeID.StartsWith(DirectoryPrefix, StringComparison.Ordinal) && nodeID.IndexOf(Delimiter) < 0;

    /// <summary>"bucket/key" of an ID.</summary>
    static string PathOf(string nodeID) => nodeID.Length == 0 ? string.Empty : nodeID.Substring(2);

    static string BucketOf(string nodeID)
    {
        string path = PathOf(nodeID);
        int slash = path.IndexOf(Delimiter);
        return slash < 0 ? path : path.Substring(0, slash);
    }

    /// <summary>The key of an object, or the prefix ("dir/") of a folder, within its bucket.</summary>
    static string KeyOf(string nodeID)
    {
        string path = PathOf(nodeID);
        int slash = path.IndexOf(Delimiter);
        string key = slash < 0 ? string.Empty : path.Substring(slash + 1);
        return nodeID.StartsWith(DirectoryPrefix, StringComparison.Ordinal) && key.Length > 0 ? key + Delimiter : key;
    }

    public string NormalizeID(string nodeID) => nodeID.StartsWith(DirectoryPrefix, StringComparison.Ordinal) ? nodeID.TrimEnd(Delimiter) : nodeID;

    public string GetParentBucketID(string id) => DirectoryPrefix + BucketOf(id);

    public string GetNodeUriByID(string nodeID)
    {
        var client = AquireClient();
        // each name escaped: a key may hold '#', '?' or '%'
        return nodeID.Length == 0 ? client.BaseUri.AbsoluteUri : new Uri(client.BaseUri, string.Join("/", PathOf(nodeID).Split(Delimiter).Select(Uri.EscapeDataString))).AbsoluteUri;
    }

    public string GetParentNodeID(string childID)
    {
        if (string.IsNullOrEmpty(childID))
            return null;
        string path = PathOf(NormalizeID(childID));
        int slash = path.LastIndexOf(Delimiter);
        return slash < 0 ? RootNodeID : DirectoryPrefix + path.Substring(0, slash);
    }

    public string GetNodeIDComparisonKey(string nodeID, IDComparisonType comparisonType = IDComparisonType.Default) => NormalizeID(nodeID);

    public string GetNodeIDFromPath(string path, FileSystemNodeType nodeType)
    {
        string trimmed = NormalizePath(path).Trim(Delimiter);
        if (trimmed.Length == 0)
            return RootNodeID;
        return (nodeType == FileSystemNodeType.File ? FilePrefix : DirectoryPrefix) + trimmed;
    }

    static string PathFromID(string nodeID) => Delimiter + PathOf(nodeID);

    public bool IsPathRooted(string path) => path != null && path.StartsWith("/", StringComparison.Ordinal);

    public string NormalizePath(string path) => string.IsNullOrEmpty(path) ? path : path.Replace('\\', Delimiter);

    public string GetAbsolutePathFromRelativePath(string containerPath, string relativePath) =>
        containerPath.TrimEnd(Delimiter) + Delimiter + NormalizePath(relativePath).TrimStart(Delimiter);

    public string GetRelativePathFromAbsolutePath(string containerPath, string absolutePath)
    {
        string prefix = containerPath.TrimEnd(Delimiter) + Delimiter;
        return absolutePath.StartsWith(prefix, StringComparison.Ordinal) ? absolutePath.Substring(prefix.Length) : absolutePath;
    }

    #endregion

    #region References

    public CloudBucket GetBucketReference(string nodeID) => AquireClient().GetBucketReference(BucketOf(nodeID));

    public CloudObject GetObjectReference(string nodeID) => AquireClient().GetObjectFromUri(new Uri(GetNodeUriByID(nodeID)));

    public CloudDirectory GetDirectoryReference(string nodeID) => GetBucketReference(nodeID).GetDirectoryReference(KeyOf(nodeID));

    public async Task<CloudObject> GetObjectReferenceFromServerAsync(string nodeID, CancellationToken cancellationToken = default(CancellationToken))
    {
        var reference = GetObjectReference(nodeID);
        await reference.FetchAttributesAsync(cancellationToken).ConfigureAwait(false);
        return reference;
    }

    #endregion

    #region Nodes

    public IFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requiredProperties) =>
        GetNodeByID(id, requiredProperties, GoogleFileSystemNodeProperties.None);

    public IGoogleFileSystemNode GetNodeByID(string id, FileSystemNodeProperties requiredProperties, GoogleFileSystemNodeProperties requiredGoogleProperties)
    {
        if (id == null)
            throw new ArgumentNullException(nameof(id));
        id = NormalizeID(id);
        if (id.Length == 0)
            return new GoogleFileSystemNode { ID = id, Name = Project.Name, Path = "/", NodeType = FileSystemNodeType.Container };
        if (IsObjectID(id))
        {
            var reference = GetObjectReference(id);
            if ((requiredProperties & (FileSystemNodeProperties.Size | FileSystemNodeProperties.LastModificationTimeUtc | FileSystemNodeProperties.ContentType | FileSystemNodeProperties.CacheControl | FileSystemNodeProperties.Checksum)) != 0 ||
                (requiredGoogleProperties & GoogleFileSystemNodeProperties.ETag) != 0)
                reference.FetchAttributes();
            return CreateFileNode(id, reference);
        }
        var node = CreateDirectoryNode(id);
        if (IsBucketID(id))
        {
            var bucket = GetBucketReference(id);
            if ((requiredGoogleProperties & GoogleFileSystemNodeProperties.BucketStorageClass) != 0)
                node.SetBucketStorageClass(new GoogleStorageClassInfo { StorageClass = GoogleStorageClassConverter.FromSdkValue(bucket.GetStorageClass()) });
            if ((requiredGoogleProperties & GoogleFileSystemNodeProperties.BucketLocation) != 0)
                node.BucketLocation = new GoogleBucketLocationInfo { Location = GoogleBucketLocationConverter.FromSdkValue(bucket.GetLocation()) };
        }
        return node;
    }

    GoogleFileSystemNode CreateDirectoryNode(string id)
    {
        string path = PathOf(id);
        return new GoogleFileSystemNode
        {
            ID = id,
            Name = path.Substring(path.LastIndexOf(Delimiter) + 1),
            Path = PathFromID(id),
            NodeType = FileSystemNodeType.Container,
        };
    }

    GoogleFileSystemNode CreateFileNode(string id, CloudObject item)
    {
        ObjectProperties properties = item.Properties;
        string path = PathOf(id);
        return new GoogleFileSystemNode
        {
            ID = id,
            Name = path.Substring(path.LastIndexOf(Delimiter) + 1),
            Path = PathFromID(id),
            NodeType = FileSystemNodeType.File,
            Size = properties.Size >= 0 ? properties.Size : (long?)null,
            LastModificationTimeUtc = properties.LastModified?.UtcDateTime,
            ContentType = properties.ContentType,
            CacheControl = properties.CacheControl,
            ETag = properties.ETag,
        };
    }

    public IEnumerable<IFileSystemNode> GetChildNodes(string parentID, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties requiredProperties)
    {
        if (parentID == null)
            throw new ArgumentNullException(nameof(parentID));
        options = options ?? FileSystemChildNodeRetrievalOptions.Default;
        parentID = NormalizeID(parentID);
        var filter = options.NodeTypeFilter;
        bool all = options.RetrievalMode != FileSystemChildNodeRetrievalMode.DirectChildrenOnly;
        return ListChildren(parentID, all)
            .Where(n => filter == FileSystemNodeType.None || (filter & n.NodeType) != 0);
    }

    IEnumerable<IFileSystemNode> ListChildren(string parentID, bool allDescendants)
    {
        var client = AquireClient();
        if (parentID.Length == 0)
        {
            foreach (var bucket in client.ListBuckets())
            {
                var node = CreateDirectoryNode(DirectoryPrefix + bucket.Name);
                node.CreationTimeUtc = bucket.CreationDate;
                yield return node;
                if (allDescendants)
                    foreach (var child in ListChildren(node.ID, true))
                        yield return child;
            }
            yield break;
        }
        string bucketName = BucketOf(parentID);
        string prefix = KeyOf(parentID);
        var known = new HashSet<string>(StringComparer.Ordinal) { prefix };
        foreach (ICloudItem item in client.GetBucketReference(bucketName).ListObjects(prefix.Length == 0 ? null : prefix, allDescendants))
        {
            if (item is CloudDirectory directory)
            {
                if (known.Add(directory.Prefix))
                    yield return CreateDirectoryNode(DirectoryPrefix + bucketName + Delimiter + directory.Prefix.TrimEnd(Delimiter));
                continue;
            }
            var cloudObject = (CloudObject)item;
            string key = cloudObject.Key;
            // the folders a flat listing implies, and the empty objects that mark folders
            for (int slash = key.IndexOf(Delimiter, prefix.Length); slash >= 0 && slash < key.Length; slash = key.IndexOf(Delimiter, slash + 1))
            {
                string folder = key.Substring(0, slash + 1);
                if (known.Add(folder))
                    yield return CreateDirectoryNode(DirectoryPrefix + bucketName + Delimiter + folder.TrimEnd(Delimiter));
            }
            if (!key.EndsWith("/", StringComparison.Ordinal))
                yield return CreateFileNode(FilePrefix + bucketName + Delimiter + key, cloudObject);
        }
    }

    public IEnumerable<string> GetChildNodeIDs(string parentID, FileSystemChildNodeRetrievalOptions options) =>
        GetChildNodes(parentID, options, FileSystemNodeProperties.ID).Select(n => n.ID);

    public bool DoesNodeExist(string nodeID)
    {
        nodeID = NormalizeID(nodeID);
        try
        {
            if (nodeID.Length == 0)
                return true;
            if (IsObjectID(nodeID))
            {
                GetObjectReference(nodeID).FetchAttributes();
                return true;
            }
            if (IsBucketID(nodeID))
                return GetBucketReference(nodeID).Exists();
            return GetDirectoryReference(nodeID).PathExists();
        }
        catch (StorageException e) when (e.RequestInformation.HttpStatusCode == 404)
        {
            return false;
        }
    }

    public ISet<string> GetExistingNodeIDs(IEnumerable<string> nodeIDsToCheck) => this.FilterExistingNodeIDs(nodeIDsToCheck, StringComparer.Ordinal);

    #endregion

    #region Reading

    public Task<Stream> OpenFileForReadingAsync(FileReadingParameters parameters, CancellationToken cancellationToken = default(CancellationToken))
    {
        return Task.Run<Stream>(() =>
        {
            var buffer = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.None, 65536, FileOptions.DeleteOnClose);
            GetObjectReference(parameters.FileNodeID).DownloadToStream(buffer);
            buffer.Position = 0;
            return buffer;
        }, cancellationToken);
    }

    public Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string fileNodeID, CancellationToken cancellationToken = default(CancellationToken))
    {
        return Task.Run(() =>
        {
            var reference = GetObjectReference(fileNodeID);
            reference.FetchAttributes();
            return new FileReadingSupportInfo
            {
                StreamSupportsSeek = true,
                FileSize = reference.Properties.Size,
                LastModificationTimeUtc = reference.Properties.LastModified?.UtcDateTime,
                ContentType = reference.Properties.ContentType,
            };
        }, cancellationToken);
    }

    #endregion

    #region Context info

    public bool CanOpen(string nodeID) => true;

    public bool CanRename(string nodeID) => !string.IsNullOrEmpty(nodeID);

    public bool CanCreateChildDirectory(string parentNodeID) => true;

    public bool CanDeleteChildren(string parentNodeID) => true;

    public bool CanReadFrom(string nodeID) => IsObjectID(nodeID);

    // a folder goes object by object: deleting it removes only its marker
    public bool CanDeleteNonEmpty(string parentNodeID) => false;

    public FileSystemNodeType GetAllowedChildNodeTypes(string parentNodeID) =>
        string.IsNullOrEmpty(parentNodeID) ? FileSystemNodeType.Container : FileSystemNodeType.All;

    public string GetChildFileTerm(string parentNodeID, TermCompositionFlags flags = TermCompositionFlags.None) =>
        (flags & TermCompositionFlags.Plural) != 0 ? "files" : "file";

    public string GetChildContainerTerm(string parentNodeID, TermCompositionFlags flags = TermCompositionFlags.None) =>
        string.IsNullOrEmpty(parentNodeID)
            ? ((flags & TermCompositionFlags.Plural) != 0 ? "buckets" : "bucket")
            : ((flags & TermCompositionFlags.Plural) != 0 ? "folders" : "folder");

    public string GetFileSystemNodeTerm(string nodeID, TermCompositionFlags flags = TermCompositionFlags.None) =>
        IsObjectID(nodeID) ? GetChildFileTerm(nodeID, flags) : GetChildContainerTerm(IsBucketID(nodeID) ? RootNodeID : nodeID, flags);

    public string ValidatePath(string path) => null;

    public string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters)
    {
        string name = parameters.NodeName;
        if (string.IsNullOrWhiteSpace(name))
            return "The name cannot be empty.";
        if (name.IndexOf(Delimiter) >= 0)
            return "A name cannot contain '/'.";
        return null;
    }

    public string GetNewContainerName(string parentID, uint index) => index == 0 ? "New folder" : "New folder (" + (index + 1) + ")";

    public string GetDuplicatedNodeID(string nodeID, uint index)
    {
        string name = Path.GetFileNameWithoutExtension(nodeID);
        string extension = Path.GetExtension(nodeID);
        string parent = nodeID.Substring(0, nodeID.Length - name.Length - extension.Length);
        return parent + name + " (" + (index + 1) + ")" + extension;
    }

    #endregion
}
