using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Amazon.S3;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.FileSystem;

/// <summary>
/// Provides additional Amazon S3 helper functions.
/// </summary>
[Export(typeof(IAmazonS3Helper))]
sealed internal class
AmazonS3Helper:
IAmazonS3Helper {
	#region IAmazonS3Helper Members

	/// <summary>
	/// Gets all versions of the specified S3 object.
	/// </summary>
	/// <param name="client">S3 client.</param>
	/// <param name="bucketName">Bucket to which the object belongs.</param>
	/// <param name="key">Object key.</param>
	/// <returns>Enumeration of object versions.</returns>
	public IEnumerable<S3ObjectVersion>
	GetAllVersions(IAmazonS3 client,string bucketName,string key) {
		#region Check Arguments
		if(client==null)
			throw new ArgumentNullException("client");

		if(bucketName==null)
			throw new ArgumentNullException("bucketName");
		#endregion

		List<S3ObjectVersion> versions = new List<S3ObjectVersion>();
		ListVersionsRequest request = new ListVersionsRequest() {
			BucketName=bucketName,
			Prefix=key
		};

		while(true) {
			ListVersionsResponse response = client.ListVersions(request);
			// A null key lists the whole bucket and keeps every version; otherwise only exact
			// matches survive the prefix listing.
			versions.AddRange(response.Versions.Where(x => key==null || x.Key==key));

			if(!response.IsTruncated)
				break;

			request.KeyMarker = response.NextKeyMarker;
			request.VersionIdMarker = response.NextVersionIdMarker;
		}

		return versions;
	}

	/// <summary>
	/// Deletes all versions of the specified S3 object.
	/// </summary>
	/// <param name="client">S3 client.</param>
	/// <param name="bucketName">Bucket to which the object belongs.</param>
	/// <param name="key">Object key.</param>
	public void
	DeleteAllVersions(IAmazonS3 client,string bucketName,string key) {
		// GetAllVersions reads every page before any delete starts, so deleting cannot disturb the
		// paging markers.
		this.DeleteObjects(client,bucketName,this.GetAllVersions(client,bucketName,key).Select(x => new KeyVersion {
			Key=x.Key,
			VersionId=x.VersionId
		}));
	}

	/// <summary>
	/// Deletes objects in S3.
	/// </summary>
	/// <param name="client">S3 client.</param>
	/// <param name="bucketName">Bucket to which the objects belong.</param>
	/// <param name="objectVersions">Objects to delete.</param>
	public void
	DeleteObjects(IAmazonS3 client,string bucketName,IEnumerable<KeyVersion> objectVersions) {
		#region Check Arguments
		if(client==null)
			throw new ArgumentNullException("client");

		if(bucketName==null)
			throw new ArgumentNullException("bucketName");

		if(objectVersions==null)
			return;

		// A list is used as is; any other sequence is enumerated once into a copy.
		List<KeyVersion> objectVersionsList = objectVersions as List<KeyVersion> ?? objectVersions.ToList();
		// Null or empty input sends no request.
		if(objectVersionsList.Count<=0)
			return;
		#endregion

		DeleteObjectsRequest request = new DeleteObjectsRequest() {
			BucketName=bucketName
		};

		//S3 does not support deleting more than 1000 objects at a time.
		//Delete them in chunks.
		if(objectVersionsList.Count<=1000) {
			request.Objects.AddRange(objectVersionsList);
			client.DeleteObjects(request);

			return;
		}

		int offset = 0;

		//Delete the remaining objects in chunks until done.
		while(offset<objectVersionsList.Count) {
			// E.g. 2500 objects are sent as chunks of 1000, 1000 and 500.
			int chunkSize = Math.Min(objectVersionsList.Count-offset,1000);
			// The request object is reused, so the previous chunk must be cleared first.
			request.Objects.Clear();
			request.Objects.AddRange(objectVersionsList.GetRange(offset,chunkSize));

			client.DeleteObjects(request);

			offset += chunkSize;
		}
	}
	#endregion
}
