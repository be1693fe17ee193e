/*
 * Reads and writes per-node bucket settings stored as a serialized object in S3, and keeps them in
 * an in-memory cache keyed by project and node ID. Reads and writes find the object the same way:
 * they take the node's path, append the settings file name, turn that into a bucket name and key,
 * and borrow an S3 client from the project's file system provider, which a finally block hands
 * back. Reads fall back to default settings when the object is absent, and they cache whatever
 * they return. Writes update the cache only after the upload succeeds, and invalidation drops one
 * entry.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using JalvaDor.Amazon;
using JalvaDor.Amazon.Contracts.BucketSettings;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

[Export(typeof(IAmazonBucketSettingsService))]
internal sealed class AmazonBucketSettingsService : IAmazonBucketSettingsService
{
    [Import]
    private IAmazonFileSystemService _amazonFileSystemService;

    /// <summary>
    /// Shared by all calls and guarded by locking the dictionary itself. The lock is held only
    /// around dictionary access and never across an await, so two concurrent misses for the same
    /// key can both fetch from S3, and the later write wins.
    /// </summary>
    private Dictionary<BucketSettingsCacheKey, AmazonBucketSettings> _cache = new Dictionary<BucketSettingsCacheKey, AmazonBucketSettings>();

    public async Task<AmazonBucketSettings> GetBucketSettingsAsync(IProject project, string nodeID, bool useCache, CancellationToken cancellationToken = default)
    {
        var cacheKey = new BucketSettingsCacheKey(project, nodeID);

        // When useCache is false the lookup is skipped, but the fetched result is still stored
        // below, so the call also refreshes the entry.
        if (useCache)
        {
            lock (_cache)
            {
                if (_cache.TryGetValue(cacheKey, out var cacheAmazonBucketSettings))
                {
                    return cacheAmazonBucketSettings;
                }
            }
        }

        var fileSystemProvider = _amazonFileSystemService.GetProvider(project);
        var path = fileSystemProvider.GetNodeByID(nodeID, FileSystemNodeProperties.Path).Path;
        var settingsObjectPath = fileSystemProvider.GetAbsolutePathFromRelativePath(path, Constants.BucketSettingsFile);
        var settingsObjectNodeID = fileSystemProvider.GetNodeIDFromPath(settingsObjectPath, FileSystemNodeType.File);
        var settingsObjectName = fileSystemProvider.GetObjectName(settingsObjectNodeID);
        // The client is borrowed from the provider and must be returned through RevokeClient. The
        // finally block returns it on success, on the not-found fallback and when an error is
        // rethrown.
        var amazonS3 = fileSystemProvider.AquireClient();
        AmazonBucketSettings amazonBucketSettings;

        try
        {
            using (var response = await amazonS3.GetObjectAsync(new GetObjectRequest
            {
                BucketName = settingsObjectName.BucketName,
                Key = settingsObjectName.Key
            }, cancellationToken).ConfigureAwait(false))
            {
                var serializer = new DataContractSerializer(typeof(AmazonBucketSettingsData));
                var amazonBucketSettingsData = (AmazonBucketSettingsData)serializer.ReadObject(response.ResponseStream);

                amazonBucketSettings = new AmazonBucketSettings
                {
                    DefaultStorageClass = amazonBucketSettingsData.DefaultStorageClass,
                    DefaultServerSideEncryptionMethod = amazonBucketSettingsData.DefaultServerSideEncryptionMethod
                };
            }
        }
        catch (AmazonS3Exception exception)
        {
            // A missing settings object is not an error: the defaults are used and cached like a
            // real result. Any other S3 failure propagates and leaves the cache untouched.
            if (exception.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                amazonBucketSettings = AmazonBucketSettings.Default;
            }
            else
            {
                throw;
            }
        }
        finally
        {
            fileSystemProvider.RevokeClient(amazonS3);
        }

        lock (_cache)
        {
            _cache[cacheKey] = amazonBucketSettings;
        }

        return amazonBucketSettings;
    }

    public async Task SetBucketSettingsAsync(IProject project, string nodeID, AmazonBucketSettings amazonBucketSettings, CancellationToken cancellationToken = default)
    {
        var fileSystemProvider = _amazonFileSystemService.GetProvider(project);
        var path = fileSystemProvider.GetNodeByID(nodeID, FileSystemNodeProperties.Path).Path;
        var settingsObjectPath = fileSystemProvider.GetAbsolutePathFromRelativePath(path, Constants.BucketSettingsFile);
        var settingsObjectNodeID = fileSystemProvider.GetNodeIDFromPath(settingsObjectPath, FileSystemNodeType.File);
        var settingsObjectName = fileSystemProvider.GetObjectName(settingsObjectNodeID);
        var amazonS3 = fileSystemProvider.AquireClient();

        try
        {
            using (var inputStream = new System.IO.MemoryStream())
            {
                var serializer = new DataContractSerializer(typeof(AmazonBucketSettingsData));
                var amazonBucketSettingsData = new AmazonBucketSettingsData
                {
                    DefaultStorageClass = amazonBucketSettings.DefaultStorageClass,
                    DefaultServerSideEncryptionMethod = amazonBucketSettings.DefaultServerSideEncryptionMethod
                };

                serializer.WriteObject(inputStream, amazonBucketSettingsData);
                // Serialization leaves the stream positioned at its end, so it is rewound here.
                // Without this, the upload would start reading after the written data.
                inputStream.Position = 0;

                await amazonS3.PutObjectAsync(new PutObjectRequest
                {
                    BucketName = settingsObjectName.BucketName,
                    Key = settingsObjectName.Key,
                    InputStream = inputStream
                }, cancellationToken).ConfigureAwait(false);
            }
        }
        finally
        {
            fileSystemProvider.RevokeClient(amazonS3);
        }

        // This line is reached only if the upload did not throw, so a failed write never puts
        // unsaved settings in the cache.
        var cacheKey = new BucketSettingsCacheKey(project, nodeID);

        lock (_cache)
        {
            _cache[cacheKey] = amazonBucketSettings;
        }
    }

    public void InvalidateSettingsCache(IProject project, string nodeID)
    {
        var cacheKey = new BucketSettingsCacheKey(project, nodeID);

        lock (_cache)
        {
            // Removing a key that is absent changes nothing. After a removal, the next
            // GetBucketSettingsAsync call with useCache true reads from S3 again.
            if (_cache.ContainsKey(cacheKey))
            {
                _cache.Remove(cacheKey);
            }
        }
    }

    /// <summary>
    /// The struct has no Equals or GetHashCode override, so dictionary lookups use the default
    /// value-type equality over both fields. Two keys match when their project and node ID values
    /// are equal.
    /// </summary>
    private struct BucketSettingsCacheKey
    {
        public BucketSettingsCacheKey(IProject project, string nodeID)
        {
            _project = project;
            _nodeID = nodeID;
        }

        IProject _project;
        string _nodeID;
    }
}
