/*
 * Answers S3 versioning questions for a project's buckets through the project's file system
 * provider. Bucket versioning info is fetched from the provider and cached per project and bucket
 * name, and can be dropped from the cache on request. Deleted files are restored by listing each
 * node's object versions, collecting the delete markers and deleting those markers in one batch.
 * Versioned node IDs can also be mapped to their versionless forms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.Versioning;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

#region Service
/// <summary>
/// Provides access to additional Amazon S3 file versioning functionality.
/// </summary>
[Export(typeof(IAmazonFileVersioningService))]
sealed internal class
AmazonFileVersioningService:
IAmazonFileVersioningService {
	#region Construction

	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	public AmazonFileVersioningService() {}

	#endregion

	#region IAmazonFileVersioningService Members

	public AmazonBucketVersioningInfo
	GetBucketVersioning(IProject project,string bucketName,bool useCache=true) {
		VersioningCacheKey versioningCacheKey = new VersioningCacheKey(project,bucketName);
		AmazonBucketVersioningInfo versioning;

		// When useCache is false, the lookup is skipped, but the fresh result below still
		// overwrites the cached entry.
		if(useCache)
			lock(this.versioningCache)
				if(this.versioningCache.TryGetValue(versioningCacheKey,out versioning))
					return versioning;

		// The fetch runs outside the lock, so concurrent callers may both query the provider; the
		// last write to the cache wins.
		versioning =
			this.fileSystemService.GetProvider(project).GetNodeByID(bucketName,FileSystemNodeProperties.None,AmazonFileSystemNodeProperties.BucketVersioning).BucketVersioning;

		lock(this.versioningCache)
			this.versioningCache[versioningCacheKey] = versioning;

		return versioning;
	}

	public void
	InvalidateBucketVersioningCache(IProject project,string bucketName) {
		VersioningCacheKey versioningCacheKey = new VersioningCacheKey(project,bucketName);

		lock(this.versioningCache)
			if(this.versioningCache.ContainsKey(versioningCacheKey))
				this.versioningCache.Remove(versioningCacheKey);
	}

	public void
	RestoreDeletedFiles(AmazonRestoreDeletedFilesConfiguration configuration) {
		IAmazonFileSystemProvider fileSystemProvider = this.fileSystemService.GetProvider(configuration.Project);
		List<S3ObjectVersion> deleteMarkerVersions = new List<S3ObjectVersion>();

		// The client is handed back to the provider in the finally block, even if listing or
		// deleting throws.
		Amazon.S3.IAmazonS3 client = fileSystemProvider.AquireClient();

		try {
			foreach(string fileSystemNodeID in configuration.FileSystemNodeIDs) {
				AmazonFileSystemObjectName objectName = fileSystemProvider.GetObjectName(fileSystemNodeID);

				ListVersionsRequest request = new ListVersionsRequest {
					BucketName=objectName.BucketName,
					Prefix=objectName.Key
				};

				ListVersionsResponse response;
				while(true) {
					response = client.ListVersions(request);

					// Only delete markers are kept. The prefix listing can also return other keys
					// that start with this key, so an exact key match is required unless the key
					// ends with "/", where every marker under that folder prefix is taken.
					foreach(S3ObjectVersion version in response.Versions)
						if(version.IsDeleteMarker && (version.Key==objectName.Key || objectName.Key.EndsWith("/")))
							deleteMarkerVersions.Add(version);

					if(!response.IsTruncated)
						break;

					// Paging continues from both markers until S3 reports the listing is no longer
					// truncated.
					request.VersionIdMarker = response.NextVersionIdMarker;
					request.KeyMarker = response.NextKeyMarker;
				}
			}

			// All collected markers are deleted in the bucket of the first node ID. Removing a
			// delete marker makes the object's prior version current again.
			this.s3Helper.Value.DeleteObjects(client,fileSystemProvider.GetObjectName(configuration.FileSystemNodeIDs[0]).BucketName,deleteMarkerVersions.Select(x => new KeyVersion {
				Key=x.Key,
				VersionId=x.VersionId
			}));
		}
		finally {
			fileSystemProvider.RevokeClient(client);
		}
	}

	public string[]
	GetRestoredFileNodeIDs(IProject project,string[] fileSystemNodeIDs) {
		// The output keeps the input's indexes. For example, given ["a","b"], if "b" has no
		// versionless ID, the result is ["a'", null].
		if(fileSystemNodeIDs==null)
			return null;

		IAmazonFileSystemProvider fileSystemProvider = this.fileSystemService.GetProvider(project);

		int fileSystemNodeIDsLength = fileSystemNodeIDs.Length;
		string[] versionlessFileSystemNodeIDs = new string[fileSystemNodeIDsLength];
		for(int i=0;i<fileSystemNodeIDsLength;i++) {
			string fileSystemNodeID = fileSystemNodeIDs[i];
			fileSystemNodeID = fileSystemProvider.GetVersionlessNodeID(fileSystemNodeID);

			if(fileSystemNodeID!=null)
				versionlessFileSystemNodeIDs[i] = fileSystemNodeID;
		}

		return versionlessFileSystemNodeIDs;
	}
	#endregion

	#region Fields
	[Import] IAmazonFileSystemService fileSystemService;
	/// <summary>
	/// The cache is shared across calls and threads, so every read and write of it takes a lock on
	/// the dictionary.
	/// </summary>
	Dictionary<VersioningCacheKey,AmazonBucketVersioningInfo> versioningCache = new Dictionary<VersioningCacheKey,AmazonBucketVersioningInfo>();
	[Import] System.Lazy<IAmazonS3Helper> s3Helper;
	#endregion

	/// <summary>
	/// Default struct equality compares both fields, so keys match only when the project and the
	/// bucket name are both equal.
	/// </summary>
	struct
	VersioningCacheKey {
		#region Construction

		/// <summary>
		/// Initializes a new instance of this structure.
		/// </summary>
		/// <param name="project">Project under which the bucket resides.</param>
		/// <param name="bucketName">Bucket name.</param>
		public
		VersioningCacheKey(IProject project,string bucketName) {
			this.project = project;
			this.bucketName = bucketName;
		}
		#endregion

		#region Fields
		IProject project;
		string bucketName;
		#endregion
	}
}
#endregion
