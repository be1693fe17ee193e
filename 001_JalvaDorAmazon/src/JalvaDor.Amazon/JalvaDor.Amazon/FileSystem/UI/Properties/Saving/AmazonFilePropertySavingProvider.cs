/*
 * Applies a batch of property edits from a file-properties UI to Amazon S3 objects and buckets.
 * SaveChangesAsync walks the changes in order and routes each one by its change type. Some go to a
 * direct S3 client call made through the project's file system provider; the rest go to one of the
 * imported bucket services. Each direct call borrows a client from the provider and returns it in
 * a finally block. The project must be set through Project(value) before saving, and the service
 * fields are filled by MEF imports.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.BucketAccess;
using JalvaDor.Amazon.Contracts.Versioning;
using JalvaDor.Amazon.Contracts.Cors;
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Amazon.Contracts.BucketSettings;

namespace JalvaDor.Amazon.FileSystem.UI.Properties.Saving
{
    sealed class AmazonFilePropertySavingProvider : IFilePropertySavingProvider
    {
        /// <summary>
        /// Target of every save; it is read through Project() at each use, so replacing it between
        /// saves redirects later calls to the new project.
        /// </summary>
        private IProject project;

        public IProject Project()
        {
            return project;
        }

        public void Project(IProject value)
        {
            project = value;
        }

        /// <summary>
        /// Stays null until MEF composition fills it; it is the first service used in every save,
        /// so saving before composition fails immediately.
        /// </summary>
        [Import]
        private IAmazonFileSystemService fileSystemService = null;

        [Import]
        private IAmazonBucketAccessService bucketAccessService = null;

        [Import]
        private IAmazonBucketSettingsService bucketSettingsManager = null;

        [Import]
        private IAmazonFileVersioningService fileVersioningService = null;

        [Import]
        private IAmazonCorsService corsService = null;

        /// <summary>
        /// Saves changes.
        /// </summary>
        public async Task SaveChangesAsync(
             FilePropertyChangeInfo[] changes,
             Action<FilePropertySavingChangesProgressInfo> progress,
             CancellationToken cancellationToken = default(CancellationToken))
        {
            // An empty array passes this check: the provider is still fetched, but nothing is
            // changed and progress is never reported.
            if (changes == null)
                throw new ArgumentNullException("changes");

            // Fetched once and shared by every change in the batch, so all changes resolve node
            // IDs against the same provider.
            var provider = fileSystemService.GetProvider(Project());

            int counter = 0;

            // Changes run one at a time in array order. An exception stops the loop, so earlier
            // changes stay applied and later ones are never attempted.
            foreach (var changeInfo in changes)
            {
                switch(changeInfo.ChangeType)
                {
                    case FilePropertyChangeTypes.ContentType:
                    {
                        // Resolves the node ID to a bucket, key and object type; content type
                        // applies only to files, and any other type aborts the batch with a plain
                        // Exception.
                        var id = provider.GetObjectName(changeInfo.FileNodeID);

                        if (id.Type != AmazonFileSystemObjectType.File)
                            throw new Exception();

                        var client = provider.AquireClient();

                        try
                        {
                            // S3 object metadata cannot be edited in place, so the object is
                            // copied onto itself. The current metadata is read first because the
                            // REPLACE copy discards whatever the request does not restate.
                            var existing = await client.GetObjectMetadataAsync(new GetObjectMetadataRequest { BucketName = id.BucketName, Key = id.Key }, cancellationToken).ConfigureAwait(false);

                            // Under REPLACE, settings left out of the request fall back to
                            // defaults. Storage class, encryption method and KMS key, and redirect
                            // location are therefore copied from the current object. Without this,
                            // an object in a non-default storage class would be rewritten with the
                            // default one.
                            var request = new CopyObjectRequest
                            {
                                SourceBucket = id.BucketName,
                                DestinationBucket = id.BucketName,
                                SourceKey = id.Key,
                                DestinationKey = id.Key, //specifying the bucket and the key to its self will make a copy over the existing
                                MetadataDirective = S3MetadataDirective.REPLACE,
                                ContentType = changeInfo.NewValue as string,
                                StorageClass = existing.StorageClass,
                                ServerSideEncryptionMethod = existing.ServerSideEncryptionMethod,
                                ServerSideEncryptionKeyManagementServiceKeyId = existing.ServerSideEncryptionKeyManagementServiceKeyId,
                                WebsiteRedirectLocation = existing.WebsiteRedirectLocation
                            };

                            // User-defined metadata is carried over key by key, because REPLACE
                            // would otherwise drop it.
                            foreach (var key in existing.Metadata.Keys)
                                request.Metadata.Add(key, existing.Metadata[key]);

                            // Only these five standard headers are preserved; a header missing
                            // from the current object is left unset rather than written as null.
                            foreach (var header in new[] { "Cache-Control", "Content-Disposition", "Content-Encoding", "Content-Language", "Expires" })
                            {
                                if (existing.Headers[header] != null)
                                    request.Headers[header] = existing.Headers[header];
                            }

                            await client.CopyObjectAsync(request, cancellationToken).ConfigureAwait(false);
                        }
                        finally
                        {
                            // Returned even when the copy fails or is cancelled, so a failed
                            // change does not leave the client checked out.
                            provider.RevokeClient(client);
                        }

                        break;
                    }

                    case FilePropertyChangeTypes.PublicAccess:
                    {
                        var id = provider.GetObjectName(changeInfo.FileNodeID);

                        if (id.Type != AmazonFileSystemObjectType.Bucket)
                            throw new Exception();

                        var client = provider.AquireClient();

                        try
                        {
                            // A null value removes the bucket policy. Any other value must be a
                            // policy string; a non-string value throws InvalidCastException.
                            if (changeInfo.NewValue == null)
                            {
                                await client.DeleteBucketPolicyAsync(new DeleteBucketPolicyRequest { BucketName = id.BucketName }, cancellationToken).ConfigureAwait(false);
                            }
                            else
                            {
                                await client.PutBucketPolicyAsync(new PutBucketPolicyRequest { BucketName = id.BucketName, Policy = (string)changeInfo.NewValue }, cancellationToken).ConfigureAwait(false);
                            }
                        }
                        finally
                        {
                            provider.RevokeClient(client);
                        }

                        break;
                    }

                    case FilePropertyChangeTypes.BucketAccessLevel:
                    {
                        // Unboxing cast; a NewValue of any other type throws InvalidCastException
                        // before the service is called.
                        await bucketAccessService.SetBucketAccessLevelAsync(Project(), changeInfo.FileNodeID, (AmazonPublicBucketAccessLevel)changeInfo.NewValue, cancellationToken).ConfigureAwait(false);

                        break;
                    }

                    case FilePropertyChangeTypes.BucketStorageClass:
                    {
                        // Read-modify-write: the full current settings are loaded and only the
                        // default storage class is changed. Writing the object back this way keeps
                        // the bucket's other settings.
                        var settings = await bucketSettingsManager.GetBucketSettingsAsync(Project(), changeInfo.FileNodeID, true, cancellationToken).ConfigureAwait(false);

                        settings.DefaultStorageClass = (AmazonStorageClass)changeInfo.NewValue;

                        await bucketSettingsManager.SetBucketSettingsAsync(Project(), changeInfo.FileNodeID, settings, cancellationToken).ConfigureAwait(false);

                        break;
                    }

                    case FilePropertyChangeTypes.StorageClass:
                    {
                        var id = provider.GetObjectName(changeInfo.FileNodeID);

                        if (id.Type != AmazonFileSystemObjectType.File)
                            throw new Exception();

                        var client = provider.AquireClient();

                        try
                        {
                            // The project's storage class enum is converted to the SDK value
                            // before the helper applies it to the single object.
                            await AmazonS3AsyncUtil.SetObjectStorageClassAsync(client, id.BucketName, id.Key, AmazonStorageClassConverter.ToSdkValue((AmazonStorageClass)changeInfo.NewValue), cancellationToken).ConfigureAwait(false);
                        }
                        finally
                        {
                            provider.RevokeClient(client);
                        }

                        break;
                    }

                    case FilePropertyChangeTypes.BucketServerSideEncryption:
                    {
                        // Same read-modify-write as the storage class case, so existing settings
                        // such as the default storage class survive an encryption change.
                        var settings = await bucketSettingsManager.GetBucketSettingsAsync(Project(), changeInfo.FileNodeID, true, cancellationToken).ConfigureAwait(false);

                        settings.DefaultServerSideEncryptionMethod = (AmazonServerSideEncryptionMethod)changeInfo.NewValue;

                        await bucketSettingsManager.SetBucketSettingsAsync(Project(), changeInfo.FileNodeID, settings, cancellationToken).ConfigureAwait(false);

                        break;
                    }

                    case FilePropertyChangeTypes.ServerSideEncryption:
                    {
                        var id = provider.GetObjectName(changeInfo.FileNodeID);

                        if (id.Type != AmazonFileSystemObjectType.File)
                            throw new Exception();

                        var client = provider.AquireClient();

                        try
                        {
                            // The project's encryption enum is converted to the SDK method before
                            // the helper applies it to this one object.
                            await AmazonS3AsyncUtil.SetServerSideEncryptionAsync(client, id.BucketName, id.Key, AmazonServerSideEncryptionMethodConverter.ToSdkValue((AmazonServerSideEncryptionMethod)changeInfo.NewValue), cancellationToken).ConfigureAwait(false);
                        }
                        finally
                        {
                            provider.RevokeClient(client);
                        }

                        break;
                    }

                    case FilePropertyChangeTypes.BucketVersioning:
                    {
                        var buck = provider.GetObjectName(changeInfo.FileNodeID);

                        if (buck.Type != AmazonFileSystemObjectType.Bucket)
                            throw new Exception();

                        var client = provider.AquireClient();

                        try
                        {
                            await client.PutBucketVersioningAsync(new PutBucketVersioningRequest
                            {
                                BucketName = buck.BucketName,
                                VersioningConfig = AmazonBucketVersioningInfo.ToSdkValue((AmazonBucketVersioningInfo)changeInfo.NewValue)
                            }, cancellationToken).ConfigureAwait(false);

                            // The cache is cleared only after the PUT succeeds, so later
                            // versioning queries for this bucket reread its state. If the PUT
                            // throws, the cached state is left as it was.
                            fileVersioningService.InvalidateBucketVersioningCache(Project(), changeInfo.FileNodeID);

                        }
                        finally { provider.RevokeClient(client); }


                        break;
                    }

                    case FilePropertyChangeTypes.BucketCORS:
                    {
                        var buck = provider.GetObjectName(changeInfo.FileNodeID);

                        if (buck.Type != AmazonFileSystemObjectType.Bucket)
                            throw new Exception();

                        // The CORS service receives the bucket name and the provider rather than a
                        // client, so this case never acquires or revokes a client itself.
                        await corsService.SetCorsAsync(buck.BucketName, provider, (CorsConfiguration)changeInfo.NewValue, cancellationToken).ConfigureAwait(false);

                        break;
                    }

                    default:
                    {
                        // Any change type not listed above aborts the batch, and earlier changes
                        // keep their effect.
                        throw new Exception();
                    }
                }

                // Counts only completed changes. TotalFiles is the number of changes, not distinct
                // files; three changes to one file report 1/3, 2/3, then 3/3.
                ++counter;

                if (progress != null)
                    progress(new FilePropertySavingChangesProgressInfo { TotalFiles = changes.Length, ProcessedFiles = counter });
            }
        }
    }
}
