/*
 * Changes the storage class or server-side encryption of an existing S3 object by copying the
 * object onto its own key with one setting replaced. A shared helper reads the object's ACL,
 * storage class, redirect location and encryption method into a prepared copy request and ACL
 * request, so settings that are not being changed carry over. The caller overrides one field, runs
 * the copy, and only then writes the saved ACL back, because an in-place copy does not keep the
 * old grants.
 */
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Amazon.Contracts
{
    public static class AmazonS3AsyncUtil
    {
        /// <summary>
        /// Passes a null version, so the copy starts from the object's current version.
        /// </summary>
        public static async Task SetObjectStorageClassAsync(this IAmazonS3 s3Client, string bucketName, string key, S3StorageClass sClass, CancellationToken cancellationToken = default(CancellationToken))
        {
            await s3Client.SetObjectStorageClassAsync(bucketName, key, null, sClass, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The copy is awaited before the ACL put so that the put lands on the object the copy has
        /// just written.
        /// </summary>
        public static async Task SetObjectStorageClassAsync(this IAmazonS3 s3Client, string bucketName, string key, string version, S3StorageClass sClass, CancellationToken cancellationToken = default(CancellationToken))
        {
            Tuple<CopyObjectRequest, PutACLRequest> tmp = await GetCopyAndPutRequestsFromExistingObject(s3Client, bucketName, key, version, cancellationToken).ConfigureAwait(false);
            
            tmp.Item1.StorageClass = sClass;
            CopyObjectResponse copyResponse = await s3Client.CopyObjectAsync(tmp.Item1, cancellationToken).ConfigureAwait(false);

            // In a versioned bucket the copy creates a new version, and setting its ID puts the
            // saved grants on that version; when no ID comes back, the put targets the key's
            // current object.
            if (!string.IsNullOrEmpty(copyResponse.VersionId))
            {
                tmp.Item2.VersionId = copyResponse.VersionId;
            }

            await s3Client.PutACLAsync(tmp.Item2, cancellationToken).ConfigureAwait(false);

        }

        /// <summary>
        /// Called as a plain static method, unlike the storage-class overloads, and forwards with a
        /// null version.
        /// </summary>
        public static async Task SetServerSideEncryptionAsync(IAmazonS3 s3Client, string bucketName, string key, ServerSideEncryptionMethod method, CancellationToken cancellationToken = default(CancellationToken))
        {
            await SetServerSideEncryptionAsync(s3Client, bucketName, key, null, method, cancellationToken).ConfigureAwait(false);
        }

        public static async Task SetServerSideEncryptionAsync(IAmazonS3 s3Client, string bucketName, string key, string version, ServerSideEncryptionMethod method, CancellationToken cancellationToken = default(CancellationToken))
        {
            Tuple<CopyObjectRequest, PutACLRequest> tmp = await GetCopyAndPutRequestsFromExistingObject(s3Client, bucketName, key, version, cancellationToken).ConfigureAwait(false);

            // Only the encryption method is replaced; the storage class read from the listing
            // stays as it was.
            tmp.Item1.ServerSideEncryptionMethod = method;
            CopyObjectResponse copyResponse = await s3Client.CopyObjectAsync(tmp.Item1, cancellationToken).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(copyResponse.VersionId))
            {
                tmp.Item2.VersionId = copyResponse.VersionId;
            }

            await s3Client.PutACLAsync(tmp.Item2, cancellationToken).ConfigureAwait(false);

        }

        /// <summary>
        /// Returns the copy request as Item1 and the ACL request as Item2. The ACL request carries
        /// no version until the caller sets one.
        /// </summary>
        private static async Task<Tuple<CopyObjectRequest, PutACLRequest>> GetCopyAndPutRequestsFromExistingObject(IAmazonS3 s3Client, string bucketName, string key, string version, CancellationToken cancellationToken = default(CancellationToken))
        {
            GetACLRequest aclRequest = new GetACLRequest() { BucketName = bucketName, Key = key };

            if (version != null)
            {
                aclRequest.VersionId = version;
            }

            GetACLResponse aclResponse = await s3Client.GetACLAsync(aclRequest, cancellationToken).ConfigureAwait(false);

            PutACLRequest pRequest = new PutACLRequest()
            {
                BucketName = bucketName,
                Key = key,
                AccessControlList = aclResponse.AccessControlList
            };

            // Listed keys come back in sorted order, so with MaxKeys 1 and the key as prefix, the
            // key itself is returned when it exists, since it sorts before every longer key that
            // starts with it.
            ListObjectsResponse listResponse = await s3Client.ListObjectsAsync(new ListObjectsRequest() { BucketName = bucketName, Prefix = key, MaxKeys = 1 }, cancellationToken).ConfigureAwait(false);

            // Throws when no key in the bucket starts with the given key.
            if (listResponse.S3Objects.Count != 1)
            { throw new InvalidOperationException("Cannot find file to modify."); }

            GetObjectMetadataRequest metadataRequest = new GetObjectMetadataRequest() { BucketName = bucketName, Key = key };
            GetObjectMetadataResponse metadataResponse = await s3Client.GetObjectMetadataAsync(metadataRequest, cancellationToken).ConfigureAwait(false);

            // Source and destination are the same key, so the copy replaces the object in place.
            CopyObjectRequest cRequest = new CopyObjectRequest()
            {
                DestinationBucket = bucketName,
                DestinationKey = key,
                SourceBucket = bucketName,
                SourceKey = key,
                StorageClass = S3StorageClass.FindValue(listResponse.S3Objects[0].StorageClass),
            };

            if (version != null)
            {
                cRequest.SourceVersionId = version;
            }

            // Taken from the object's current metadata, so the copy keeps these values unless the
            // caller overrides them.
            cRequest.WebsiteRedirectLocation = metadataResponse.WebsiteRedirectLocation;
            cRequest.ServerSideEncryptionMethod = metadataResponse.ServerSideEncryptionMethod;

            return Tuple.Create(cRequest, pRequest);
        }

    }
}
