/*
 * Exposes Amazon S3 as a browsable file system: the root lists the account's buckets, and buckets,
 * folder prefixes and objects, including specific or deleted versions, are addressed by string
 * node IDs whose prefixes and embedded markers tell what kind of node each is. ParseNodePath,
 * ParseDirectoryFlags, SplitBucketAndKey and GetObjectName turn an ID into bucket, key and version
 * flags, and lookup, existence, naming and reading all route through them. Node builders fill only
 * the requested properties and call S3 only for those that need it. The S3 client is built lazily
 * from the configuration's project and then reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.Region;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Amazon.Contracts.Versioning.UI;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local.Images;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Framework.IO;
using JalvaDor.Framework.IO.RetryPolicies;

internal sealed partial class AmazonFileSystemProvider :
	FileSystemBase,
	IAmazonFileSystemProvider
{
	/// <summary>
	/// Guarded by configurationLock. It supplies the project that the S3 client and connection data
	/// are built from, so it must be set before the first client is created.
	/// </summary>
	private AmazonFileSystemProviderConfiguration configuration = null;

	/// <summary>
	/// Filled in by MEF composition through the Import attribute, so it stays null until the
	/// provider has been composed.
	/// </summary>
	[Import]
	private IAmazonConnectionService connectionService = null;

	/// <summary>
	/// Created on first use by GetS3Client and kept for the provider's lifetime; changing the
	/// configuration afterwards does not replace it.
	/// </summary>
	private RegionAwareS3Client s3Client = null;

	/// <summary>
	/// Cached service address taken from the client's configuration the first time
	/// NodeSystemServiceRoot is read.
	/// </summary>
	private Uri serviceUri = null;

	[Import]
	private IAmazonFileSystemUIService fileSystemUiService = null;

	[Import]
	private IAmazonRegionService regionService = null;

	[Import]
	private ILocalFileImagesService localImagesService = null;

	[Import]
	private IAmazonFileVersioningUIService versioningUiService = null;

	/// <summary>
	/// Cached directory icons, looked up once by BuildFolderNode and then shared by every
	/// non-deleted folder node.
	/// </summary>
	private object directoryImageSmall = null;
	private object directoryImageLarge = null;

	/// <summary>
	/// Canonical ID of the account owner, filled by the first bucket listing or by
	/// AccountCanonicalId and read or written only under ownerLock.
	/// </summary>
	private string accountOwnerId = null;

	private object configurationLock = new object();

	/// <summary>
	/// The single root node, returned as is by GetNodeByID for the root ID instead of being built
	/// per call.
	/// </summary>
	private readonly IFileSystemNode rootNode = new AmazonFileNode()
	{
		ID = RootNodeID,
		Name = RootNodeName,
		Path = PathSeparator
	};

	private object ownerLock = new object();

	public AmazonFileSystemProvider()
	{

	}

	/// <summary>
	/// Only bucket IDs qualify, because HasBucketPath is true only for an ID that yields a
	/// non-empty bucket path.
	/// </summary>
	public override bool CanDeleteNonEmpty(string nodeID)
	{
		return HasBucketPath(nodeID);
	}

	#region Display Name Hooks

	/// <summary>
	/// The root reports None, files report None, and any other ID is treated as a bucket or folder
	/// that can hold both files and folders.
	/// </summary>
	public override FileSystemNodeType GetAllowedChildNodeTypes(string nodeID)
	{
		//Root
		if (RootNodeID.Equals(nodeID, StringComparison.Ordinal))
			return FileSystemNodeType.None;

		//File
		if (HasObjectPath(nodeID))
			return FileSystemNodeType.None;

		//Bucket or directory
		return FileSystemNodeType.File | FileSystemNodeType.Container;
	}

	public override string GetChildFileTerm(string id, TermCompositionFlags composition = TermCompositionFlags.None)
	{
		// The plural form is chosen only when the Plural flag is set, whatever other composition
		// flags accompany it.
		if (!((composition & TermCompositionFlags.Plural) == TermCompositionFlags.Plural))
			return "file";

		return "files";
	}

	public override string GetChildContainerTerm(string nodeID, TermCompositionFlags composition = TermCompositionFlags.None)
	{
		// Children of the root are buckets, so the root names its containers "bucket"; every other
		// container names its children "folder".
		bool plural = (composition & TermCompositionFlags.Plural) == TermCompositionFlags.Plural;

		//Root
		if (RootNodeID.Equals(nodeID, StringComparison.Ordinal))
		{
			return plural ? "buckets" : "bucket";
		}
		else
		{
			return plural ? "folders" : "folder";
		}
	}

	#endregion

	#region Name Validation Hooks

	/// <summary>
	/// Returns null when the name is acceptable and an error message otherwise. Directly under the
	/// root only containers are allowed, and their names go through the S3 bucket naming rules;
	/// below that, any name without the path separator passes.
	/// </summary>
	public override string ValidateFileSystemNodeName(FileSystemNodeNameValidationParameters parameters)
	{
		//Root node must be a bucket
		if (IsRootNode(parameters.ParentID))
		{
			if (parameters.NodeType == FileSystemNodeType.Container)
				return ValidateBucketName(parameters.NodeName);
			else
				return "File or directory can't be created in root node!";
		}
		else
		{
			if (parameters.NodeName.Contains(PathSeparator) || parameters.NodeName.Contains(PathSeparator))
				return "Name can't contain file system separator.";

			return null;
		}
	}

	#endregion

	#region Amazon S3 - specific Interface

	public AmazonFileSystemProviderConfiguration GetConfiguration()
	{
		lock (configurationLock)
			return configuration;
	}

	public void SetConfiguration(AmazonFileSystemProviderConfiguration value)
	{
		// Assigning the instance already held returns early without taking the lock.
		if (value == GetConfiguration())
			return;

		lock (configurationLock)
		{
			configuration = value;
		}
	}

	/// <summary>
	/// Builds the client on the first call; later calls return that same instance.
	/// </summary>
	public RegionAwareS3Client GetS3Client()
	{
		if (s3Client == null)
		{
			s3Client = CreateS3Client();
		}

		return s3Client;
	}

	private RegionAwareS3Client CreateS3Client()
	{
		// Connection data is looked up for the configured project, so GetConfiguration must return
		// a non-null configuration here.
		var connectionData = connectionService.GetConnectionData(GetConfiguration().Project);
		return new RegionAwareS3Client(GetConfiguration().Project, connectionData);
	}

	/// <summary>
	/// Paired with RevokeClient in try/finally blocks throughout the class; RevokeClient has an
	/// empty body, so every caller shares the one cached client.
	/// </summary>
	public IAmazonS3 AquireClient()
	{
		return GetS3Client();
	}

	public void RevokeClient(IAmazonS3 client)
	{
	}

	/// <summary>
	/// Built from the client's ServiceURL on first read and cached, which also forces the client to
	/// be created.
	/// </summary>
	protected override Uri NodeSystemServiceRoot
	{
		get
		{
			if (serviceUri == null)
				serviceUri = new Uri(GetS3Client().Config.ServiceURL);

			return serviceUri;
		}
	}

	protected override IFileSystemNode RootFileSystemNode => rootNode;

	#endregion

	#region Node Enumeration and Information

	#region Child Nodes

	public override IEnumerable<IFileSystemNode> GetChildNodes(string id, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties)
	{
		return ListChildNodes(id, options, properties, AmazonFileSystemNodeProperties.None, false);
	}

	public IEnumerable<IAmazonFileSystemNode> GetChildNodes(string id, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties, bool explodeVersions)
	{
		return ListChildNodes(id, options, properties, amazonProperties, explodeVersions);
	}

	/// <summary>
	/// Routes the root ID to the bucket listing and every other ID to the path enumeration. A null
	/// options argument is replaced by the default options before either branch runs.
	/// </summary>
	private IEnumerable<IAmazonFileSystemNode> ListChildNodes(string id, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties, bool explodeVersions)
	{
		var client = AquireClient();
		try
		{
			if (options == null)
				options = FileSystemChildNodeRetrievalOptions.Default;

			//Root.
			if (IsRootNode(id))
				return ListBucketNodes(client, options, properties, amazonProperties);

			//Path.
			return EnumerateChildNodes(client, id, options, properties, amazonProperties, explodeVersions);
		}
		finally
		{
			RevokeClient(client);
		}
	}

	/// <summary>
	/// The returned sequence is built with Concat and Select, which are deferred, so
	/// BuildBucketNode and the deep enumeration run only when the caller enumerates it. That
	/// happens after ListChildNodes has already called RevokeClient, which is harmless only because
	/// RevokeClient does nothing.
	/// </summary>
	private IEnumerable<IAmazonFileSystemNode> ListBucketNodes(IAmazonS3 client, FileSystemChildNodeRetrievalOptions options, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties)
	{
		var result = Enumerable.Empty<IAmazonFileSystemNode>();

		//Note: We intentionally use the non-async variant to work around a bug in the SDK:
		//https://github.com/aws/aws-sdk-net/issues/754
		var listBucketsResponse = client.ListBuckets();

		//Twiddle our account ID for caching purposes.
		lock (ownerLock)
		{
			// Only the first listing sets the owner ID; later listings leave the cached value
			// untouched.
			if (accountOwnerId == null)
				accountOwnerId = listBucketsResponse.Owner.Id;
		}

		var buckets = listBucketsResponse.Buckets;

		//Containers.
		if (options.NodeTypeFilter == FileSystemNodeType.None || (options.NodeTypeFilter & FileSystemNodeType.Container) != 0)
			result = result.Concat(from bucket in buckets select BuildBucketNode(client, "/" + bucket.BucketName, properties, amazonProperties));

		//Deep.
		if (options.RetrievalMode == FileSystemChildNodeRetrievalMode.AllChildren)
			result = result.Concat(buckets.SelectMany(bucket => EnumerateChildNodes(client, "/" + bucket.BucketName, options, properties, amazonProperties, false)));

		return result;
	}

	/// <summary>
	/// Splits a "/bucket/key" path at the first separator after trimming slashes at both ends. For
	/// "/mybucket/dir/file.txt" the trimmed text is "mybucket/dir/file.txt", the first separator is
	/// at index 8, so bucketName is "mybucket" and bucketPath is "dir/file.txt". For "/mybucket"
	/// there is no separator and bucketPath stays null.
	/// </summary>
	private void SplitBucketAndKey(string path, out string bucketName, out string bucketPath)
	{
		bucketPath = null;

		var trimmedPath = path.Trim('/');

		int location = trimmedPath.IndexOf('/');

		if (location == -1)
		{
			bucketName = trimmedPath;
			return;
		}

		bucketName = trimmedPath.Substring(0, location);
		bucketPath = trimmedPath.Substring(location + 1, trimmedPath.Length - location - 1);

		// Restores the trailing separator that Trim removed, so "/mybucket/dir/" yields the key
		// "dir/" and stays recognisable as a folder key.
		if (path.EndsWith(PathSeparator))
			bucketPath += PathSeparator;
	}

	/// <summary>
	/// Keys ending in the separator count as directory placeholders; BuildObjectNode marks such
	/// objects Hidden.
	/// </summary>
	private static bool IsDirectoryPath(string path)
	{
		if (path.EndsWith(PathSeparator, StringComparison.Ordinal))
			return true;

		if (path.EndsWith("-strings", StringComparison.Ordinal))
			return true;

		return false;
	}

	#endregion

	#region Node IDs

	/// <summary>
	/// Bucket IDs are "/" followed by the bucket name; the prefix is removed and any trailing slash
	/// dropped. A null result means the ID does not carry that prefix.
	/// </summary>
	private string GetBucketPath(string nodeID)
	{
		var bucketPath = FileSystemBase.EliminatePrefix(nodeID, "/");

		if (bucketPath == null)
			return null;

		return bucketPath.TrimEnd('/');
	}

	/// <summary>
	/// Returns only the object key part of an object ID, with any version or deletion markers
	/// already stripped.
	/// </summary>
	private string GetObjectPath(string nodeID)
	{
		var parts = ParseNodePath(nodeID);

		if (parts == null)
			return null;

		return parts.GetKey();
	}

	/// <summary>
	/// After the versionless root prefix, the remainder may begin with markers in this fixed order:
	/// "/DirVer" (deleted), "/del_" (delete marker), "/DirMarker" (latest version), "/ver'id'" and
	/// "/mod'text'". Each recognised marker is recorded and removed, and whatever is left is the
	/// key. A marker appearing out of this order is left inside the key.
	/// </summary>
	private static NodePathParts ParseNodePath(string nodeID)
	{
		var objectPath = FileSystemBase.EliminatePrefix(nodeID, VersionlessRootNodeID);

		if (objectPath == null)
			return null;

		var result = new NodePathParts();

		if (objectPath.StartsWith("/DirVer"))
		{
			result.SetDeleted(true);
			objectPath = objectPath.Replace("/DirVer", string.Empty);
		}
		if (objectPath.StartsWith("/del_"))
		{
			result.SetDeleteMarker(true);
			objectPath = objectPath.Replace("/del_", string.Empty);
		}
		if (objectPath.StartsWith("/DirMarker"))
		{
			result.SetLatestVersion(true);
			objectPath = objectPath.Replace("/DirMarker", string.Empty);
		}

		// The quoted value starts right after the five-character marker. For "/ver'abc'/b/f.txt"
		// the closing quote is at index 8, so length is 3, the version is "abc", and the key
		// continues from index 9 as "/b/f.txt".
		if (objectPath.StartsWith("/ver'"))
		{
			var start = 5;
			var length = objectPath.IndexOf('\'', start) - start;
			result.SetVersionId(objectPath.Substring(start, length));
			objectPath = objectPath.Substring(start + length + 1);
		}
		if (objectPath.StartsWith("/mod'"))
		{
			var start = 5;
			var length = objectPath.IndexOf('\'', start) - start;
			result.SetModifiedText(objectPath.Substring(start, length));
			objectPath = objectPath.Substring(start + length + 1);
		}

		result.SetKey(objectPath);
		return result;
	}

	/// <summary>
	/// Returns the folder path with deletion markers removed, or null when the ID lacks the
	/// directory prefix.
	/// </summary>
	private string GetDirectoryPath(string nodeID)
	{
		ParseDirectoryFlags(nodeID, out string directoryPath, out bool isDeleted, out bool isDeleteMarker);
		return directoryPath;
	}

	/// <summary>
	/// Folder IDs use the same "/DirVer" and "/del_" markers as object IDs, in the same order, but
	/// carry no version or modification text.
	/// </summary>
	private static void ParseDirectoryFlags(string nodeID, out string path, out bool isDeleted, out bool isDeleteMarker)
	{
		path = null;
		isDeleted = false;
		isDeleteMarker = false;

		var directoryPath = FileSystemBase.EliminatePrefix(nodeID, DirectoryNodeIDPrefix);

		if (directoryPath == null)
			return;

		if (directoryPath.StartsWith("/DirVer"))
		{
			isDeleted = true;
			directoryPath = directoryPath.Replace("/DirVer", string.Empty);
		}
		if (directoryPath.StartsWith("/del_"))
		{
			isDeleteMarker = true;
			directoryPath = directoryPath.Replace("/del_", string.Empty);
		}

		path = directoryPath;
	}

	private bool HasObjectPath(string nodeID)
	{
		return !string.IsNullOrEmpty(GetObjectPath(nodeID));
	}

	private bool HasDirectoryPath(string nodeID)
	{
		return !string.IsNullOrEmpty(GetDirectoryPath(nodeID));
	}

	private bool HasBucketPath(string nodeID)
	{
		return !string.IsNullOrEmpty(GetBucketPath(nodeID));
	}

	/// <summary>
	/// Root has no parent, buckets are children of the root, and objects and folders climb one path
	/// segment at a time. An ID that is none of these throws.
	/// </summary>
	public override string GetParentNodeID(string nodeID)
	{
		if (IsRootNode(nodeID))
			return null;

		if (HasBucketPath(nodeID))
			return RootFileSystemNode.ID;

		var path = GetObjectPath(nodeID);
		if (path == null)
		{
			path = GetDirectoryPath(nodeID);
			if (path == null)
				throw new Exception();
		}

		// A path with a single segment, such as "/b", sits directly under the root.
		if (path.Trim('/').IndexOf('/') == -1)
			return RootFileSystemNode.ID;

		// For the folder path "/b/x/y/" the key is "x/y/", trimmed to "x/y"; its last separator
		// gives the parent folder "b/x". For the object "/b/f.txt" the key "f.txt" has no
		// separator, so the parent is the bucket ID "/b".
		SplitBucketAndKey(path, out string bucketName, out string key);

		if (key == null)
			key = string.Empty;
		else
			key = key.TrimEnd('/');

		var lastSeparator = key.LastIndexOf('/');
		if (lastSeparator == -1)
			return string.Format("{0}{1}", "/", bucketName);

		return string.Format("{0}{1}/{2}", DirectoryNodeIDPrefix, bucketName, key.Substring(0, lastSeparator));
	}

	#endregion

	#region Node Construction

	/// <summary>
	/// Only properties whose flags are set are filled; size and child counts are never filled for
	/// buckets. Each requested Amazon property costs one S3 call: location, versioning state and
	/// policy are fetched separately.
	/// </summary>
	private IAmazonFileSystemNode BuildBucketNode(IAmazonS3 client, string path, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties)
	{
		var node = new AmazonFileNode();

		if (properties.HasFlag(FileSystemNodeProperties.ID))
			node.ID = path;

		var parsedPath = GetBucketPath(path);

		if (properties.HasFlag(FileSystemNodeProperties.Path))
			node.Path = parsedPath;
		if (properties.HasFlag(FileSystemNodeProperties.Type))
			node.NodeType = FileSystemNodeType.Container;
		if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
			node.FileTypeSmallImage = fileSystemUiService.BucketSmallImage;
		if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
			node.FileTypeLargeImage = fileSystemUiService.BucketLargeImage;

		// Trimming both ends turns the parsed bucket path into the bare bucket name that S3
		// requests expect.
		var bucketName = parsedPath.Trim('/');

		if (properties.HasFlag(FileSystemNodeProperties.Name))
			node.Name = bucketName;

		//Omitted: NodeSize, ChildNodeContainerCount, ChildNodeFileCount

		bool useLocation = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.BucketLocation);
		bool useBucketPolicy = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.BucketPolicy);
		bool useVersionStatus = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.BucketVersioning);

		if (useLocation)
		{
			var locationResponse = client.GetBucketLocation(new GetBucketLocationRequest()
			{
				BucketName = bucketName,
			});

			// The raw location string from S3 is mapped to the program's region info by the region
			// service.
			node.BucketLocation = regionService.GetRegionInfoFromLocality(locationResponse.Location);
		}

		if (useVersionStatus)
		{
			var versioningResponse = client.GetBucketVersioning(new GetBucketVersioningRequest()
			{
				BucketName = bucketName
			});

			node.BucketVersioning = AmazonBucketVersioningInfo.FromSdkValue(versioningResponse.VersioningConfig);
		}

		if (useBucketPolicy)
		{
			var policyResponse = client.GetBucketPolicy(new GetBucketPolicyRequest
			{
				BucketName = bucketName
			});

			node.BucketPolicy = policyResponse.Policy;
		}

		return node;
	}

	/// <summary>
	/// Same steps as BuildBucketNode, but the S3 calls are awaited with the caller's cancellation
	/// token and without resuming on the captured context.
	/// </summary>
	private async Task<IAmazonFileSystemNode> BuildBucketNodeAsync(IAmazonS3 client, string path, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties, CancellationToken ct)
	{
		var node = new AmazonFileNode();

		if (properties.HasFlag(FileSystemNodeProperties.ID))
			node.ID = path;

		var parsedPath = GetBucketPath(path);

		if (properties.HasFlag(FileSystemNodeProperties.Path))
			node.Path = parsedPath;
		if (properties.HasFlag(FileSystemNodeProperties.Type))
			node.NodeType = FileSystemNodeType.Container;
		if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
			node.FileTypeSmallImage = fileSystemUiService.BucketSmallImage;
		if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
			node.FileTypeLargeImage = fileSystemUiService.BucketLargeImage;

		var bucketName = parsedPath.Trim('/');

		if (properties.HasFlag(FileSystemNodeProperties.Name))
			node.Name = bucketName;

		//Omitted: NodeSize, ChildNodeContainerCount, ChildNodeFileCount

		bool useLocation = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.BucketLocation);
		bool useBucketPolicy = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.BucketPolicy);
		bool useVersionStatus = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.BucketVersioning);

		if (useLocation)
		{
			var locationResponse = await client.GetBucketLocationAsync(new GetBucketLocationRequest()
			{
				BucketName = bucketName
			}, ct).ConfigureAwait(false);

			node.BucketLocation = regionService.GetRegionInfoFromLocality(locationResponse.Location);
		}

		if (useVersionStatus)
		{
			var versioningResponse = await client.GetBucketVersioningAsync(new GetBucketVersioningRequest()
			{
				BucketName = bucketName
			}, ct).ConfigureAwait(false);

			node.BucketVersioning = AmazonBucketVersioningInfo.FromSdkValue(versioningResponse.VersioningConfig);
		}

		if (useBucketPolicy)
		{
			var policyResponse = await client.GetBucketPolicyAsync(new GetBucketPolicyRequest
			{
				BucketName = bucketName
			}, ct).ConfigureAwait(false);

			node.BucketPolicy = policyResponse.Policy;
		}

		return node;
	}

	/// <summary>
	/// The obj argument is the listing entry when the caller has one; with null, any property that
	/// a listing would have supplied is fetched from S3 instead. The parsed ID decides the key, the
	/// version that metadata is read from, and whether deleted icons are used.
	/// </summary>
	private IAmazonFileSystemNode BuildObjectNode(IAmazonS3 client, string path, S3Object obj, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties)
	{
		var node = new AmazonFileNode();

		if (properties.HasFlag(FileSystemNodeProperties.ID))
			node.ID = path;

		var pathParts = ParseNodePath(path);
		if (properties.HasFlag(FileSystemNodeProperties.Path))
			node.Path = pathParts.GetKey();

		if (properties.HasFlag(FileSystemNodeProperties.Name))
		{
			var objectPath = pathParts.GetKey();
			// An object key always has at least a bucket segment in front of the name, so a key
			// without any separator is rejected by throwing.
			var lastSeparator = objectPath.LastIndexOf('/');
			if (lastSeparator == -1)
				throw new Exception();

			node.Name = objectPath.Substring(lastSeparator + 1, objectPath.Length - lastSeparator - 1);
		}

		if (properties.HasFlag(FileSystemNodeProperties.Attributes) && IsDirectoryPath(pathParts.GetKey()))
			node.Attributes |= FileSystemNodeAttributes.Hidden;

		if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
		{
			// Deleted versions and delete markers get the versioning service's deleted-file icon;
			// live objects get the local icon registered for their extension.
			if (pathParts.IsDeleted() || pathParts.IsDeleteMarkerFlag())
				node.FileTypeSmallImage = versioningUiService.GetDeletedFileImageByExtension(PathEx.GetExtensionNoChecks(pathParts.GetKey()), true);
			else
				node.FileTypeSmallImage = localImagesService.GetImageAssociatedWithFileExtension(LocalFileImageType.SmallIcon, PathEx.GetExtensionNoChecks(pathParts.GetKey()));
		}
		if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
		{
			if (pathParts.IsDeleted() || pathParts.IsDeleteMarkerFlag())
				node.FileTypeLargeImage = versioningUiService.GetDeletedFileImageByExtension(PathEx.GetExtensionNoChecks(pathParts.GetKey()), false);
			else
				node.FileTypeLargeImage = localImagesService.GetImageAssociatedWithFileExtension(LocalFileImageType.LargeIcon, PathEx.GetExtensionNoChecks(pathParts.GetKey()));
		}

		if (properties.HasFlag(FileSystemNodeProperties.Type))
			node.NodeType = FileSystemNodeType.File;

		if (amazonProperties.HasFlag(AmazonFileSystemNodeProperties.StorageClass))
		{
			// Without a listing entry the key is used as a list prefix, and the result is trusted
			// only when exactly one object matches, since a prefix such as "a.txt" would also
			// match "a.txt.bak".
			if (obj == null)
			{
				var name = GetObjectName(path);
				var response = client.ListObjects(new ListObjectsRequest
				{
					BucketName = name.BucketName,
					Prefix = name.Key
				});

				if (response.S3Objects.Count == 1)
					obj = response.S3Objects[0];
			}

			if (obj != null)
				node.StorageClass = AmazonStorageClassConverter.FromSdkValue(AmazonS3Util.ConvertToS3StorageClass(obj.StorageClass));
		}

		var wantsSize = properties.HasFlag(FileSystemNodeProperties.Size);
		var wantsModified = properties.HasFlag(FileSystemNodeProperties.LastModificationTimeUtc);
		var wantsContentType = properties.HasFlag(FileSystemNodeProperties.ContentType);
		var wantsEtag = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.ETag);
		var wantsChecksum = properties.HasFlag(FileSystemNodeProperties.Checksum);
		var wantsServerSideEncryption = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.ServerSideEncryptionMethod);
		var wantsCacheControl = properties.HasFlag(FileSystemNodeProperties.CacheControl);

		// The modification time comes from the listing entry first, otherwise from the
		// "/mod'text'" part of the ID. Clearing wantsModified on either path keeps it from forcing
		// a metadata request.
		if (wantsModified)
		{
			if (obj != null)
			{
				node.LastModificationTimeUtc = obj.LastModified.ToUniversalTime();
				wantsModified = false;
			}
			else if (pathParts.GetModifiedText() != null && pathParts.GetModifiedText() != null)
			{
				node.LastModificationTimeUtc = DateTime.Parse(pathParts.GetModifiedText()).ToUniversalTime();
				wantsModified = false;
			}
		}

		GetObjectMetadataResponse mdResult = null;

		// Because && binds tighter than ||, a metadata request is made when any metadata-only
		// property is wanted, or when there is no listing entry and size or time is still needed.
		// This guarantees mdResult is non-null in every branch below that reads it.
		if (wantsContentType | wantsEtag | wantsChecksum | wantsServerSideEncryption | wantsCacheControl || obj == null && (wantsSize | wantsModified))
		{
			SplitBucketAndKey(pathParts.GetKey(), out string bucketName, out string objectKey);

			var mdReq = new GetObjectMetadataRequest
			{
				BucketName = bucketName,
				Key = objectKey,
				VersionId = pathParts.GetVersionId()
			};

			mdResult = client.GetObjectMetadata(mdReq);
		}

		if (wantsSize)
			node.Size = obj != null ? obj.Size : mdResult.ContentLength;

		// S3 returns the ETag in double quotes; these are stripped, and the same value also serves
		// as the checksum.
		if (wantsEtag)
			node.ETag = mdResult.ETag != null ? mdResult.ETag.Trim('"') : null;
		if (wantsChecksum)
			node.Checksum = mdResult.ETag != null ? mdResult.ETag.Trim('"') : null;

		if (wantsContentType)
			node.ContentType = mdResult.Headers.ContentType;

		if (wantsServerSideEncryption)
			node.ServerSideEncryptionMethod = AmazonServerSideEncryptionMethodConverter.FromSdkValue(mdResult.ServerSideEncryptionMethod);

		if (wantsModified)
			node.LastModificationTimeUtc = mdResult.LastModified.ToUniversalTime();

		if (wantsCacheControl)
			node.CacheControl = mdResult.Headers.CacheControl;

		return node;
	}

	/// <summary>
	/// Same rules as BuildObjectNode, with each S3 call awaited under the given token.
	/// </summary>
	private async Task<IAmazonFileSystemNode> BuildObjectNodeAsync(IAmazonS3 client, string path, S3Object obj, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties, CancellationToken ct)
	{
		var node = new AmazonFileNode();

		if (properties.HasFlag(FileSystemNodeProperties.ID))
			node.ID = path;

		var pathParts = ParseNodePath(path);
		var key = pathParts.GetKey();

		if (properties.HasFlag(FileSystemNodeProperties.Path))
			node.Path = key;

		if (properties.HasFlag(FileSystemNodeProperties.Name))
		{
			var lastSeparator = key.LastIndexOf('/');
			if (lastSeparator == -1)
				throw new Exception();

			node.Name = key.Substring(lastSeparator + 1, key.Length - lastSeparator - 1);
		}

		if (properties.HasFlag(FileSystemNodeProperties.Attributes) && IsDirectoryPath(key))
			node.Attributes |= FileSystemNodeAttributes.Hidden;

		// Computed once here because both icon sizes depend on it.
		bool isDeletedVersion = pathParts.IsDeleted() || pathParts.IsDeleteMarkerFlag();

		if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
		{
			node.FileTypeSmallImage = isDeletedVersion
				? versioningUiService.GetDeletedFileImageByExtension(PathEx.GetExtensionNoChecks(key), true)
				: localImagesService.GetImageAssociatedWithFileExtension(LocalFileImageType.SmallIcon, PathEx.GetExtensionNoChecks(key));
		}
		if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
		{
			node.FileTypeLargeImage = isDeletedVersion
				? versioningUiService.GetDeletedFileImageByExtension(PathEx.GetExtensionNoChecks(key), false)
				: localImagesService.GetImageAssociatedWithFileExtension(LocalFileImageType.LargeIcon, PathEx.GetExtensionNoChecks(key));
		}

		if (properties.HasFlag(FileSystemNodeProperties.Type))
			node.NodeType = FileSystemNodeType.File;

		if (amazonProperties.HasFlag(AmazonFileSystemNodeProperties.StorageClass))
		{
			if (obj == null)
			{
				var name = GetObjectName(path);
				var listing = await client.ListObjectsAsync(new ListObjectsRequest
				{
					BucketName = name.BucketName,
					Prefix = name.Key
				}, ct).ConfigureAwait(false);

				if (listing.S3Objects.Count == 1)
					obj = listing.S3Objects[0];
			}

			if (obj != null)
				node.StorageClass = AmazonStorageClassConverter.FromSdkValue(AmazonS3Util.ConvertToS3StorageClass(obj.StorageClass));
		}

		var wantsSize = properties.HasFlag(FileSystemNodeProperties.Size);
		var wantsModified = properties.HasFlag(FileSystemNodeProperties.LastModificationTimeUtc);
		var wantsContentType = properties.HasFlag(FileSystemNodeProperties.ContentType);
		var wantsEtag = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.ETag);
		var wantsChecksum = properties.HasFlag(FileSystemNodeProperties.Checksum);
		var wantsServerSideEncryption = amazonProperties.HasFlag(AmazonFileSystemNodeProperties.ServerSideEncryptionMethod);
		var wantsCacheControl = properties.HasFlag(FileSystemNodeProperties.CacheControl);

		if (wantsModified)
		{
			var modifiedText = pathParts.GetModifiedText();

			if (obj != null)
			{
				node.LastModificationTimeUtc = obj.LastModified.ToUniversalTime();
				wantsModified = false;
			}
			else if (modifiedText != null)
			{
				node.LastModificationTimeUtc = DateTime.Parse(modifiedText).ToUniversalTime();
				wantsModified = false;
			}
		}

		GetObjectMetadataResponse metadata = null;

		// Same condition as the synchronous builder: && binds tighter than ||, so metadata is
		// fetched for any metadata-only property, or for size or time when no listing entry was
		// passed.
		bool needsMetadata = wantsContentType | wantsEtag | wantsChecksum | wantsServerSideEncryption | wantsCacheControl
			|| obj == null && (wantsSize | wantsModified);

		if (needsMetadata)
		{
			SplitBucketAndKey(key, out string bucketName, out string objectKey);

			metadata = await client.GetObjectMetadataAsync(new GetObjectMetadataRequest
			{
				BucketName = bucketName,
				Key = objectKey,
				VersionId = pathParts.GetVersionId()
			}, ct).ConfigureAwait(false);
		}

		if (wantsSize)
			node.Size = obj != null ? obj.Size : metadata.ContentLength;

		if (wantsEtag)
			node.ETag = metadata.ETag != null ? metadata.ETag.Trim('"') : null;
		if (wantsChecksum)
			node.Checksum = metadata.ETag != null ? metadata.ETag.Trim('"') : null;

		if (wantsContentType)
			node.ContentType = metadata.Headers.ContentType;

		if (wantsServerSideEncryption)
			node.ServerSideEncryptionMethod = AmazonServerSideEncryptionMethodConverter.FromSdkValue(metadata.ServerSideEncryptionMethod);

		if (wantsModified)
			node.LastModificationTimeUtc = metadata.LastModified.ToUniversalTime();

		if (wantsCacheControl)
			node.CacheControl = metadata.Headers.CacheControl;

		return node;
	}

	/// <summary>
	/// Builds a folder node from the ID alone without calling S3, which is why the async lookup can
	/// call it directly. Deleted and delete-marker folders get the versioning service's
	/// deleted-folder icon.
	/// </summary>
	private IAmazonFileSystemNode BuildFolderNode(IAmazonS3 client, string path, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties)
	{
		var node = new AmazonFileNode();

		if (properties.HasFlag(FileSystemNodeProperties.ID))
			node.ID = path;

		ParseDirectoryFlags(path, out string directoryPath, out bool isDeleted, out bool isDeleteMarker);

		if (properties.HasFlag(FileSystemNodeProperties.Path))
			node.Path = directoryPath.TrimEnd('/');

		if (properties.HasFlag(FileSystemNodeProperties.Type))
			node.NodeType = FileSystemNodeType.Container;

		if (properties.HasFlag(FileSystemNodeProperties.Name))
		{
			// The trailing separator is removed first so that the last segment, not an empty
			// string, becomes the name.
			var trimmedPath = directoryPath.TrimEnd('/');
			var lastSeparator = trimmedPath.LastIndexOf('/');
			if (lastSeparator == -1)
				throw new Exception();

			node.Name = trimmedPath.Substring(lastSeparator + 1, trimmedPath.Length - lastSeparator - 1);
		}

		// Folders are S3 key prefixes rather than real objects, so they are marked as virtual
		// directories.
		if (properties.HasFlag(FileSystemNodeProperties.Attributes) && !HasBucketPath(path))
			node.Attributes = FileSystemNodeAttributes.VirtualDirectory;

		if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
		{
			if (isDeleted | isDeleteMarker)
			{
				node.FileTypeSmallImage = versioningUiService.GetDeletedDirectoryImage(true);
			}
			else
			{
				// The first folder that needs an icon loads it; every later folder reuses the
				// cached object.
				if (directoryImageSmall == null)
					directoryImageSmall = localImagesService.GetDirectoryImage(DirectoryImageType.SmallIconClosed, null);

				node.FileTypeSmallImage = directoryImageSmall;
			}
		}

		if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
		{
			if (isDeleted | isDeleteMarker)
			{
				node.FileTypeLargeImage = versioningUiService.GetDeletedDirectoryImage(false);
			}
			else
			{
				if (directoryImageLarge == null)
					directoryImageLarge = localImagesService.GetDirectoryImage(DirectoryImageType.LargeIconClosed, null);

				node.FileTypeLargeImage = directoryImageLarge;
			}
		}

		return node;
	}

	#endregion

	#region Node Lookup

	public override IFileSystemNode GetNodeByID(string nodeID, FileSystemNodeProperties properties)
	{
		return GetNodeByID(nodeID, properties, AmazonFileSystemNodeProperties.None);
	}

	/// <summary>
	/// The checks run in a fixed order: root, bucket, object, then folder. The first form that
	/// parses decides how the ID is built, and an ID matching none of them throws with the ID in
	/// the message.
	/// </summary>
	public IAmazonFileSystemNode GetNodeByID(string nodeID, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties)
	{
		var client = AquireClient();
		try
		{
			if (IsRootNode(nodeID))
				return (IAmazonFileSystemNode)RootFileSystemNode;

			if (GetBucketPath(nodeID) != null)
				return BuildBucketNode(client, nodeID, properties, amazonProperties);

			if (GetObjectPath(nodeID) != null)
				return BuildObjectNode(client, nodeID, null, properties, amazonProperties);

			if (GetDirectoryPath(nodeID) != null)
				return BuildFolderNode(client, nodeID, properties, amazonProperties);

			throw new Exception(string.Format("Unknown node ID '{0}'.", nodeID));
		}
		finally
		{
			RevokeClient(client);
		}
	}

	/// <summary>
	/// Bucket and object nodes are awaited; folder nodes need no S3 call and are built
	/// synchronously.
	/// </summary>
	public async Task<IAmazonFileSystemNode> GetNodeByIDAsync(string nodeID, FileSystemNodeProperties properties, AmazonFileSystemNodeProperties amazonProperties, CancellationToken ct = default(CancellationToken))
	{
		var client = AquireClient();
		try
		{
			if (IsRootNode(nodeID))
				return (IAmazonFileSystemNode)RootFileSystemNode;

			if (GetBucketPath(nodeID) != null)
				return await BuildBucketNodeAsync(client, nodeID, properties, amazonProperties, ct).ConfigureAwait(false);

			if (GetObjectPath(nodeID) != null)
				return await BuildObjectNodeAsync(client, nodeID, null, properties, amazonProperties, ct).ConfigureAwait(false);

			if (GetDirectoryPath(nodeID) != null)
				return BuildFolderNode(client, nodeID, properties, amazonProperties);

			throw new Exception(string.Format("Unknown node ID '{0}'.", nodeID));
		}
		finally
		{
			RevokeClient(client);
		}
	}

	public override IProject Project
	{
		get
		{
			// Reads the configuration field without taking configurationLock, and yields null
			// until a configuration is set.
			if (configuration != null)
				return configuration.Project;

			return null;
		}
	}

	public override string ServiceName
	{
		get
		{
			return "Amazon S3";
		}
	}

	#endregion

	#endregion

	#region Existence and Containment

	/// <summary>
	/// The debugger steps over this method, so the expected not-found exceptions caught below do
	/// not stop in it while stepping.
	/// </summary>
	[DebuggerStepThrough]
	public override bool DoesNodeExist(string nodeID)
	{
		var client = AquireClient();
		try
		{
			if (IsRootNode(nodeID))
				return true;

			var objectPath = GetObjectPath(nodeID);
			if (objectPath != null)
			{
				// A HEAD request on the key decides existence; a 404 means missing and any other
				// S3 error is rethrown. No version is passed, so the current object is checked.
				SplitBucketAndKey(objectPath, out string bucketName, out string objectKey);

				try
				{
					var request = new GetObjectMetadataRequest()
					{
						BucketName = bucketName,
						Key = objectKey
					};
					client.GetObjectMetadata(request);
					return true;
				}
				catch (AmazonS3Exception ex)
				{
					if (ex.StatusCode == HttpStatusCode.NotFound)
						return false;

					throw;
				}
			}

			var directoryPath = GetDirectoryPath(nodeID);
			if (directoryPath != null)
			{
				//Use a list query: any key under the directory prefix means the directory exists.
				SplitBucketAndKey(directoryPath, out string bucketName, out string directoryKey);

				// Appending the separator keeps the folder "dir" from matching keys of a sibling
				// such as "dir2/file".
				if (directoryKey != null && !directoryKey.EndsWith(PathSeparator))
					directoryKey += PathSeparator;

				var request = new ListObjectsRequest()
				{
					BucketName = bucketName,
					Prefix = directoryKey,
					MaxKeys = 1
				};

				try
				{
					return client.ListObjects(request).S3Objects.Count > 0;
				}
				catch (AmazonS3Exception ex)
				{
					if (ex.StatusCode == HttpStatusCode.NotFound)
						return false;

					throw;
				}
			}

			var bucketPath = GetBucketPath(nodeID);
			if (bucketPath != null)
				return AmazonS3Util.DoesS3BucketExistV2(client, bucketPath.Trim('/'));

			return false;
		}
		finally
		{
			RevokeClient(client);
		}
	}

	/// <summary>
	/// Maps a path and node type to an ID: "/" is the root and only valid as a container, files get
	/// the versionless object prefix, a container path with no inner separator becomes a bucket ID
	/// such as "/mybucket" from "mybucket", and deeper container paths get the directory prefix.
	/// </summary>
	public override string GetNodeIDFromPath(string path, FileSystemNodeType type)
	{
		if (type == FileSystemNodeType.None)
			throw new ArgumentException("Either file or container must be specified.");

		//Root.
		if (path == PathSeparator)
		{
			if (type != FileSystemNodeType.Container)
				throw new Exception();

			return RootFileSystemNode.ID;
		}

		if (type == FileSystemNodeType.File)
			return VersionlessRootNodeID + path;

		// Spaces, backslashes and slashes are trimmed from both ends before counting separators,
		// so a trailing slash alone does not make a path deeper than a bucket.
		if (path.Trim(' ', '\\', '/').Count(x => x == '/') == 0)
			return '/' + path;

		return DirectoryNodeIDPrefix + path;
	}

	/// <summary>
	/// Returns null for a valid bucket name, otherwise the message for the first rule broken. For
	/// example "My-Bucket" fails the uppercase check and "ab" fails the length check before any
	/// pattern is tried.
	/// </summary>
	private string ValidateBucketName(string bucketName)
	{
		if (!bucketName.Equals(bucketName.ToLowerInvariant(), StringComparison.Ordinal))
			return "Bucket name can't contain uppercase characters.";

		// Bucket names must be at least 3 and no more than 63 characters long.
		var length = bucketName.Length;
		// A length check of 3 to 63 characters also rejects the empty string here.
		if (length < 3 || length > 63)
			return "Bucket name has to be 3 to 63 characters long.";

		// Bucket names can consist only of lowercase letters, numbers, dots and hyphens.
		if (!Regex.IsMatch(bucketName, @"^[a-z0-9.\-]+$"))
			return "Bucket name can only contain lowercase letters, numbers, dots and hyphens.";

		// Bucket names must begin and end with a letter or number.
		if (!Regex.IsMatch(bucketName, @"^[a-z0-9]") || !Regex.IsMatch(bucketName, @"[a-z0-9]$"))
			return "Bucket name must begin and end with a letter or number.";

		// Bucket names must not be formatted as an IP address (for example, 192.168.5.4).
		var isIpAddress = Regex.IsMatch(bucketName, @"^(?:\d{1,3}\.){3}\d{1,3}$");
		if (isIpAddress)
			return "Bucket name can't be confused with an IP address.";

		// Bucket names must not start with the prefix xn--.
		var startsWithPrefix = Regex.IsMatch(bucketName, @"^xn--.*");
		if (startsWithPrefix)
			return "Bucket name can't start with a dash.";

		return null;
	}

	/// <summary>
	/// Only delete markers of files cannot be opened; deleted versions and folders can. Empty IDs
	/// return false before GetObjectName, which throws for the root ID.
	/// </summary>
	public override bool CanOpen(string nodeID)
	{
		// Abort if the item is not something that can be read. Check the name vs. supported I/O.
		if (string.IsNullOrEmpty(nodeID))
			return false;

		var info = GetObjectName(nodeID);

		if (info.IsDeleteMarker == true && info.Type == AmazonFileSystemObjectType.File)
			return false;

		return true;
	}

	/// <summary>
	/// Deleted versions and delete markers, whether files or folders, cannot be renamed.
	/// </summary>
	public override bool CanRename(string nodeID)
	{
		// Abort if the item is not something that can be renamed. Check the name vs. supported I/O.
		if (string.IsNullOrEmpty(nodeID))
			return false;

		var info = GetObjectName(nodeID);

		if (info.IsDeleted == true || info.IsDeleteMarker == true)
			return false;

		return true;
	}

	/// <summary>
	/// Deleted versions and delete markers report that they cannot be read from.
	/// </summary>
	public override bool CanReadFrom(string nodeID)
	{
		// Abort if the item is not something that can be read. Check the name vs. supported I/O.
		if (string.IsNullOrEmpty(nodeID))
			return false;

		var info = GetObjectName(nodeID);

		if (info.IsDeleted == true || info.IsDeleteMarker == true)
			return false;

		return true;
	}

	/// <summary>
	/// The kind is decided as object, then bucket, then folder, the same order GetNodeByID uses for
	/// buckets and objects. Files also receive version and deletion flags parsed from the ID;
	/// folders receive deletion flags and a key ending in the separator, so it can serve directly
	/// as a list prefix.
	/// </summary>
	public AmazonFileSystemObjectName GetObjectName(string path)
	{
		if (IsRootNode(path))
			throw new Exception();

		var result = new AmazonFileSystemObjectName();

		var objectPath = GetObjectPath(path);
		if (objectPath == null)
		{
			objectPath = GetBucketPath(path);
			if (objectPath == null)
			{
				objectPath = GetDirectoryPath(path);
				result.Type = AmazonFileSystemObjectType.Directory;
			}
			else
			{
				result.Type = AmazonFileSystemObjectType.Bucket;
			}
		}
		else
		{
			result.Type = AmazonFileSystemObjectType.File;
		}

		// For a bucket the key stays null, because the bucket path has no separator after
		// trimming.
		string bucketName, key;
		SplitBucketAndKey(objectPath, out bucketName, out key);

		result.BucketName = bucketName;
		result.Key = key;

		if (result.Type == AmazonFileSystemObjectType.File)
		{
			//Analyze.
			var nodeInfo = ParseNodePath(path);
			result.VersionID = nodeInfo.GetVersionId();

			result.IsDeleted = nodeInfo.IsDeleted();
			result.IsDeleteMarker = nodeInfo.IsDeleteMarkerFlag();
			result.IsLatestVersion = nodeInfo.IsLatestVersion();
		}
		else if (result.Type == AmazonFileSystemObjectType.Directory)
		{
			ParseDirectoryFlags(path, out objectPath, out bool isDeleted, out bool isDeleteMarker);
			result.IsDeleted = isDeleted;
			result.IsDeleteMarker = isDeleteMarker;

			if (!result.Key.EndsWith(PathSeparator))
				result.Key += PathSeparator;
		}

		return result;
	}

	#endregion

	#region IO

	/// <summary>
	/// Returns a seekable buffered stream over the object that downloads 512 KiB ranges on demand.
	/// Each S3 call retries after a fixed two-second delay, with Int32.MaxValue given as the retry
	/// limit. Without a length hint, the length comes from a HEAD request first.
	/// </summary>
	public override async Task<Stream> OpenFileForReadingAsync(FileReadingParameters parameters, CancellationToken ct = default(CancellationToken))
	{
		var retryPolicy = new HttpStatusRetryPolicy(new LinearRetry(TimeSpan.FromSeconds(2), Int32.MaxValue));

		var streamLengthHint = parameters.StreamLengthHint;
		if (!streamLengthHint.HasValue)
		{
			var response = await GetObjectMetadataAsync(parameters.FileNodeID, retryPolicy, ct).ConfigureAwait(false);

			streamLengthHint = response.ContentLength;
		}

		var streamParameters = new BufferedReadStreamParameters
		{
			Length = streamLengthHint.Value,
			ReadSizeInBytes = 512 * 1024,
			ReadToStreamCallback = async delegate (Stream dest, long start, int sizeInBytes, CancellationToken readCt)
			{
				// The ID is resolved to bucket, key and version on every block, so the exact
				// version named in the ID is always the one read.
				var name = GetObjectName(parameters.FileNodeID);

				var request = new GetObjectRequest
				{
					BucketName = name.BucketName,
					Key = name.Key,
					VersionId = name.VersionID,
					ByteRange = new ByteRange(start, start + sizeInBytes)
				};

				var buffer = new byte[sizeInBytes];

				// offset is declared inside the retried delegate, so each retry starts filling the
				// buffer from zero again. A short response throws, which lets the retry policy
				// request the range anew.
				await RetriableAction.DoAsync(async delegate
				{
					using (var result = await AquireClient().GetObjectAsync(request, ct).ConfigureAwait(false))
					using (var st = result.ResponseStream)
					{
						int offset = 0;

						while (offset != sizeInBytes)
						{
							var read = await st.ReadAsync(buffer, offset, sizeInBytes - offset, ct).ConfigureAwait(false);

							if (read == 0)
								throw new Exception("Unexpected end of stream before all the bytes we expected were read.");

							offset += read;
						}
					}
				}, retryPolicy, ct).ConfigureAwait(false);

				// The block is written only after it was read in full, so dest never receives a
				// partial block.
				await dest.WriteAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false);
			}
		};

		var stream = new BufferedReadStream(streamParameters);

		return stream;
	}

	/// <summary>
	/// Reports file size, content type and modification time from one HEAD request, with the same
	/// 512 KiB block size that OpenFileForReadingAsync reads.
	/// </summary>
	public override async Task<FileReadingSupportInfo> GetFileReadingSupportInfoAsync(string nodeID, CancellationToken ct = default(CancellationToken))
	{
		var retryPolicy = new HttpStatusRetryPolicy(new LinearRetry(TimeSpan.FromSeconds(2), Int32.MaxValue));

		var metadata = await GetObjectMetadataAsync(nodeID, retryPolicy, ct).ConfigureAwait(false);

		var supportInfo = new FileReadingSupportInfo
		{
			ReadBlockSizeHint = 512 * 1024,
			StreamSupportsSeek = true,
			FileSize = metadata.ContentLength,
			ContentType = metadata.Headers.ContentType,
			LastModificationTimeUtc = metadata.LastModified.ToUniversalTime()
		};

		return supportInfo;
	}

	/// <summary>
	/// The version from the ID is included, so metadata is read for that specific version; the
	/// request is sent again under the retry policy on failure.
	/// </summary>
	private async Task<GetObjectMetadataResponse> GetObjectMetadataAsync(string nodeID, IRetryPolicy retryPolicy, CancellationToken ct)
	{
		var name = GetObjectName(nodeID);

		var response = await RetriableAction.DoAsync(async delegate
		{
			var metadataRequest = new GetObjectMetadataRequest
			{
				BucketName = name.BucketName,
				Key = name.Key,
				VersionId = name.VersionID
			};

			return await AquireClient().GetObjectMetadataAsync(metadataRequest, ct);
		}, retryPolicy, ct).ConfigureAwait(false);

		return response;
	}

	#endregion

	#region Public Interface Extensions

	/// <summary>
	/// Returns the cached owner ID when a bucket listing has already supplied it; otherwise it
	/// lists the buckets once and stores the owner. The network call runs outside the lock, so two
	/// callers may both list before one stores the value.
	/// </summary>
	public string AccountCanonicalId
	{
		get
		{
			string result;

			lock (ownerLock)
				result = accountOwnerId;

			if (result != null)
				return result;

			var client = AquireClient();
			try
			{
				result = client.ListBuckets().Owner.Id;

				lock (ownerLock)
					accountOwnerId = result;
			}
			finally
			{
				RevokeClient(client);
			}

			return result;
		}
	}

	/// <summary>
	/// Produces the "/name" form used for bucket IDs, so the result can be passed straight back to
	/// GetNodeByID.
	/// </summary>
	public string GetParentBucketID(string nodeID)
	{
		var name = GetObjectName(nodeID);

		return "/" + name.BucketName;
	}

	/// <summary>
	/// Strips version and deletion markers by rebuilding the ID from the parsed key or folder path.
	/// For the object ID ending in "/ver'abc'/b/f.txt" the result ends in "/b/f.txt". Null or empty
	/// input is returned unchanged, and IDs of neither form give null.
	/// </summary>
	public string GetVersionlessNodeID(string nodeID)
	{
		if (string.IsNullOrEmpty(nodeID))
			return nodeID;

		var pathParts = ParseNodePath(nodeID);
		if (pathParts != null)
			return VersionlessRootNodeID + pathParts.GetKey();

		ParseDirectoryFlags(nodeID, out string directoryPath, out bool isDeleted, out bool isDeleteMarker);
		if (directoryPath != null)
			return DirectoryNodeIDPrefix + directoryPath;

		return null;
	}

	/// <summary>
	/// Only the Normalized comparison changes anything: folder IDs lose their deletion markers, and
	/// object IDs marked as the latest version are reduced to the versionless ID, so they compare
	/// equal to the plain object. All other IDs are returned unchanged.
	/// </summary>
	public override string GetNodeIDComparisonKey(string nodeID, IDComparisonType compareBy = IDComparisonType.Default)
	{
		if (string.IsNullOrEmpty(nodeID))
			return nodeID;

		if (compareBy == IDComparisonType.Normalized)
		{
			if (nodeID.StartsWith(DirectoryNodeIDPrefix, StringComparison.Ordinal))
			{
				ParseDirectoryFlags(nodeID, out string directoryPath, out bool isDeleted, out bool isDeleteMarker);
				if (directoryPath != null)
					return DirectoryNodeIDPrefix + directoryPath;
			}
			else if (nodeID.Contains("/DirMarker"))
			{
				var info = ParseNodePath(nodeID);

				if (info != null && info.IsLatestVersion())
					return VersionlessRootNodeID + info.GetKey();
			}
		}

		return nodeID;
	}

	#endregion

	/// <summary>
	/// Result of ParseNodePath: the bare object key plus the version ID, modification text and
	/// deletion or latest flags read from the ID's markers.
	/// </summary>
	private sealed class NodePathParts
	{
		private string key;
		private string versionId;
		private string modifiedText;
		private bool isDeleteMarker;
		private bool isLatestVersion;
		private bool isDeleted;

		public string GetKey()
		{
			return key;
		}

		public void SetKey(string value)
		{
			key = value;
		}

		public string GetVersionId()
		{
			return versionId;
		}

		public void SetVersionId(string value)
		{
			versionId = value;
		}

		public string GetModifiedText()
		{
			return modifiedText;
		}

		public void SetModifiedText(string value)
		{
			modifiedText = value;
		}

		public bool IsDeleteMarkerFlag()
		{
			return isDeleteMarker;
		}

		public void SetDeleteMarker(bool value)
		{
			isDeleteMarker = value;
		}

		public bool IsLatestVersion()
		{
			return isLatestVersion;
		}

		public void SetLatestVersion(bool value)
		{
			isLatestVersion = value;
		}

		public bool IsDeleted()
		{
			return isDeleted;
		}

		public void SetDeleted(bool value)
		{
			isDeleted = value;
		}
	}

	/// <summary>
	/// Holds either a listed S3 object or version information, depending on which constructor was
	/// used; HasS3Object tells the two apart when the listed object is non-null.
	/// </summary>
	private sealed class ListedNode
	{
		private S3Object s3Object;
		private ObjectVersionInfo version;

		public ListedNode(S3Object s3Object)
		{
			SetS3Object(s3Object);
		}

		public ListedNode(ObjectVersionInfo version)
		{
			SetVersion(version);
		}

		public S3Object GetS3Object()
		{
			return s3Object;
		}

		private void SetS3Object(S3Object value)
		{
			s3Object = value;
		}

		public ObjectVersionInfo GetVersion()
		{
			return version;
		}

		private void SetVersion(ObjectVersionInfo value)
		{
			version = value;
		}

		public bool HasS3Object()
		{
			return GetS3Object() != null;
		}
	}

	/// <summary>
	/// Version ID and deletion flags for one object version.
	/// </summary>
	private sealed class ObjectVersionInfo
	{
		private string versionId;
		private bool deleted;
		private bool deleteMarker;

		public string GetVersionId()
		{
			return versionId;
		}

		public void SetVersionId(string value)
		{
			versionId = value;
		}

		public bool IsDeleted()
		{
			return deleted;
		}

		public void SetDeleted(bool value)
		{
			deleted = value;
		}

		public bool IsDeleteMarker()
		{
			return deleteMarker;
		}

		public void SetDeleteMarker(bool value)
		{
			deleteMarker = value;
		}
	}
}
