/*
 * Lists the contents and the version history of an S3-backed file system through the AWS SDK, and
 * turns each listed S3 object, version or derived folder into a node with an ID built from format
 * strings taken from AnnotationKeyLookup.bgn. EnumerateChildNodes picks one of two listing paths:
 * ListObjectEntries for plain listings, or ListPrefixEntries when versions are included. Both
 * produce ListedNode items that carry either an S3 object or a folder's ObjectVersionInfo.
 * ListVersionPages and ProjectObjectKeys are shared by these paths, and the public methods acquire
 * a client before listing and release it in a finally block.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local.Images;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Framework.IO;
using Gapotchenko.FX.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class AmazonFileSystemProvider : FileSystemBase, IAmazonFileSystemProvider, IFileSystemProvider, IFileSystemContextInfoProvider
{
  /// <summary>
  /// Lists every stored version of one object, delete markers included. Each version is returned as
  /// a file node that takes its name and path from the node resolved for directoryPath.
  /// </summary>
  public IEnumerable<IAmazonFileSystemNode> GetFileVersions(
    string directoryPath,
    FileSystemNodeProperties properties = FileSystemNodeProperties.None)
  {
    // The method is an iterator, so the client is acquired only when enumeration starts. The
    // finally block runs when enumeration ends or the enumerator is disposed.
    var s3Client = this.AquireClient();
    try
    {
      var objectName = this.GetObjectName(directoryPath);
      var nodeById = this.GetNodeByID(directoryPath, FileSystemNodeProperties.Name | FileSystemNodeProperties.Path);
      string prefix = nodeById.Path;
      // The prefix used in each ID keeps a trailing '/' only when the caller's path had one.
      if (directoryPath.EndsWith("/"))
        prefix = nodeById.Path.TrimEnd('/') + "/";
      ListVersionsRequest listVersionsRequest = new ListVersionsRequest()
      {
        BucketName = objectName.BucketName,
        Prefix = objectName.Key,
        Delimiter = "/"
      };
      // The Delimiter of "/" keeps deeper keys out of the results. The prefix still matches longer
      // sibling keys, such as "a.txt.bak" for "a.txt", so the check below keeps exact key matches
      // only.
      foreach (S3ObjectVersion version in AmazonFileSystemProvider.ListVersionPages(s3Client, listVersionsRequest))
      {
        if (string.CompareOrdinal(version.Key, objectName.Key) != 0)
          continue;
        AmazonFileNode fileNode = new AmazonFileNode();
        fileNode.ID = string.Format(
          AnnotationKeyLookup.bgn(-206514963),
          AnnotationKeyLookup.bgn(-206514699),
          version.IsDeleteMarker ? AnnotationKeyLookup.bgn(-206514849) : string.Empty,
          version.IsLatest ? AnnotationKeyLookup.bgn(-206514695) : string.Empty,
          version.VersionId,
          prefix);
        fileNode.Name = nodeById.Name;
        fileNode.Path = nodeById.Path;
        fileNode.LastModificationTimeUtc = version.LastModified.ToUniversalTime();
        fileNode.NodeType = FileSystemNodeType.File;
        fileNode.Size = version.Size;
        fileNode.ETag = version.ETag;
        fileNode.StorageClass = AmazonStorageClassConverter.FromSdkValue(AmazonS3Util.ConvertToS3StorageClass(version.StorageClass));
        // Icons are looked up only when the caller asks for them, because each lookup goes to the
        // local images service.
        if (properties.HasFlag(FileSystemNodeProperties.FileTypeSmallImage))
          fileNode.FileTypeSmallImage = this.localImagesService.GetImageAssociatedWithFileExtension(LocalFileImageType.SmallIcon, PathEx.GetExtensionNoChecks(nodeById.Path));
        if (properties.HasFlag(FileSystemNodeProperties.FileTypeLargeImage))
          fileNode.FileTypeLargeImage = this.localImagesService.GetImageAssociatedWithFileExtension(LocalFileImageType.LargeIcon, PathEx.GetExtensionNoChecks(nodeById.Path));
        yield return fileNode;
      }
    }
    finally
    {
      // The client goes back to the provider even if the caller stops enumerating early.
      this.RevokeClient(s3Client);
    }
  }

  /// <summary>
  /// Folders are yielded first, then files, and each half is skipped when NodeTypeFilter excludes
  /// it. A filter of None counts as both.
  /// </summary>
  private IEnumerable<IAmazonFileSystemNode> EnumerateChildNodes(
    IAmazonS3 s3Client,
    string directoryPath,
    FileSystemChildNodeRetrievalOptions options,
    FileSystemNodeProperties properties,
    AmazonFileSystemNodeProperties amazonProperties,
    bool includeVersions)
  {
    // Only an empty pattern or "*" is accepted. Any other filter throws before anything is listed.
    if (!string.IsNullOrEmpty(options.FilterPattern) && options.FilterPattern != "*")
      throw new NotSupportedException("This version is not designed to process filtered directory objects.");
    // The path is resolved as a directory first and then as a bucket. If neither works, an
    // exception is thrown.
    string pathRootedToBucket = this.GetDirectoryPath(directoryPath);
    if (pathRootedToBucket == null)
      pathRootedToBucket = this.GetBucketPath(directoryPath);
    if (pathRootedToBucket == null)
      throw new Exception(string.Format("No path provided to {0}", (object) directoryPath));
    // The trailing slash is removed here; both listing helpers add it back to the key.
    pathRootedToBucket = pathRootedToBucket.TrimEnd('/');
    IEnumerable<ListedNode> listedNodes;
    if (includeVersions)
      listedNodes = this.ListPrefixEntries(s3Client, pathRootedToBucket, options);
    else
      listedNodes = this.ListObjectEntries(s3Client, pathRootedToBucket, options);
    // The listing is read twice, once for folders and once for files. Memoize caches it so S3 is
    // queried only once.
    listedNodes = listedNodes.Memoize();
    if (options.NodeTypeFilter == FileSystemNodeType.None || options.NodeTypeFilter.HasFlag(FileSystemNodeType.Container))
    {
      foreach (ObjectVersionInfo folder in listedNodes.Where(n => !n.HasS3Object()).Select(n => n.GetVersion()))
      {
        string folderId;
        // The folder ID gets one extra part for a delete marker and a different one for any other
        // deleted folder, as flagged by ListPrefixEntries.
        if (folder.IsDeleted())
          folderId = AnnotationKeyLookup.bgn(-206514823) + (folder.IsDeleteMarker() ? AnnotationKeyLookup.bgn(-206514849) : AnnotationKeyLookup.bgn(-206514866)) + folder.GetVersionId();
        else
          folderId = AnnotationKeyLookup.bgn(-206514823) + folder.GetVersionId();
        yield return this.BuildFolderNode(s3Client, folderId, properties, amazonProperties);
      }
    }
    string bucketName;
    string key;
    this.SplitBucketAndKey(pathRootedToBucket, out bucketName, out key);
    if (options.NodeTypeFilter == FileSystemNodeType.None || options.NodeTypeFilter.HasFlag(FileSystemNodeType.File))
    {
      foreach (S3Object s3Object in listedNodes.Where(n => n.HasS3Object()).Select(n => n.GetS3Object()))
      {
        string objectId;
        // Versioned listings yield S3ObjectVersion items, which get the richer ID format. Plain
        // S3Object items get the short bucket-and-key format.
        S3ObjectVersion version = s3Object as S3ObjectVersion;
        if (version != null)
        {
          string versionState = string.Empty;
          // A version that is not the latest gets one state marker. The delete-marker marker is
          // used only when the latest version is itself a delete marker.
          if (!version.IsLatest)
            versionState = AnnotationKeyLookup.bgn(-206514866);
          else if (version.IsDeleteMarker)
            versionState = AnnotationKeyLookup.bgn(-206514849);
          objectId = string.Format(
            AnnotationKeyLookup.bgn(-206515031),
            AnnotationKeyLookup.bgn(-206514699),
            versionState,
            version.IsLatest ? AnnotationKeyLookup.bgn(-206514695) : string.Empty,
            version.VersionId,
            version.LastModified,
            bucketName,
            s3Object.Key);
        }
        else
        {
          objectId = string.Format(AnnotationKeyLookup.bgn(-206515041), AnnotationKeyLookup.bgn(-206514699), bucketName, s3Object.Key);
        }
        yield return this.BuildObjectNode(s3Client, objectId, s3Object, properties, amazonProperties);
      }
    }
  }

  /// <summary>
  /// Pages through ListObjects and yields folders before the objects of each page. Between pages,
  /// Marker is set from NextMarker until the response is no longer truncated.
  /// </summary>
  private IEnumerable<ListedNode> ListObjectEntries(
    IAmazonS3 s3Client,
    string directoryPath,
    FileSystemChildNodeRetrievalOptions options)
  {
    string bucketName;
    string directoryQueryString;
    this.SplitBucketAndKey(directoryPath, out bucketName, out directoryQueryString);
    // The trailing slash makes the prefix match only keys inside the folder. Without it, "docs"
    // would also match "docs2/...".
    if (directoryQueryString != null && !directoryQueryString.EndsWith("/"))
      directoryQueryString += "/";
    ListObjectsRequest listObjectsRequest1 = new ListObjectsRequest();
    listObjectsRequest1.BucketName = bucketName;
    listObjectsRequest1.Prefix = directoryQueryString;
    ListObjectsRequest listObjectsRequest2 = listObjectsRequest1;
    // A flat listing never yields folders, whatever the type filter says.
    bool includeDirectories = false;
    if (options.RetrievalMode != FileSystemChildNodeRetrievalMode.FlatListing)
      includeDirectories = options.NodeTypeFilter == FileSystemNodeType.None || options.NodeTypeFilter.HasFlag(FileSystemNodeType.Container);
    // With the "/" delimiter, S3 groups deeper keys into CommonPrefixes. Those become the direct
    // child folders.
    bool flag = options.RetrievalMode == FileSystemChildNodeRetrievalMode.DirectChildrenOnly;
    if (flag)
      listObjectsRequest2.Delimiter = "/";
    while (true)
    {
      ListObjectsResponse objectsResponse = s3Client.ListObjects(listObjectsRequest2);
      // The predicate ignores the object, so the page's objects are kept either all or none,
      // depending on whether files are wanted.
      List<S3Object> s3Objects = new List<S3Object>(objectsResponse.S3Objects.Where<S3Object>(o => options.NodeTypeFilter == FileSystemNodeType.None || options.NodeTypeFilter.HasFlag(FileSystemNodeType.File)));
      if (includeDirectories)
      {
        if (flag)
        {
          foreach (string commonPrefix in objectsResponse.CommonPrefixes)
          {
            ObjectVersionInfo folder = new ObjectVersionInfo();
            folder.SetVersionId(string.Format("{0}/{1}", (object) bucketName, (object) commonPrefix.Trim('/')));
            yield return new ListedNode(folder);
          }
        }
        else
        {
          // Without a delimiter, folders are derived from the object keys themselves. For example,
          // key "a/b/f.txt" under bucket root "bk" yields "bk/a/b" and "bk/a".
          foreach (string folderPath in this.ProjectObjectKeys(objectsResponse.S3Objects, directoryPath, bucketName))
          {
            ObjectVersionInfo folder = new ObjectVersionInfo();
            folder.SetVersionId(folderPath);
            yield return new ListedNode(folder);
          }
        }
      }
      foreach (S3Object s3Object in s3Objects)
      {
        // Keys ending in '/' are folder placeholder objects. They are listed as files only when
        // VirtualDirectoryFiles is set.
        if (!options.Flags.HasFlag(FileSystemChildNodeRetrievalFlags.VirtualDirectoryFiles) && AmazonFileSystemProvider.IsDirectoryPath(s3Object.Key))
          continue;
        yield return new ListedNode(s3Object);
      }
      if (!objectsResponse.IsTruncated)
        break;
      listObjectsRequest2.Marker = objectsResponse.NextMarker;
    }
  }

  /// <summary>
  /// Builds a listing from object versions. Folders are marked deleted when their contents are
  /// deleted, and for each file key the current or restorable version is returned.
  /// </summary>
  private IEnumerable<ListedNode> ListPrefixEntries(
    IAmazonS3 s3Client,
    string directoryPath,
    FileSystemChildNodeRetrievalOptions options)
  {
    string listingBucket;
    string listingKey;
    this.SplitBucketAndKey(directoryPath, out listingBucket, out listingKey);
    if (listingKey != null && !listingKey.EndsWith("/"))
      listingKey += "/";
    bool includeDirectories = false;
    if (options.RetrievalMode != FileSystemChildNodeRetrievalMode.FlatListing)
      includeDirectories = options.NodeTypeFilter == FileSystemNodeType.None || options.NodeTypeFilter.HasFlag(FileSystemNodeType.Container);
    bool isFolder = options.RetrievalMode == FileSystemChildNodeRetrievalMode.DirectChildrenOnly;
    // In a listing of direct children, only the entries one level below the listed folder are taken.
    Func<string, bool> acceptsFolder = folderPath => !isFolder || folderPath.Substring(listingBucket.Length + 1 + (listingKey ?? string.Empty).Length).IndexOf('/') == -1;
    // In a direct-children listing, objects in deeper folders are dropped. For example, with
    // listingKey "docs/", key "docs/a.txt" passes and "docs/x/a.txt" does not.
    Func<S3ObjectVersion, bool> acceptsVersion = objectVersion => !isFolder || objectVersion.Key.Substring((listingKey ?? string.Empty).Length).IndexOf('/') == -1;
    ListVersionsRequest listVersionsRequest = new ListVersionsRequest();
    listVersionsRequest.BucketName = listingBucket;
    listVersionsRequest.Prefix = listingKey;
    // All versions under the prefix are fetched once and cached, because each folder below and the
    // file pass scan them again.
    IEnumerable<S3ObjectVersion> enumerable = AmazonFileSystemProvider.ListVersionPages(s3Client, listVersionsRequest).Memoize();
    // folderPaths has the form "bucket/key". The folder filter removes the bucket, the slash and
    // the listing key before it looks for a further '/'.
    IEnumerable<string> folderPaths = this.ProjectObjectKeys(enumerable, directoryPath, listingBucket).Where(acceptsFolder);
    if (includeDirectories)
    {
      foreach (string current in folderPaths)
      {
        // deleteMarkerKeys collects the keys whose latest version is a delete marker. liveKeys
        // collects the keys that have any other version.
        HashSet<string> deleteMarkerKeys = new HashSet<string>(StringComparer.Ordinal);
        HashSet<string> liveKeys = new HashSet<string>(StringComparer.Ordinal);
        bool? allChildrenDeleted = null;
        bool hasLiveChild = false;
        bool hasChildren = false;
        bool flag1 = false;
        // The bucket name and its slash are removed to get the folder's key prefix. The slash at
        // the end stops sibling folders with longer names from matching.
        string key2 = current.Substring(listingBucket.Length + 1);
        if (!key2.EndsWith("/"))
          key2 += "/";
        // S3 returns versions sorted by key, and each key's versions newest first. So the entries
        // under one folder are contiguous and a key's latest version is seen before its older
        // ones.
        foreach (S3ObjectVersion current1 in enumerable)
        {
          if (current1.Key.StartsWith(key2, StringComparison.Ordinal))
          {
            if (current1.IsDeleteMarker && current1.IsLatest)
              deleteMarkerKeys.Add(current1.Key);
            else
              liveKeys.Add(current1.Key);
          }
          else
          {
            // Once the folder's block of keys has been passed, no later key can match, so the scan
            // stops.
            if (flag1)
              break;
            continue;
          }
          flag1 = true;
          // The folder's own placeholder key is not a child. Any other key under it counts as one.
          if (current1.Key.Length != key2.Length)
          {
            hasChildren = true;
            // One child whose latest version is not a delete marker means the folder is not
            // deleted, so the scan ends early.
            if (!deleteMarkerKeys.Contains(current1.Key))
            {
              allChildrenDeleted = false;
              break;
            }
            if (!allChildrenDeleted.HasValue)
              allChildrenDeleted = true;
            // A deleted child with an older, non-marker version counts as a live child. For
            // example, "a/x" with [delete marker (latest), v1] gives isDeleted true and
            // isDeleteMarker false.
            if (!hasLiveChild && liveKeys.Contains(current1.Key))
              hasLiveChild = true;
          }
        }
        bool isDeleted;
        bool isDeleteMarker;
        // A folder with no children takes its state from its own placeholder key. It is deleted if
        // that key's latest version is a delete marker, and it is a delete marker if the key has
        // no other version.
        if (hasChildren)
        {
          isDeleted = allChildrenDeleted == true;
          isDeleteMarker = isDeleted && !hasLiveChild;
        }
        else
        {
          isDeleted = deleteMarkerKeys.Contains(key2);
          isDeleteMarker = isDeleted && !liveKeys.Contains(key2);
        }
        ObjectVersionInfo folder = new ObjectVersionInfo();
        folder.SetVersionId(current);
        folder.SetDeleted(isDeleted);
        folder.SetDeleteMarker(isDeleteMarker);
        yield return new ListedNode(folder);
      }
    }
    // These variables hold state for the current key. They are reset whenever the key changes,
    // which works because versions arrive grouped by key and newest first.
    string str1 = (string) null;
    bool returned = false;
    bool deleted = false;
    foreach (S3ObjectVersion objectVersion in enumerable.Where<S3ObjectVersion>(acceptsVersion))
    {
      // Folder placeholder keys are skipped; folders come only from the pass above.
      if (objectVersion.Key.EndsWith("/"))
        continue;
      if (str1 == null)
        str1 = objectVersion.Key;
      if (!objectVersion.Key.Equals(str1, StringComparison.Ordinal))
      {
        str1 = objectVersion.Key;
        returned = false;
        deleted = false;
      }
      if (returned)
        continue;
      // If the latest version is live, it is returned. If it is a delete marker, the next
      // non-marker version is returned instead. For example, [marker, v2, v1] yields v2.
      if (objectVersion.IsLatest)
      {
        if (objectVersion.IsDeleteMarker)
        {
          deleted = true;
          continue;
        }
        returned = true;
        yield return new ListedNode((S3Object) objectVersion);
      }
      else if (deleted && !objectVersion.IsDeleteMarker)
      {
        returned = true;
        yield return new ListedNode((S3Object) objectVersion);
      }
    }
  }

  /// <summary>
  /// Walks each key upward one '/' at a time and yields each distinct ancestor as "bucket/path",
  /// stopping at rootPath. The root itself is never yielded, and a path is returned once per call
  /// even when many keys share it.
  /// </summary>
  internal IEnumerable<string> ProjectObjectKeys(
    IEnumerable<S3Object> s3Objects,
    string rootPath,
    string bucketName)
  {
    HashSet<string> returnedPaths = new HashSet<string>(StringComparer.Ordinal);
    foreach (S3Object current in s3Objects)
    {
      string key = current.Key;
      string folderPath;
      // If rootPath is never reached, the loop ends when the key has no '/' left, so top-level
      // folders under a bucket root are still yielded.
      do
      {
        int separatorIndex = key.LastIndexOf('/');
        if (separatorIndex == -1)
          break;
        key = key.Substring(0, separatorIndex);
        folderPath = string.Format("{0}/{1}", (object) bucketName, (object) key);
        if (folderPath != rootPath && returnedPaths.Add(folderPath))
          yield return folderPath;
      }
      while (folderPath != rootPath);
    }
  }

  /// <summary>
  /// Flattens paged version listings into one sequence. It updates KeyMarker and VersionIdMarker on
  /// the caller's request object, so the request is left pointing at the last page.
  /// </summary>
  internal static IEnumerable<S3ObjectVersion> ListVersionPages(
    IAmazonS3 s3Client,
    ListVersionsRequest listVersionsRequest)
  {
    while (true)
    {
      ListVersionsResponse versionsResponse = s3Client.ListVersions(listVersionsRequest);
      using (List<S3ObjectVersion>.Enumerator enumerator = versionsResponse.Versions.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          S3ObjectVersion current = enumerator.Current;
          yield return current;
        }
      }
      // The key marker and the version marker together say where the next page starts, because one
      // key can have many versions spread across pages.
      if (versionsResponse.IsTruncated)
      {
        listVersionsRequest.KeyMarker = versionsResponse.NextKeyMarker;
        listVersionsRequest.VersionIdMarker = versionsResponse.NextVersionIdMarker;
        versionsResponse = (ListVersionsResponse) null;
      }
      else
        break;
    }
  }

  /// <summary>
  /// Returns an ID for every version of every key under a folder or bucket, including delete
  /// markers and versions that are not the latest.
  /// </summary>
  public IEnumerable<string> GetAllChildrenVersionIDs(string directoryPath)
  {
    var s3Client = this.AquireClient();
    try
    {
      var objectName = this.GetObjectName(directoryPath);
      // Paths that resolve to a file are rejected with an exception.
      if (objectName.Type == AmazonFileSystemObjectType.File)
        throw new Exception();
      ListVersionsRequest listVersionsRequest = new ListVersionsRequest();
      listVersionsRequest.BucketName = objectName.BucketName;
      // The forced trailing slash keeps keys from sibling folders with longer names, such as
      // "ab/", out of the listing for "a".
      listVersionsRequest.Prefix = objectName.Key.TrimEnd('/') + "/";
      foreach (S3ObjectVersion version in AmazonFileSystemProvider.ListVersionPages(s3Client, listVersionsRequest))
        yield return string.Format(
          AnnotationKeyLookup.bgn(-206514798),
          AnnotationKeyLookup.bgn(-206514699),
          version.IsLatest ? AnnotationKeyLookup.bgn(-206514695) : string.Empty,
          version.VersionId,
          objectName.BucketName,
          version.Key);
    }
    finally
    {
      this.RevokeClient(s3Client);
    }
  }
}
