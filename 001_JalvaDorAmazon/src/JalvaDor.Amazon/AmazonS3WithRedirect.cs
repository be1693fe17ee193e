/*
 * Runs S3 operations against a client built for each bucket's last known region. When the service
 * rejects a request with a 400 AuthorizationHeaderMalformed error whose message names another
 * region, it repeats the operation once against that region. Each interface member passes a lambda
 * and a bucket name to one of four Invoke helpers (sync or async, with or without a result). Each
 * helper reads the region from a per-project cache, builds a fresh client with CreateClient, runs
 * the lambda, and on that error rebuilds the client and reruns the lambda. A region is written to
 * the cache only after the rerun succeeds, so later calls for that bucket go straight to the right
 * endpoint. The cache is a dictionary of bucket name to region, held in a weak table keyed by the
 * project object, so all instances created for the same project share it.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

using Amazon.S3;
using Amazon.Runtime;
using Amazon.Runtime.SharedInterfaces;
using System.Collections.Generic;
using Amazon.S3.Model;

using JalvaDor.Contracts.Projects;
using JalvaDor.Amazon.Contracts.Connection;
using System.IO;
using System.Linq;
using System.Threading;

internal sealed partial class RegionAwareS3Client : IAmazonS3
{
    /// <summary>
    /// Shared by all instances: maps each project object to its bucket-to-region dictionary.
    /// ConditionalWeakTable compares keys by reference and holds them weakly, so an entry lasts
    /// only while its project object is reachable. Two equal but distinct project objects get
    /// separate dictionaries.
    /// </summary>
    private static readonly ConditionalWeakTable<IProject, ConcurrentDictionary<string, string>> BucketRegions
        = new ConditionalWeakTable<IProject, ConcurrentDictionary<string, string>>();

    /// <summary>
    /// Its object identity selects the shared region cache in BucketRegions. It is read but never
    /// reassigned.
    /// </summary>
    private readonly IProject _project;
    /// <summary>
    /// Supplies the credentials, the optional endpoint override and the SSL flag; CreateClient
    /// reads it each time it builds a client.
    /// </summary>
    private readonly AmazonConnectionData _connectionData;

    /// <summary>
    /// This project's dictionary from BucketRegions, fetched lazily on first use by GetBucketRegion
    /// or SetBucketRegion. If two threads both see null, both call GetValue, which returns the same
    /// dictionary for the same project object, so both store the same reference.
    /// </summary>
    private volatile ConcurrentDictionary<string, string> _bucketRegions;

    /// <summary>
    /// Only stores its inputs; no client is created and the cache is not touched until the first
    /// operation runs.
    /// </summary>
    public RegionAwareS3Client(IProject project, AmazonConnectionData connectionData)
    {
        _project = project;
        _connectionData = connectionData;
    }

    private AmazonS3Client CreateClient(string region)
    {
        // GetBucketRegion returns an empty string for an uncached or empty bucket name, and that
        // falls back to us-east-1 here. So the first call for an unknown bucket targets that
        // region's host.
        var regionSymbols = string.IsNullOrEmpty(region) ? "us-east-1" : region;

        // Build an AmazonS3Config object to set the ServiceURL
        var s3Config = new AmazonS3Config();
        // The region becomes the second host label. Without an override, this is the line that
        // makes a redirect retry reach a different host from the first attempt.
        s3Config.ServiceURL = string.Format("{0}://s3.{1}.wasabisys.com",
            _connectionData.UseSsl ? "https" : "http",
            regionSymbols);
        // A configured ServiceUrl replaces the region-derived URL entirely. With an override set,
        // the region argument has no effect on the URL, and the retry after a redirect goes to the
        // same endpoint as the first attempt.
        if (!string.IsNullOrEmpty(_connectionData.ServiceUrl))
        {
            s3Config.ServiceURL = _connectionData.ServiceUrl;
            // Path-style addressing puts the bucket name in the URL path instead of the host name,
            // so a custom endpoint needs only its one configured host.
            s3Config.ForcePathStyle = true;
        }

        // SDK-level retries are off, so a failed request reaches the Invoke helpers at once; the
        // only repeat is their single region retry.
        s3Config.MaxErrorRetry = 0;
        // Both timeouts are fixed at 30 seconds for every client built here and are not read from
        // the connection data.
        s3Config.Timeout = TimeSpan.FromSeconds(30);
        s3Config.ReadWriteTimeout = TimeSpan.FromSeconds(30);

        // The access key and secret from the connection data sign the requests of this client. The
        // client is returned to the helper and is not stored in a field.
        return new AmazonS3Client(_connectionData.AccessKey,
            _connectionData.SecretAccessKey,
            s3Config);
    }
    /// <summary>
    /// Returns the cached region for a bucket. It returns an empty string when the name is null or
    /// empty or when nothing is cached yet, and CreateClient turns that into us-east-1.
    /// </summary>
    private string GetBucketRegion(string bucket)
    {
        // An empty or null name returns early without touching the cache; a ConcurrentDictionary
        // lookup with a null key would throw.
        if (string.IsNullOrEmpty(bucket))
        {
            return string.Empty;
        }

        // The first access binds this instance to the project's shared dictionary, and later calls
        // reuse the field.
        if (_bucketRegions == null)
        {
            _bucketRegions = BucketRegions.GetValue(_project, _ => new ConcurrentDictionary<string, string>());
        }

        // Example: after a successful retry stored "eu-central-1" for bucket "logs", looking up
        // "logs" returns "eu-central-1". Looking up "Logs" returns an empty string, because the
        // default string comparer is case-sensitive.
        return _bucketRegions.TryGetValue(bucket, out var region) ? region : string.Empty;
    }
    /// <summary>
    /// Records the region learned from a redirect, replacing any earlier entry for the bucket. The
    /// Invoke helpers call it only after the retried operation has returned without throwing.
    /// </summary>
    private void SetBucketRegion(string bucket, string region)
    {
        // No entry is written for an empty bucket name, matching GetBucketRegion, which never
        // looks such names up. A null region is also ignored.
        if (string.IsNullOrEmpty(bucket) || region == null)
        {
            return;
        }

        if (_bucketRegions == null)
        {
            _bucketRegions = BucketRegions.GetValue(_project, _ => new ConcurrentDictionary<string, string>());
        }

        // The indexer adds or replaces in one step. If two retries for the same bucket finish
        // together, the region written last stays.
        _bucketRegions[bucket] = region;
    }
    /// <summary>
    /// Decides whether an S3 error is the region-mismatch case and pulls out the region to retry
    /// with. It runs as an exception filter, so a false result lets the original exception
    /// propagate unchanged. If ErrorCode is null, the Equals call throws, and the runtime treats a
    /// throwing filter as false, so that exception also propagates.
    /// </summary>
    private static bool GetBucketRegionFromException(AmazonS3Exception e, out string region)
    {
        // Set first so that every path that does not match returns false with a null region.
        region = null;

        // Both the 400 status and the exact, case-sensitive error code are required; any other
        // failure, including other 400 errors, is not retried.
        if (e.StatusCode == HttpStatusCode.BadRequest &&
            e.ErrorCode.Equals("AuthorizationHeaderMalformed", StringComparison.Ordinal))
        {
            // Takes the last single-quoted token made of lowercase letters, digits and hyphens in
            // the message and trims its quotes. For a message containing 'us-east-1' and later
            // 'eu-west-2', the two matches are found in order and the result is eu-west-2. With no
            // match, LastOrDefault yields null and the null-conditional chain keeps region null.
            region = Regex.Matches(e.Message, @"'[a-z0-9\-]+'")
                ?.OfType<Match>()
                .LastOrDefault()
                ?.ToString()
                .Trim('\'');
        }

        // True exactly when a region string was extracted, which is what lets the catch filter
        // fire.
        return region != null;
    }
    /// <summary>
    /// Runs an operation that has no result: first against the bucket's cached region, then once
    /// more against the region named in a redirect error. If the retry also fails, its exception
    /// propagates and the cache is left as it was.
    /// </summary>
    private void InvokeS3Operation(Action<IAmazonS3> operation, string bucket)
    {
        try
        {
            // The bucket argument is only a cache key; the lambda already holds the full request.
            // A different key changes which endpoint is tried first, not what is sent.
            var region = GetBucketRegion(bucket);
            // Client construction is inside the try, but the catch below takes only
            // AmazonS3Exception that passes the filter, so other exceptions from here propagate as
            // they are.
            var client = CreateClient(region);
            operation(client);
        }
        catch (AmazonS3Exception e)
            when (GetBucketRegionFromException(e, out var newRegion))
        {
            // newRegion is the out variable set by the filter; a variable declared in a when
            // clause stays in scope inside its catch block.
            var client = CreateClient(newRegion);
            // The same lambda runs a second time with the same captured arguments, so the whole
            // request is sent again.
            operation(client);
            // The cache is updated only after the retried call returns. A failed retry throws past
            // this line, so the next call again starts from the old region or the default.
            SetBucketRegion(bucket, newRegion);
        }
    }

    /// <summary>
    /// Async counterpart for operations that return a plain Task. This method is not async itself;
    /// it returns the task of the local function. So failures, including those from the cache
    /// lookup or client creation, arrive through the returned task instead of being thrown by this
    /// call.
    /// </summary>
    private Task InvokeS3OperationAsync(Func<IAmazonS3, Task> operation, string bucket)
    {
        // Holds the same try, retry and cache steps as the synchronous helper.
        // ConfigureAwait(false) on each await keeps continuations from resuming on a captured
        // synchronization context.
        async Task Do()
        {
            try
            {
                var region = GetBucketRegion(bucket);
                var client = CreateClient(region);
                // The filter sees the exception when this await rethrows it, so faults raised by
                // the asynchronous part of the call are also eligible for the retry.
                await operation(client).ConfigureAwait(false);
            }
            catch (AmazonS3Exception e)
                when (GetBucketRegionFromException(e, out var newRegion))
            {
                var client = CreateClient(newRegion);

                // Any cancellation token captured by the lambda is the same one for both attempts,
                // so a token cancelled during the first attempt also affects the retry.
                await operation(client).ConfigureAwait(false);
                // Reached only after the awaited retry completes without throwing.
                SetBucketRegion(bucket, newRegion);
            }
        }
        // Calling the local function runs it synchronously up to its first incomplete await, then
        // hands the caller the task.
        return Do();
    }

    /// <summary>
    /// Result-returning synchronous variant, used by most of the members below. It follows the same
    /// flow and returns the result of whichever attempt returned normally.
    /// </summary>
    private T InvokeS3Operation<T>(Func<IAmazonS3, T> operation, string bucket)
    {
        try
        {
            var region = GetBucketRegion(bucket);
            var client = CreateClient(region);
            // On first-attempt success the result is returned directly and nothing is cached, so a
            // bucket served by its default or cached region causes no write.
            return operation(client);
        }
        catch (AmazonS3Exception e)
            when (GetBucketRegionFromException(e, out var newRegion))
        {
            var client = CreateClient(newRegion);
            // The result is held in a local so that the cache update can run before it is
            // returned.
            var result = operation(client);
            SetBucketRegion(bucket, newRegion);
            return result;
        }
    }

    /// <summary>
    /// Result-returning async variant. This one is itself an async method, which likewise delivers
    /// every failure through the returned task.
    /// </summary>
    private async Task<T> InvokeS3OperationAsync<T>(Func<IAmazonS3, Task<T>> operation, string bucket)
    {
        try
        {
            var region = GetBucketRegion(bucket);
            var client = CreateClient(region);
            // The await inside the try lets an asynchronous AmazonS3Exception reach the filter;
            // returning the task without awaiting it would put the fault outside this try.
            return await operation(client).ConfigureAwait(false);
        }
        catch (AmazonS3Exception e)
            when (GetBucketRegionFromException(e, out var newRegion))
        {
            var client = CreateClient(newRegion);

            // The second attempt is awaited with the same captured arguments and token as the
            // first.
            var result = await operation(client).ConfigureAwait(false);
            // Runs on whatever thread the retry completed on; the concurrent dictionary accepts
            // writes from any thread.
            SetBucketRegion(bucket, newRegion);
            return result;
        }
    }

    /// <summary>
    /// The bucket name is both the target of the delete and the cache key, so a redirect seen here
    /// seeds the region for later calls on that bucket.
    /// </summary>
    public void Delete(string bucketName, string key, IDictionary<string, object> metadata)
    {
        InvokeS3Operation(s3 => s3.Delete(bucketName, key, metadata), bucketName);
    }

    /// <summary>
    /// The cancellation token is captured once and forwarded to both the first attempt and any
    /// retry.
    /// </summary>
    public Task DeleteAsync(string bucketName, string key, IDictionary<string, object> metadata, CancellationToken cancellationToken = default)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteAsync(bucketName, key, metadata, cancellationToken), bucketName);
    }

    /// <summary>
    /// The same keys sequence is passed to both attempts, so for the retry to delete all keys the
    /// sequence has to be enumerable a second time.
    /// </summary>
    public void Deletes(string bucketName, IEnumerable<string> keys, IDictionary<string, object> metadata)
    {
        InvokeS3Operation(s3 => s3.Deletes(bucketName, keys, metadata), bucketName);
    }

    /// <summary>
    /// Same region handling as the synchronous batch delete; the metadata dictionary and token
    /// reach both attempts unchanged.
    /// </summary>
    public Task DeletesAsync(string bucketName, IEnumerable<string> keys, IDictionary<string, object> metadata, CancellationToken cancellationToken = default)
    {
        return InvokeS3OperationAsync(s3 => s3.DeletesAsync(bucketName, keys, metadata, cancellationToken), bucketName);
    }

    /// <summary>
    /// Nothing is released here; clients are created inside the Invoke helpers for each call, and
    /// no client is held in a field.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// A retry downloads to the same file path a second time.
    /// </summary>
    public void DownloadToFilePath(string bucketName, string key, string filePath, IDictionary<string, object> metadata)
    {
        InvokeS3Operation(s3 => s3.DownloadToFilePath(bucketName, key, filePath, metadata), bucketName);
    }

    /// <summary>
    /// Asynchronous download; the file path, metadata and token are captured once and reused if the
    /// region retry happens.
    /// </summary>
    public Task DownloadToFilePathAsync(string bucketName, string key, string filePath, IDictionary<string, object> metadata, CancellationToken cancellationToken = default)
    {
        return InvokeS3OperationAsync(s3 => s3.DownloadToFilePathAsync(bucketName, key, filePath, metadata, cancellationToken), bucketName);
    }

    /// <summary>
    /// Keyed by the bucket being ensured, so a redirect seen while checking or creating it seeds
    /// the cache for later operations on that bucket.
    /// </summary>
    public void EnsureBucketExists(string bucketName)
    {
        InvokeS3Operation(s3 => s3.EnsureBucketExists(bucketName), bucketName);
    }

    /// <summary>
    /// No cancellation token is passed to either attempt through this member.
    /// </summary>
    public Task EnsureBucketExistsAsync(string bucketName)
    {
        return InvokeS3OperationAsync(s3 => s3.EnsureBucketExistsAsync(bucketName), bucketName);
    }

    /// <summary>
    /// The enable flag is passed unchanged to both attempts.
    /// </summary>
    public void MakeObjectPublic(string bucketName, string key, bool enable)
    {
        InvokeS3Operation(s3 => s3.MakeObjectPublic(bucketName, key, enable), bucketName);
    }

    /// <summary>
    /// Async variant with the same bucket key; it takes no token, so neither attempt gets one from
    /// here.
    /// </summary>
    public Task MakeObjectPublicAsync(string bucketName, string key, bool enable)
    {
        return InvokeS3OperationAsync(s3 => s3.MakeObjectPublicAsync(bucketName, key, enable), bucketName);
    }

    /// <summary>
    /// A retry reads the file at filePath again from the start of the path.
    /// </summary>
    public void UploadObjectFromFilePath(string bucketName, string key, string filePath, IDictionary<string, object> metadata)
    {
        InvokeS3Operation(s3 => s3.UploadObjectFromFilePath(bucketName, key, filePath, metadata), bucketName);
    }

    /// <summary>
    /// Async upload from a path; both attempts receive the same path, metadata and token.
    /// </summary>
    public Task UploadObjectFromFilePathAsync(string bucketName, string key, string filePath, IDictionary<string, object> metadata, CancellationToken cancellationToken = default)
    {
        return InvokeS3OperationAsync(s3 => s3.UploadObjectFromFilePathAsync(bucketName, key, filePath, metadata, cancellationToken), bucketName);
    }

    /// <summary>
    /// The same Stream instance is handed to the retry; its position is wherever the first attempt
    /// left it.
    /// </summary>
    public void UploadObjectFromStream(string bucketName, string key, Stream stream, IDictionary<string, object> metadata)
    {
        InvokeS3Operation(s3 => s3.UploadObjectFromStream(bucketName, key, stream, metadata), bucketName);
    }

    /// <summary>
    /// Async stream upload; as with the synchronous form, the retry reuses the stream object the
    /// first attempt used.
    /// </summary>
    public Task UploadObjectFromStreamAsync(string bucketName, string key, Stream stream, IDictionary<string, object> metadata, CancellationToken cancellationToken = default)
    {
        return InvokeS3OperationAsync(s3 => s3.UploadObjectFromStreamAsync(bucketName, key, stream, metadata, cancellationToken), bucketName);
    }

    /// <summary>
    /// Even the bucket-location query goes through the cache and the retry, keyed by the bucket
    /// named in the request.
    /// </summary>
    Task<GetBucketLocationResponse> IAmazonS3.GetBucketLocationAsync(GetBucketLocationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketLocationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Written as an expression body, but it follows the same path through the synchronous result
    /// helper, keyed by the request's bucket.
    /// </summary>
    AbortMultipartUploadResponse IAmazonS3.AbortMultipartUpload(AbortMultipartUploadRequest request) =>
        InvokeS3Operation(s3 => s3.AbortMultipartUpload(request), request.BucketName);

    /// <summary>
    /// Both attempts get the same version id, day count and token; only the endpoint differs on
    /// retry.
    /// </summary>
    Task<RestoreObjectResponse> IAmazonS3.RestoreObjectAsync(string bucketName, string key, string versionId, int days, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.RestoreObjectAsync(bucketName, key, versionId, days, cancellationToken), bucketName);
    }

    Task<DeleteBucketWebsiteResponse> IAmazonS3.DeleteBucketWebsiteAsync(DeleteBucketWebsiteRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketWebsiteAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The string overload uses the bucket argument directly as the cache key.
    /// </summary>
    GetBucketNotificationResponse IAmazonS3.GetBucketNotification(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetBucketNotification(bucketName), bucketName);
    }

    Task<ListPartsResponse> IAmazonS3.ListPartsAsync(string bucketName, string key, string uploadId, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListPartsAsync(bucketName, key, uploadId, cancellationToken), bucketName);
    }

    /// <summary>
    /// The request object is captured once, so any state the SDK sets on it during the first
    /// attempt is present when the retry sends it.
    /// </summary>
    UploadPartResponse IAmazonS3.UploadPart(UploadPartRequest request)
    {
        return InvokeS3Operation(s3 => s3.UploadPart(request), request.BucketName);
    }

    Task<DeleteLifecycleConfigurationResponse> IAmazonS3.DeleteLifecycleConfigurationAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteLifecycleConfigurationAsync(bucketName, cancellationToken), bucketName);
    }

    Task<GetBucketPolicyResponse> IAmazonS3.GetBucketPolicyAsync(GetBucketPolicyRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketPolicyAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The prefix is forwarded unchanged; only the bucket takes part in choosing the region.
    /// </summary>
    Task<ListVersionsResponse> IAmazonS3.ListVersionsAsync(string bucketName, string prefix, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListVersionsAsync(bucketName, prefix, cancellationToken), bucketName);
    }

    Task<DeleteBucketOwnershipControlsResponse> IAmazonS3.DeleteBucketOwnershipControlsAsync(DeleteBucketOwnershipControlsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketOwnershipControlsAsync(request, cancellationToken), request.BucketName);
    }

    Task<DeleteObjectResponse> IAmazonS3.DeleteObjectAsync(DeleteObjectRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteObjectAsync(request, cancellationToken), request.BucketName);
    }

    GetBucketTaggingResponse IAmazonS3.GetBucketTagging(GetBucketTaggingRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketTagging(request), request.BucketName);
    }

    /// <summary>
    /// Creating a bucket first targets the cached region for that name, or the default region if it
    /// is not cached.
    /// </summary>
    PutBucketResponse IAmazonS3.PutBucket(PutBucketRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucket(request), request.BucketName);
    }

    Task<GetBucketIntelligentTieringConfigurationResponse> IAmazonS3.GetBucketIntelligentTieringConfigurationAsync(GetBucketIntelligentTieringConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketIntelligentTieringConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The cast selects the ICoreAmazonS3 member on the client built for this attempt; the boolean
    /// comes from whichever attempt returned normally.
    /// </summary>
    bool ICoreAmazonS3.DoesS3BucketExist(string bucketName)
    {
        return InvokeS3Operation(s3 => ((ICoreAmazonS3)s3).DoesS3BucketExist(bucketName), bucketName);
    }

    GetBucketWebsiteResponse IAmazonS3.GetBucketWebsite(GetBucketWebsiteRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketWebsite(request), request.BucketName);
    }

    Task<PutBucketResponse> IAmazonS3.PutBucketAsync(PutBucketRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetObjectLegalHoldResponse> IAmazonS3.GetObjectLegalHoldAsync(GetObjectLegalHoldRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectLegalHoldAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The ACL response is returned from the attempt that succeeded; a redirect on the first
    /// attempt costs one extra request.
    /// </summary>
    GetACLResponse IAmazonS3.GetACL(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetACL(bucketName), bucketName);
    }

    GetLifecycleConfigurationResponse IAmazonS3.GetLifecycleConfiguration(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetLifecycleConfiguration(bucketName), bucketName);
    }

    Task<PutBucketMetricsConfigurationResponse> IAmazonS3.PutBucketMetricsConfigurationAsync(PutBucketMetricsConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketMetricsConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    ListBucketIntelligentTieringConfigurationsResponse IAmazonS3.ListBucketIntelligentTieringConfigurations(ListBucketIntelligentTieringConfigurationsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListBucketIntelligentTieringConfigurations(request), request.BucketName);
    }

    GetBucketAccelerateConfigurationResponse IAmazonS3.GetBucketAccelerateConfiguration(GetBucketAccelerateConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketAccelerateConfiguration(request), request.BucketName);
    }

    /// <summary>
    /// The response comes from whichever attempt succeeded, and that attempt's client was built for
    /// the region in use at the time.
    /// </summary>
    Task<GetObjectResponse> IAmazonS3.GetObjectAsync(string bucketName, string key, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectAsync(bucketName, key, cancellationToken), bucketName);
    }

    /// <summary>
    /// The policy text and its content MD5 are sent unchanged on both attempts.
    /// </summary>
    Task<PutBucketPolicyResponse> IAmazonS3.PutBucketPolicyAsync(string bucketName, string policy, string contentMD5, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketPolicyAsync(bucketName, policy, contentMD5, cancellationToken), bucketName);
    }

    PutBucketOwnershipControlsResponse IAmazonS3.PutBucketOwnershipControls(PutBucketOwnershipControlsRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketOwnershipControls(request), request.BucketName);
    }

    /// <summary>
    /// The version id is forwarded unchanged; the bucket alone keys the cache.
    /// </summary>
    Task<GetObjectMetadataResponse> IAmazonS3.GetObjectMetadataAsync(string bucketName, string key, string versionId, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectMetadataAsync(bucketName, key, versionId, cancellationToken), bucketName);
    }

    Task<PutBucketRequestPaymentResponse> IAmazonS3.PutBucketRequestPaymentAsync(string bucketName, RequestPaymentConfiguration requestPaymentConfiguration, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketRequestPaymentAsync(bucketName, requestPaymentConfiguration, cancellationToken), bucketName);
    }

    /// <summary>
    /// Uses request.BucketName as the cache key, like the other request-object overloads.
    /// </summary>
    PutObjectRetentionResponse IAmazonS3.PutObjectRetention(PutObjectRetentionRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutObjectRetention(request), request.BucketName);
    }

    GetObjectTorrentResponse IAmazonS3.GetObjectTorrent(GetObjectTorrentRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetObjectTorrent(request), request.BucketName);
    }

    PutBucketVersioningResponse IAmazonS3.PutBucketVersioning(PutBucketVersioningRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketVersioning(request), request.BucketName);
    }

    /// <summary>
    /// For copies given as separate arguments, the source bucket keys the cache and picks the first
    /// endpoint; the destination bucket plays no part in choosing the region or in what is cached.
    /// </summary>
    Task<CopyPartResponse> IAmazonS3.CopyPartAsync(string sourceBucket, string sourceKey, string destinationBucket, string destinationKey, string uploadId, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.CopyPartAsync(sourceBucket, sourceKey, destinationBucket, destinationKey, uploadId, cancellationToken), sourceBucket);
    }

    /// <summary>
    /// Starting a multipart upload caches any redirected region under the request's bucket, so the
    /// part uploads and the completion that follow start from it.
    /// </summary>
    Task<InitiateMultipartUploadResponse> IAmazonS3.InitiateMultipartUploadAsync(InitiateMultipartUploadRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.InitiateMultipartUploadAsync(request, cancellationToken), request.BucketName);
    }

    PutCORSConfigurationResponse IAmazonS3.PutCORSConfiguration(PutCORSConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutCORSConfiguration(request), request.BucketName);
    }

    DeleteBucketAnalyticsConfigurationResponse IAmazonS3.DeleteBucketAnalyticsConfiguration(DeleteBucketAnalyticsConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketAnalyticsConfiguration(request), request.BucketName);
    }

    /// <summary>
    /// Listing has no bucket, so the literal method name "ListBuckets" is the cache key. A redirect
    /// during listing stores its region under that string, and later list calls start from it.
    /// </summary>
    ListBucketsResponse IAmazonS3.ListBuckets(ListBucketsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListBuckets(request), nameof(IAmazonS3.ListBuckets));
    }

    Task<PutLifecycleConfigurationResponse> IAmazonS3.PutLifecycleConfigurationAsync(PutLifecycleConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutLifecycleConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<DeleteBucketMetricsConfigurationResponse> IAmazonS3.DeleteBucketMetricsConfigurationAsync(DeleteBucketMetricsConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketMetricsConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The bucket argument keys the cache; the token reaches both attempts.
    /// </summary>
    Task<ListMultipartUploadsResponse> IAmazonS3.ListMultipartUploadsAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListMultipartUploadsAsync(bucketName, cancellationToken), bucketName);
    }

    /// <summary>
    /// Request-based copies key the cache on DestinationBucket, whereas the argument-based copy
    /// overloads use the source bucket.
    /// </summary>
    CopyObjectResponse IAmazonS3.CopyObject(CopyObjectRequest request)
    {
        return InvokeS3Operation(s3 => s3.CopyObject(request), request.DestinationBucket);
    }

    DeleteBucketTaggingResponse IAmazonS3.DeleteBucketTagging(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketTagging(bucketName), bucketName);
    }

    GetBucketLoggingResponse IAmazonS3.GetBucketLogging(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetBucketLogging(bucketName), bucketName);
    }

    /// <summary>
    /// The bucket and prefix are captured once; a retry lists with the same values.
    /// </summary>
    Task<ListObjectsResponse> IAmazonS3.ListObjectsAsync(string bucketName, string prefix, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListObjectsAsync(bucketName, prefix, cancellationToken), bucketName);
    }

    Task<RestoreObjectResponse> IAmazonS3.RestoreObjectAsync(RestoreObjectRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.RestoreObjectAsync(request, cancellationToken), request.BucketName);
    }

    DeleteCORSConfigurationResponse IAmazonS3.DeleteCORSConfiguration(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.DeleteCORSConfiguration(bucketName), bucketName);
    }

    /// <summary>
    /// The request overload reads the bucket from the request object, unlike the string overload
    /// earlier in the class.
    /// </summary>
    GetBucketNotificationResponse IAmazonS3.GetBucketNotification(GetBucketNotificationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketNotification(request), request.BucketName);
    }

    Task<ListPartsResponse> IAmazonS3.ListPartsAsync(ListPartsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListPartsAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Each part upload goes through the lookup on its own, so parts sent after a redirect has been
    /// cached go straight to the cached region.
    /// </summary>
    Task<UploadPartResponse> IAmazonS3.UploadPartAsync(UploadPartRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.UploadPartAsync(request, cancellationToken), request.BucketName);
    }

    Task<DeleteLifecycleConfigurationResponse> IAmazonS3.DeleteLifecycleConfigurationAsync(DeleteLifecycleConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteLifecycleConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    GetBucketReplicationResponse IAmazonS3.GetBucketReplication(GetBucketReplicationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketReplication(request), request.BucketName);
    }

    Task<ListVersionsResponse> IAmazonS3.ListVersionsAsync(ListVersionsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListVersionsAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// As with the other argument-based copies, sourceBucket keys the cache; the version id and
    /// destination go unchanged to both attempts.
    /// </summary>
    Task<CopyObjectResponse> IAmazonS3.CopyObjectAsync(string sourceBucket, string sourceKey, string sourceVersionId, string destinationBucket, string destinationKey, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.CopyObjectAsync(sourceBucket, sourceKey, sourceVersionId, destinationBucket, destinationKey, cancellationToken), sourceBucket);
    }

    /// <summary>
    /// The batch delete request is sent again as a whole if the first attempt is redirected.
    /// </summary>
    DeleteObjectsResponse IAmazonS3.DeleteObjects(DeleteObjectsRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteObjects(request), request.BucketName);
    }

    Task<GetBucketTaggingResponse> IAmazonS3.GetBucketTaggingAsync(GetBucketTaggingRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketTaggingAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Expression-bodied async abort; the token is forwarded and the cache key is the request's
    /// bucket.
    /// </summary>
    Task<AbortMultipartUploadResponse> IAmazonS3.AbortMultipartUploadAsync(AbortMultipartUploadRequest request, CancellationToken cancellationToken) =>
        InvokeS3OperationAsync(s3 => s3.AbortMultipartUploadAsync(request, cancellationToken), request.BucketName);

    GetBucketOwnershipControlsResponse IAmazonS3.GetBucketOwnershipControls(GetBucketOwnershipControlsRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketOwnershipControls(request), request.BucketName);
    }

    /// <summary>
    /// Goes through ICoreAmazonS3 on the built client, and the async result helper supplies the
    /// region retry.
    /// </summary>
    Task<bool> ICoreAmazonS3.DoesS3BucketExistAsync(string bucketName)
    {
        return InvokeS3OperationAsync(s3 => ((ICoreAmazonS3)s3).DoesS3BucketExistAsync(bucketName), bucketName);
    }

    Task<GetBucketWebsiteResponse> IAmazonS3.GetBucketWebsiteAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketWebsiteAsync(bucketName, cancellationToken), bucketName);
    }

    PutBucketInventoryConfigurationResponse IAmazonS3.PutBucketInventoryConfiguration(PutBucketInventoryConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketInventoryConfiguration(request), request.BucketName);
    }

    GetObjectLockConfigurationResponse IAmazonS3.GetObjectLockConfiguration(GetObjectLockConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetObjectLockConfiguration(request), request.BucketName);
    }

    /// <summary>
    /// The request overload takes its key from request.BucketName.
    /// </summary>
    GetACLResponse IAmazonS3.GetACL(GetACLRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetACL(request), request.BucketName);
    }

    GetLifecycleConfigurationResponse IAmazonS3.GetLifecycleConfiguration(GetLifecycleConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetLifecycleConfiguration(request), request.BucketName);
    }

    PutBucketNotificationResponse IAmazonS3.PutBucketNotification(PutBucketNotificationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketNotification(request), request.BucketName);
    }

    Task<ListBucketIntelligentTieringConfigurationsResponse> IAmazonS3.ListBucketIntelligentTieringConfigurationsAsync(ListBucketIntelligentTieringConfigurationsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListBucketIntelligentTieringConfigurationsAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetBucketAccelerateConfigurationResponse> IAmazonS3.GetBucketAccelerateConfigurationAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketAccelerateConfigurationAsync(bucketName, cancellationToken), bucketName);
    }

    /// <summary>
    /// The version-specific overload is keyed by bucket only, so all versions and keys in a bucket
    /// share one cache entry.
    /// </summary>
    Task<GetObjectResponse> IAmazonS3.GetObjectAsync(string bucketName, string key, string versionId, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectAsync(bucketName, key, versionId, cancellationToken), bucketName);
    }

    Task<PutBucketPolicyResponse> IAmazonS3.PutBucketPolicyAsync(PutBucketPolicyRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketPolicyAsync(request, cancellationToken), request.BucketName);
    }

    Task<PutBucketOwnershipControlsResponse> IAmazonS3.PutBucketOwnershipControlsAsync(PutBucketOwnershipControlsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketOwnershipControlsAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetObjectMetadataResponse> IAmazonS3.GetObjectMetadataAsync(GetObjectMetadataRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectMetadataAsync(request, cancellationToken), request.BucketName);
    }

    Task<PutBucketRequestPaymentResponse> IAmazonS3.PutBucketRequestPaymentAsync(PutBucketRequestPaymentRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketRequestPaymentAsync(request, cancellationToken), request.BucketName);
    }

    Task<PutObjectRetentionResponse> IAmazonS3.PutObjectRetentionAsync(PutObjectRetentionRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutObjectRetentionAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetObjectTorrentResponse> IAmazonS3.GetObjectTorrentAsync(string bucketName, string key, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectTorrentAsync(bucketName, key, cancellationToken), bucketName);
    }

    Task<PutBucketVersioningResponse> IAmazonS3.PutBucketVersioningAsync(PutBucketVersioningRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketVersioningAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// This argument-based part copy also keys on sourceBucket, even though the part belongs to the
    /// upload in the destination bucket.
    /// </summary>
    Task<CopyPartResponse> IAmazonS3.CopyPartAsync(string sourceBucket, string sourceKey, string sourceVersionId, string destinationBucket, string destinationKey, string uploadId, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.CopyPartAsync(sourceBucket, sourceKey, sourceVersionId, destinationBucket, destinationKey, uploadId, cancellationToken), sourceBucket);
    }

    ListBucketAnalyticsConfigurationsResponse IAmazonS3.ListBucketAnalyticsConfigurations(ListBucketAnalyticsConfigurationsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListBucketAnalyticsConfigurations(request), request.BucketName);
    }

    Task<PutCORSConfigurationResponse> IAmazonS3.PutCORSConfigurationAsync(string bucketName, CORSConfiguration configuration, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutCORSConfigurationAsync(bucketName, configuration, cancellationToken), bucketName);
    }

    Task<DeleteBucketAnalyticsConfigurationResponse> IAmazonS3.DeleteBucketAnalyticsConfigurationAsync(DeleteBucketAnalyticsConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketAnalyticsConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Uses the same "ListBuckets" key as the synchronous listings, so a region learned by either
    /// form is used by both.
    /// </summary>
    Task<ListBucketsResponse> IAmazonS3.ListBucketsAsync(CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListBucketsAsync(cancellationToken), nameof(IAmazonS3.ListBuckets));
    }

    /// <summary>
    /// The uploaded content travels inside the request object, which is reused unchanged if the
    /// region retry runs.
    /// </summary>
    PutObjectResponse IAmazonS3.PutObject(PutObjectRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutObject(request), request.BucketName);
    }

    DeleteBucketPolicyResponse IAmazonS3.DeleteBucketPolicy(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketPolicy(bucketName), bucketName);
    }

    Task<ListMultipartUploadsResponse> IAmazonS3.ListMultipartUploadsAsync(string bucketName, string prefix, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListMultipartUploadsAsync(bucketName, prefix, cancellationToken), bucketName);
    }

    /// <summary>
    /// The bucket argument keys the cache; the key and version id go unchanged to both attempts.
    /// </summary>
    RestoreObjectResponse IAmazonS3.RestoreObject(string bucketName, string key, string versionId)
    {
        return InvokeS3Operation(s3 => s3.RestoreObject(bucketName, key, versionId), bucketName);
    }

    DeleteBucketTaggingResponse IAmazonS3.DeleteBucketTagging(DeleteBucketTaggingRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketTagging(request), request.BucketName);
    }

    GetBucketLoggingResponse IAmazonS3.GetBucketLogging(GetBucketLoggingRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketLogging(request), request.BucketName);
    }

    Task<ListObjectsResponse> IAmazonS3.ListObjectsAsync(ListObjectsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListObjectsAsync(request, cancellationToken), request.BucketName);
    }

    DeleteCORSConfigurationResponse IAmazonS3.DeleteCORSConfiguration(DeleteCORSConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteCORSConfiguration(request), request.BucketName);
    }

    Task<GetBucketNotificationResponse> IAmazonS3.GetBucketNotificationAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketNotificationAsync(bucketName, cancellationToken), bucketName);
    }

    /// <summary>
    /// Keyed by the bucket argument; the listing in the response comes from the attempt that
    /// succeeded.
    /// </summary>
    ListVersionsResponse IAmazonS3.ListVersions(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.ListVersions(bucketName), bucketName);
    }

    DeleteBucketEncryptionResponse IAmazonS3.DeleteBucketEncryption(DeleteBucketEncryptionRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketEncryption(request), request.BucketName);
    }

    /// <summary>
    /// A delete that is redirected is sent once more to the named region and, on success, that
    /// region is cached for the bucket.
    /// </summary>
    DeleteObjectResponse IAmazonS3.DeleteObject(string bucketName, string key)
    {
        return InvokeS3Operation(s3 => s3.DeleteObject(bucketName, key), bucketName);
    }

    Task<GetBucketReplicationResponse> IAmazonS3.GetBucketReplicationAsync(GetBucketReplicationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketReplicationAsync(request, cancellationToken), request.BucketName);
    }

    DeletePublicAccessBlockResponse IAmazonS3.DeletePublicAccessBlock(DeletePublicAccessBlockRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeletePublicAccessBlock(request), request.BucketName);
    }

    Task<DeleteObjectsResponse> IAmazonS3.DeleteObjectsAsync(DeleteObjectsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteObjectsAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Reads versioning state through the same region lookup; the response is from the last attempt
    /// made.
    /// </summary>
    GetBucketVersioningResponse IAmazonS3.GetBucketVersioning(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetBucketVersioning(bucketName), bucketName);
    }

    PutBucketAccelerateConfigurationResponse IAmazonS3.PutBucketAccelerateConfiguration(PutBucketAccelerateConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketAccelerateConfiguration(request), request.BucketName);
    }

    Task<GetBucketOwnershipControlsResponse> IAmazonS3.GetBucketOwnershipControlsAsync(GetBucketOwnershipControlsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketOwnershipControlsAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetBucketWebsiteResponse> IAmazonS3.GetBucketWebsiteAsync(GetBucketWebsiteRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketWebsiteAsync(request, cancellationToken), request.BucketName);
    }

    Task<PutBucketInventoryConfigurationResponse> IAmazonS3.PutBucketInventoryConfigurationAsync(PutBucketInventoryConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketInventoryConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetObjectLockConfigurationResponse> IAmazonS3.GetObjectLockConfigurationAsync(GetObjectLockConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectLockConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetACLResponse> IAmazonS3.GetACLAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetACLAsync(bucketName, cancellationToken), bucketName);
    }

    Task<GetLifecycleConfigurationResponse> IAmazonS3.GetLifecycleConfigurationAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetLifecycleConfigurationAsync(bucketName, cancellationToken), bucketName);
    }

    Task<PutBucketNotificationResponse> IAmazonS3.PutBucketNotificationAsync(PutBucketNotificationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketNotificationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The synchronous argument-based part copy keys on sourceBucket, like its async counterpart.
    /// </summary>
    CopyPartResponse IAmazonS3.CopyPart(string sourceBucket, string sourceKey, string destinationBucket, string destinationKey, string uploadId)
    {
        return InvokeS3Operation(s3 => s3.CopyPart(sourceBucket, sourceKey, destinationBucket, destinationKey, uploadId), sourceBucket);
    }

    Task<GetBucketAccelerateConfigurationResponse> IAmazonS3.GetBucketAccelerateConfigurationAsync(GetBucketAccelerateConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketAccelerateConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetObjectResponse> IAmazonS3.GetObjectAsync(GetObjectRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectAsync(request, cancellationToken), request.BucketName);
    }

    Task<CompleteMultipartUploadResponse> IAmazonS3.CompleteMultipartUploadAsync(CompleteMultipartUploadRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.CompleteMultipartUploadAsync(request, cancellationToken), request.BucketName);
    }

    PutObjectLegalHoldResponse IAmazonS3.PutObjectLegalHold(PutObjectLegalHoldRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutObjectLegalHold(request), request.BucketName);
    }

    /// <summary>
    /// The returned stream comes from whichever attempt succeeded, through a client built only for
    /// that attempt.
    /// </summary>
    Stream ICoreAmazonS3.GetObjectStream(string bucketName, string key, IDictionary<string, object> metadata)
    {
        return InvokeS3Operation(s3 => ((ICoreAmazonS3)s3).GetObjectStream(bucketName, key, metadata), bucketName);
    }

    /// <summary>
    /// The tag list instance is shared by both attempts.
    /// </summary>
    PutBucketTaggingResponse IAmazonS3.PutBucketTagging(string bucketName, List<Tag> tagSet)
    {
        return InvokeS3Operation(s3 => s3.PutBucketTagging(bucketName, tagSet), bucketName);
    }

    PutPublicAccessBlockResponse IAmazonS3.PutPublicAccessBlock(PutPublicAccessBlockRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutPublicAccessBlock(request), request.BucketName);
    }

    Task<GetObjectTorrentResponse> IAmazonS3.GetObjectTorrentAsync(GetObjectTorrentRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectTorrentAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Keyed by the bucket argument; the website configuration object goes unchanged to both
    /// attempts.
    /// </summary>
    PutBucketWebsiteResponse IAmazonS3.PutBucketWebsite(string bucketName, WebsiteConfiguration configuration)
    {
        return InvokeS3Operation(s3 => s3.PutBucketWebsite(bucketName, configuration), bucketName);
    }

    /// <summary>
    /// The request-based part copy keys on DestinationBucket, unlike the argument-based part
    /// copies, which key on the source.
    /// </summary>
    Task<CopyPartResponse> IAmazonS3.CopyPartAsync(CopyPartRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.CopyPartAsync(request, cancellationToken), request.DestinationBucket);
    }

    Task<ListBucketAnalyticsConfigurationsResponse> IAmazonS3.ListBucketAnalyticsConfigurationsAsync(ListBucketAnalyticsConfigurationsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListBucketAnalyticsConfigurationsAsync(request, cancellationToken), request.BucketName);
    }

    Task<PutCORSConfigurationResponse> IAmazonS3.PutCORSConfigurationAsync(PutCORSConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutCORSConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<DeleteBucketResponse> IAmazonS3.DeleteBucketAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketAsync(bucketName, cancellationToken), bucketName);
    }

    /// <summary>
    /// Same "ListBuckets" cache key as the other listing members, whatever the request asks for.
    /// </summary>
    Task<ListBucketsResponse> IAmazonS3.ListBucketsAsync(ListBucketsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListBucketsAsync(request, cancellationToken), nameof(IAmazonS3.ListBuckets));
    }

    /// <summary>
    /// The PutObject request, with any body it carries, is handed to the retry as the same object.
    /// </summary>
    Task<PutObjectResponse> IAmazonS3.PutObjectAsync(PutObjectRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutObjectAsync(request, cancellationToken), request.BucketName);
    }

    DeleteBucketPolicyResponse IAmazonS3.DeleteBucketPolicy(DeleteBucketPolicyRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketPolicy(request), request.BucketName);
    }

    Task<ListMultipartUploadsResponse> IAmazonS3.ListMultipartUploadsAsync(ListMultipartUploadsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListMultipartUploadsAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Archived-object restore keyed by the bucket; the days value is forwarded unchanged.
    /// </summary>
    RestoreObjectResponse IAmazonS3.RestoreObject(string bucketName, string key, string versionId, int days)
    {
        return InvokeS3Operation(s3 => s3.RestoreObject(bucketName, key, versionId, days), bucketName);
    }

    Task<DeleteBucketTaggingResponse> IAmazonS3.DeleteBucketTaggingAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketTaggingAsync(bucketName, cancellationToken), bucketName);
    }

    Task<GetBucketLoggingResponse> IAmazonS3.GetBucketLoggingAsync(GetBucketLoggingRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketLoggingAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// V2 listing uses the request's bucket as the key; continuation tokens inside the request are
    /// untouched by the wrapper.
    /// </summary>
    Task<ListObjectsV2Response> IAmazonS3.ListObjectsV2Async(ListObjectsV2Request request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListObjectsV2Async(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Argument-based async copy without a version id; sourceBucket keys the cache.
    /// </summary>
    Task<CopyObjectResponse> IAmazonS3.CopyObjectAsync(string sourceBucket, string sourceKey, string destinationBucket, string destinationKey, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.CopyObjectAsync(sourceBucket, sourceKey, destinationBucket, destinationKey, cancellationToken), sourceBucket);
    }

    Task<DeleteCORSConfigurationResponse> IAmazonS3.DeleteCORSConfigurationAsync(DeleteCORSConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteCORSConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// String overload of the policy read, keyed directly by the bucket argument.
    /// </summary>
    GetBucketPolicyResponse IAmazonS3.GetBucketPolicy(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetBucketPolicy(bucketName), bucketName);
    }

    /// <summary>
    /// Expression-bodied abort keyed by the bucket argument; the upload id and token reach both
    /// attempts.
    /// </summary>
    Task<AbortMultipartUploadResponse> IAmazonS3.AbortMultipartUploadAsync(string bucketName, string key, string uploadId, CancellationToken cancellationToken) =>
        InvokeS3OperationAsync(s3 => s3.AbortMultipartUploadAsync(bucketName, key, uploadId, cancellationToken), bucketName);

    DeleteBucketIntelligentTieringConfigurationResponse IAmazonS3.DeleteBucketIntelligentTieringConfiguration(DeleteBucketIntelligentTieringConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketIntelligentTieringConfiguration(request), request.BucketName);
    }

    /// <summary>
    /// Request overload of the single-object delete; the key comes from request.BucketName.
    /// </summary>
    DeleteObjectResponse IAmazonS3.DeleteObject(DeleteObjectRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteObject(request), request.BucketName);
    }

    GetBucketRequestPaymentResponse IAmazonS3.GetBucketRequestPayment(GetBucketRequestPaymentRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketRequestPayment(request), request.BucketName);
    }

    /// <summary>
    /// Writing an ACL is repeated in full on the redirected attempt.
    /// </summary>
    PutACLResponse IAmazonS3.PutACL(PutACLRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutACL(request), request.BucketName);
    }

    GetBucketEncryptionResponse IAmazonS3.GetBucketEncryption(GetBucketEncryptionRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketEncryption(request), request.BucketName);
    }

    Task<DeleteObjectTaggingResponse> IAmazonS3.DeleteObjectTaggingAsync(DeleteObjectTaggingRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteObjectTaggingAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetBucketVersioningResponse> IAmazonS3.GetBucketVersioningAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketVersioningAsync(bucketName, cancellationToken), bucketName);
    }

    PutBucketAnalyticsConfigurationResponse IAmazonS3.PutBucketAnalyticsConfiguration(PutBucketAnalyticsConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketAnalyticsConfiguration(request), request.BucketName);
    }

    Task<GetBucketPolicyStatusResponse> IAmazonS3.GetBucketPolicyStatusAsync(GetBucketPolicyStatusRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketPolicyStatusAsync(request, cancellationToken), request.BucketName);
    }

    GetCORSConfigurationResponse IAmazonS3.GetCORSConfiguration(GetCORSConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetCORSConfiguration(request), request.BucketName);
    }

    Task<PutBucketLoggingResponse> IAmazonS3.PutBucketLoggingAsync(PutBucketLoggingRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketLoggingAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetObjectRetentionResponse> IAmazonS3.GetObjectRetentionAsync(GetObjectRetentionRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectRetentionAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The prefix and metadata pass through to both attempts, and the key list returned comes from
    /// the attempt that succeeded.
    /// </summary>
    IList<string> ICoreAmazonS3.GetAllObjectKeys(string bucketName, string prefix, IDictionary<string, object> metaData)
    {
        return InvokeS3Operation(s3 => ((ICoreAmazonS3)s3).GetAllObjectKeys(bucketName, prefix, metaData), bucketName);
    }

    /// <summary>
    /// The response and its body belong to the attempt that succeeded.
    /// </summary>
    GetObjectResponse IAmazonS3.GetObject(string bucketName, string key)
    {
        return InvokeS3Operation(s3 => s3.GetObject(bucketName, key), bucketName);
    }

    /// <summary>
    /// The three-argument policy write sends the same policy text and MD5 on a retry.
    /// </summary>
    PutBucketPolicyResponse IAmazonS3.PutBucketPolicy(string bucketName, string policy, string contentMD5)
    {
        return InvokeS3Operation(s3 => s3.PutBucketPolicy(bucketName, policy, contentMD5), bucketName);
    }

    Task<PutBucketEncryptionResponse> IAmazonS3.PutBucketEncryptionAsync(PutBucketEncryptionRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketEncryptionAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Keyed by bucket only; the key and version id are forwarded unchanged.
    /// </summary>
    GetObjectMetadataResponse IAmazonS3.GetObjectMetadata(string bucketName, string key, string versionId)
    {
        return InvokeS3Operation(s3 => s3.GetObjectMetadata(bucketName, key, versionId), bucketName);
    }

    Task<PutBucketReplicationResponse> IAmazonS3.PutBucketReplicationAsync(PutBucketReplicationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketReplicationAsync(request, cancellationToken), request.BucketName);
    }

    PutObjectLockConfigurationResponse IAmazonS3.PutObjectLockConfiguration(PutObjectLockConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutObjectLockConfiguration(request), request.BucketName);
    }

    GetObjectTaggingResponse IAmazonS3.GetObjectTagging(GetObjectTaggingRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetObjectTagging(request), request.BucketName);
    }

    Task<PutBucketTaggingResponse> IAmazonS3.PutBucketTaggingAsync(string bucketName, List<Tag> tagSet, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketTaggingAsync(bucketName, tagSet, cancellationToken), bucketName);
    }

    /// <summary>
    /// This request type names its bucket property Bucket rather than BucketName, so that property
    /// is the cache key.
    /// </summary>
    SelectObjectContentResponse IAmazonS3.SelectObjectContent(SelectObjectContentRequest request)
    {
        return InvokeS3Operation(s3 => s3.SelectObjectContent(request), request.Bucket);
    }

    /// <summary>
    /// Keyed by the bucket argument, so a region learned while starting the upload applies to later
    /// calls on the same bucket.
    /// </summary>
    InitiateMultipartUploadResponse IAmazonS3.InitiateMultipartUpload(string bucketName, string key)
    {
        return InvokeS3Operation(s3 => s3.InitiateMultipartUpload(bucketName, key), bucketName);
    }

    Task<PutBucketWebsiteResponse> IAmazonS3.PutBucketWebsiteAsync(string bucketName, WebsiteConfiguration configuration, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketWebsiteAsync(bucketName, configuration, cancellationToken), bucketName);
    }

    Task<ListBucketInventoryConfigurationsResponse> IAmazonS3.ListBucketInventoryConfigurationsAsync(ListBucketInventoryConfigurationsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListBucketInventoryConfigurationsAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Keyed by the bucket argument; the lifecycle configuration object is shared by both attempts.
    /// </summary>
    PutLifecycleConfigurationResponse IAmazonS3.PutLifecycleConfiguration(string bucketName, LifecycleConfiguration configuration)
    {
        return InvokeS3Operation(s3 => s3.PutLifecycleConfiguration(bucketName, configuration), bucketName);
    }

    DeleteBucketInventoryConfigurationResponse IAmazonS3.DeleteBucketInventoryConfiguration(DeleteBucketInventoryConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketInventoryConfiguration(request), request.BucketName);
    }

    /// <summary>
    /// Lists uploads for the bucket through the cached region, or us-east-1 when none is cached.
    /// </summary>
    ListMultipartUploadsResponse IAmazonS3.ListMultipartUploads(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.ListMultipartUploads(bucketName), bucketName);
    }

    Task<PutObjectTaggingResponse> IAmazonS3.PutObjectTaggingAsync(PutObjectTaggingRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutObjectTaggingAsync(request, cancellationToken), request.BucketName);
    }

    Task<DeleteBucketPolicyResponse> IAmazonS3.DeleteBucketPolicyAsync(DeleteBucketPolicyRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketPolicyAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Bucket-and-prefix listing keyed by the bucket only.
    /// </summary>
    ListObjectsResponse IAmazonS3.ListObjects(string bucketName, string prefix)
    {
        return InvokeS3Operation(s3 => s3.ListObjects(bucketName, prefix), bucketName);
    }

    Task<RestoreObjectResponse> IAmazonS3.RestoreObjectAsync(string bucketName, string key, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.RestoreObjectAsync(bucketName, key, cancellationToken), bucketName);
    }

    DeleteBucketWebsiteResponse IAmazonS3.DeleteBucketWebsite(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketWebsite(bucketName), bucketName);
    }

    Task<GetBucketLoggingResponse> IAmazonS3.GetBucketLoggingAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketLoggingAsync(bucketName, cancellationToken), bucketName);
    }

    /// <summary>
    /// Synchronous V2 listing keyed by the request's bucket; a redirect on one page caches the
    /// region for the pages that follow.
    /// </summary>
    ListObjectsV2Response IAmazonS3.ListObjectsV2(ListObjectsV2Request request)
    {
        return InvokeS3Operation(s3 => s3.ListObjectsV2(request), request.BucketName);
    }

    Task<DeleteCORSConfigurationResponse> IAmazonS3.DeleteCORSConfigurationAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteCORSConfigurationAsync(bucketName, cancellationToken), bucketName);
    }

    Task<GetBucketNotificationResponse> IAmazonS3.GetBucketNotificationAsync(GetBucketNotificationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketNotificationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Bucket and prefix are forwarded unchanged; only the bucket affects the endpoint.
    /// </summary>
    ListVersionsResponse IAmazonS3.ListVersions(string bucketName, string prefix)
    {
        return InvokeS3Operation(s3 => s3.ListVersions(bucketName, prefix), bucketName);
    }

    Task<DeleteBucketEncryptionResponse> IAmazonS3.DeleteBucketEncryptionAsync(DeleteBucketEncryptionRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketEncryptionAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Versioned delete keyed by bucket; the version id is sent unchanged on both attempts.
    /// </summary>
    DeleteObjectResponse IAmazonS3.DeleteObject(string bucketName, string key, string versionId)
    {
        return InvokeS3Operation(s3 => s3.DeleteObject(bucketName, key, versionId), bucketName);
    }

    GetBucketRequestPaymentResponse IAmazonS3.GetBucketRequestPayment(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetBucketRequestPayment(bucketName), bucketName);
    }

    Task<DeletePublicAccessBlockResponse> IAmazonS3.DeletePublicAccessBlockAsync(DeletePublicAccessBlockRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeletePublicAccessBlockAsync(request, cancellationToken), request.BucketName);
    }

    DeleteObjectTaggingResponse IAmazonS3.DeleteObjectTagging(DeleteObjectTaggingRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteObjectTagging(request), request.BucketName);
    }

    GetBucketVersioningResponse IAmazonS3.GetBucketVersioning(GetBucketVersioningRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketVersioning(request), request.BucketName);
    }

    Task<PutBucketAccelerateConfigurationResponse> IAmazonS3.PutBucketAccelerateConfigurationAsync(PutBucketAccelerateConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketAccelerateConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    GetBucketPolicyStatusResponse IAmazonS3.GetBucketPolicyStatus(GetBucketPolicyStatusRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketPolicyStatus(request), request.BucketName);
    }

    /// <summary>
    /// String overload keyed directly by the bucket argument.
    /// </summary>
    GetCORSConfigurationResponse IAmazonS3.GetCORSConfiguration(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetCORSConfiguration(bucketName), bucketName);
    }

    PutBucketLoggingResponse IAmazonS3.PutBucketLogging(PutBucketLoggingRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketLogging(request), request.BucketName);
    }

    GetObjectRetentionResponse IAmazonS3.GetObjectRetention(GetObjectRetentionRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetObjectRetention(request), request.BucketName);
    }

    Task<GetACLResponse> IAmazonS3.GetACLAsync(GetACLRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetACLAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetLifecycleConfigurationResponse> IAmazonS3.GetLifecycleConfigurationAsync(GetLifecycleConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetLifecycleConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The two-argument policy write reuses the same policy string on retry.
    /// </summary>
    PutBucketPolicyResponse IAmazonS3.PutBucketPolicy(string bucketName, string policy)
    {
        return InvokeS3Operation(s3 => s3.PutBucketPolicy(bucketName, policy), bucketName);
    }

    PutBucketEncryptionResponse IAmazonS3.PutBucketEncryption(PutBucketEncryptionRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketEncryption(request), request.BucketName);
    }

    GetBucketAnalyticsConfigurationResponse IAmazonS3.GetBucketAnalyticsConfiguration(GetBucketAnalyticsConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketAnalyticsConfiguration(request), request.BucketName);
    }

    /// <summary>
    /// The metadata lookup for a key goes through the bucket's cache entry, and the key has no
    /// effect on the region.
    /// </summary>
    GetObjectMetadataResponse IAmazonS3.GetObjectMetadata(string bucketName, string key)
    {
        return InvokeS3Operation(s3 => s3.GetObjectMetadata(bucketName, key), bucketName);
    }

    PutBucketReplicationResponse IAmazonS3.PutBucketReplication(PutBucketReplicationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketReplication(request), request.BucketName);
    }

    Task<PutObjectLegalHoldResponse> IAmazonS3.PutObjectLegalHoldAsync(PutObjectLegalHoldRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutObjectLegalHoldAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The stream task comes from the async result helper, so a redirect fault raised during the
    /// await still triggers the retry.
    /// </summary>
    Task<Stream> ICoreAmazonS3.GetObjectStreamAsync(string bucketName, string key, IDictionary<string, object> metadata, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => ((ICoreAmazonS3)s3).GetObjectStreamAsync(bucketName, key, metadata, cancellationToken), bucketName);
    }

    PutBucketTaggingResponse IAmazonS3.PutBucketTagging(PutBucketTaggingRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketTagging(request), request.BucketName);
    }

    Task<PutPublicAccessBlockResponse> IAmazonS3.PutPublicAccessBlockAsync(PutPublicAccessBlockRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutPublicAccessBlockAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// The URL is produced by a client built for the bucket's cached region, so its host follows
    /// the cache, or the us-east-1 default when nothing is cached.
    /// </summary>
    string IAmazonS3.GetPreSignedURL(GetPreSignedUrlRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetPreSignedURL(request), request.BucketName);
    }

    PutBucketWebsiteResponse IAmazonS3.PutBucketWebsite(PutBucketWebsiteRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketWebsite(request), request.BucketName);
    }

    ListBucketInventoryConfigurationsResponse IAmazonS3.ListBucketInventoryConfigurations(ListBucketInventoryConfigurationsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListBucketInventoryConfigurations(request), request.BucketName);
    }

    /// <summary>
    /// Argument-based copy with a version id; sourceBucket keys the cache and the destination is
    /// passed through.
    /// </summary>
    CopyObjectResponse IAmazonS3.CopyObject(string sourceBucket, string sourceKey, string sourceVersionId, string destinationBucket, string destinationKey)
    {
        return InvokeS3Operation(s3 => s3.CopyObject(sourceBucket, sourceKey, sourceVersionId, destinationBucket, destinationKey), sourceBucket);
    }

    Task<DeleteBucketResponse> IAmazonS3.DeleteBucketAsync(DeleteBucketRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Expression-bodied synchronous abort keyed by the bucket argument.
    /// </summary>
    AbortMultipartUploadResponse IAmazonS3.AbortMultipartUpload(string bucketName, string key, string uploadId) =>
        InvokeS3Operation(s3 => s3.AbortMultipartUpload(bucketName, key, uploadId), bucketName);

    PutObjectTaggingResponse IAmazonS3.PutObjectTagging(PutObjectTaggingRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutObjectTagging(request), request.BucketName);
    }

    Task<DeleteBucketPolicyResponse> IAmazonS3.DeleteBucketPolicyAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketPolicyAsync(bucketName, cancellationToken), bucketName);
    }

    /// <summary>
    /// The single-argument listing is keyed by the bucket and passes nothing else.
    /// </summary>
    ListObjectsResponse IAmazonS3.ListObjects(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.ListObjects(bucketName), bucketName);
    }

    RestoreObjectResponse IAmazonS3.RestoreObject(RestoreObjectRequest request)
    {
        return InvokeS3Operation(s3 => s3.RestoreObject(request), request.BucketName);
    }

    Task<DeleteBucketTaggingResponse> IAmazonS3.DeleteBucketTaggingAsync(DeleteBucketTaggingRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketTaggingAsync(request, cancellationToken), request.BucketName);
    }

    GetBucketMetricsConfigurationResponse IAmazonS3.GetBucketMetricsConfiguration(GetBucketMetricsConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketMetricsConfiguration(request), request.BucketName);
    }

    /// <summary>
    /// The upload id and key go unchanged to both attempts; the bucket alone picks the region.
    /// </summary>
    ListPartsResponse IAmazonS3.ListParts(string bucketName, string key, string uploadId)
    {
        return InvokeS3Operation(s3 => s3.ListParts(bucketName, key, uploadId), bucketName);
    }

    DeleteLifecycleConfigurationResponse IAmazonS3.DeleteLifecycleConfiguration(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.DeleteLifecycleConfiguration(bucketName), bucketName);
    }

    GetBucketPolicyResponse IAmazonS3.GetBucketPolicy(GetBucketPolicyRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketPolicy(request), request.BucketName);
    }

    ListVersionsResponse IAmazonS3.ListVersions(ListVersionsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListVersions(request), request.BucketName);
    }

    Task<DeleteBucketIntelligentTieringConfigurationResponse> IAmazonS3.DeleteBucketIntelligentTieringConfigurationAsync(DeleteBucketIntelligentTieringConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketIntelligentTieringConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<DeleteObjectResponse> IAmazonS3.DeleteObjectAsync(string bucketName, string key, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteObjectAsync(bucketName, key, cancellationToken), bucketName);
    }

    Task<GetBucketRequestPaymentResponse> IAmazonS3.GetBucketRequestPaymentAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketRequestPaymentAsync(bucketName, cancellationToken), bucketName);
    }

    Task<PutACLResponse> IAmazonS3.PutACLAsync(PutACLRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutACLAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetBucketEncryptionResponse> IAmazonS3.GetBucketEncryptionAsync(GetBucketEncryptionRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketEncryptionAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetBucketVersioningResponse> IAmazonS3.GetBucketVersioningAsync(GetBucketVersioningRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketVersioningAsync(request, cancellationToken), request.BucketName);
    }

    Task<PutBucketAnalyticsConfigurationResponse> IAmazonS3.PutBucketAnalyticsConfigurationAsync(PutBucketAnalyticsConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketAnalyticsConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Async request-based copy keyed on DestinationBucket, consistent with the synchronous
    /// request-based copy.
    /// </summary>
    Task<CopyObjectResponse> IAmazonS3.CopyObjectAsync(CopyObjectRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.CopyObjectAsync(request, cancellationToken), request.DestinationBucket);
    }

    Task<GetCORSConfigurationResponse> IAmazonS3.GetCORSConfigurationAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetCORSConfigurationAsync(bucketName, cancellationToken), bucketName);
    }

    /// <summary>
    /// Completing a multipart upload reads the region cached for the request's bucket, which an
    /// earlier redirect on that bucket may have set.
    /// </summary>
    CompleteMultipartUploadResponse IAmazonS3.CompleteMultipartUpload(CompleteMultipartUploadRequest request)
    {
        return InvokeS3Operation(s3 => s3.CompleteMultipartUpload(request), request.BucketName);
    }

    GetPublicAccessBlockResponse IAmazonS3.GetPublicAccessBlock(GetPublicAccessBlockRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetPublicAccessBlock(request), request.BucketName);
    }

    /// <summary>
    /// No token is passed here; the key list task comes from the async result helper.
    /// </summary>
    Task<IList<string>> ICoreAmazonS3.GetAllObjectKeysAsync(string bucketName, string prefix, IDictionary<string, object> metaData)
    {
        return InvokeS3OperationAsync(s3 => ((ICoreAmazonS3)s3).GetAllObjectKeysAsync(bucketName, prefix, metaData), bucketName);
    }

    /// <summary>
    /// Versioned get keyed by the bucket; the response comes from the successful attempt.
    /// </summary>
    GetObjectResponse IAmazonS3.GetObject(string bucketName, string key, string versionId)
    {
        return InvokeS3Operation(s3 => s3.GetObject(bucketName, key, versionId), bucketName);
    }

    PutBucketPolicyResponse IAmazonS3.PutBucketPolicy(PutBucketPolicyRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketPolicy(request), request.BucketName);
    }

    PutBucketIntelligentTieringConfigurationResponse IAmazonS3.PutBucketIntelligentTieringConfiguration(PutBucketIntelligentTieringConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketIntelligentTieringConfiguration(request), request.BucketName);
    }

    /// <summary>
    /// The request overload reads the bucket from request.BucketName.
    /// </summary>
    GetObjectMetadataResponse IAmazonS3.GetObjectMetadata(GetObjectMetadataRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetObjectMetadata(request), request.BucketName);
    }

    PutBucketRequestPaymentResponse IAmazonS3.PutBucketRequestPayment(string bucketName, RequestPaymentConfiguration requestPaymentConfiguration)
    {
        return InvokeS3Operation(s3 => s3.PutBucketRequestPayment(bucketName, requestPaymentConfiguration), bucketName);
    }

    Task<PutObjectLockConfigurationResponse> IAmazonS3.PutObjectLockConfigurationAsync(PutObjectLockConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutObjectLockConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetObjectTaggingResponse> IAmazonS3.GetObjectTaggingAsync(GetObjectTaggingRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectTaggingAsync(request, cancellationToken), request.BucketName);
    }

    Task<PutBucketTaggingResponse> IAmazonS3.PutBucketTaggingAsync(PutBucketTaggingRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketTaggingAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Like the synchronous form, this uses request.Bucket as the cache key.
    /// </summary>
    Task<SelectObjectContentResponse> IAmazonS3.SelectObjectContentAsync(SelectObjectContentRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.SelectObjectContentAsync(request, cancellationToken), request.Bucket);
    }

    /// <summary>
    /// The request-based initiation keys the cache on request.BucketName.
    /// </summary>
    InitiateMultipartUploadResponse IAmazonS3.InitiateMultipartUpload(InitiateMultipartUploadRequest request)
    {
        return InvokeS3Operation(s3 => s3.InitiateMultipartUpload(request), request.BucketName);
    }

    Task<PutBucketWebsiteResponse> IAmazonS3.PutBucketWebsiteAsync(PutBucketWebsiteRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketWebsiteAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// A successful delete leaves any cached region for the name in place; no step here removes a
    /// cache entry.
    /// </summary>
    DeleteBucketResponse IAmazonS3.DeleteBucket(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucket(bucketName), bucketName);
    }

    ListBucketMetricsConfigurationsResponse IAmazonS3.ListBucketMetricsConfigurations(ListBucketMetricsConfigurationsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListBucketMetricsConfigurations(request), request.BucketName);
    }

    PutLifecycleConfigurationResponse IAmazonS3.PutLifecycleConfiguration(PutLifecycleConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutLifecycleConfiguration(request), request.BucketName);
    }

    Task<DeleteBucketInventoryConfigurationResponse> IAmazonS3.DeleteBucketInventoryConfigurationAsync(DeleteBucketInventoryConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketInventoryConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Prefix-filtered upload listing keyed by the bucket.
    /// </summary>
    ListMultipartUploadsResponse IAmazonS3.ListMultipartUploads(string bucketName, string prefix)
    {
        return InvokeS3Operation(s3 => s3.ListMultipartUploads(bucketName, prefix), bucketName);
    }

    RestoreObjectResponse IAmazonS3.RestoreObject(string bucketName, string key)
    {
        return InvokeS3Operation(s3 => s3.RestoreObject(bucketName, key), bucketName);
    }

    DeleteBucketReplicationResponse IAmazonS3.DeleteBucketReplication(DeleteBucketReplicationRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketReplication(request), request.BucketName);
    }

    /// <summary>
    /// Request-based listing; the request object, including its marker, is sent unchanged if
    /// retried.
    /// </summary>
    ListObjectsResponse IAmazonS3.ListObjects(ListObjectsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListObjects(request), request.BucketName);
    }

    Task<RestoreObjectResponse> IAmazonS3.RestoreObjectAsync(string bucketName, string key, int days, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.RestoreObjectAsync(bucketName, key, days, cancellationToken), bucketName);
    }

    DeleteBucketWebsiteResponse IAmazonS3.DeleteBucketWebsite(DeleteBucketWebsiteRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketWebsite(request), request.BucketName);
    }

    Task<GetBucketMetricsConfigurationResponse> IAmazonS3.GetBucketMetricsConfigurationAsync(GetBucketMetricsConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketMetricsConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Request overload keyed by request.BucketName.
    /// </summary>
    ListPartsResponse IAmazonS3.ListParts(ListPartsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListParts(request), request.BucketName);
    }

    DeleteLifecycleConfigurationResponse IAmazonS3.DeleteLifecycleConfiguration(DeleteLifecycleConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteLifecycleConfiguration(request), request.BucketName);
    }

    Task<GetBucketPolicyResponse> IAmazonS3.GetBucketPolicyAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketPolicyAsync(bucketName, cancellationToken), bucketName);
    }

    Task<ListVersionsResponse> IAmazonS3.ListVersionsAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListVersionsAsync(bucketName, cancellationToken), bucketName);
    }

    DeleteBucketOwnershipControlsResponse IAmazonS3.DeleteBucketOwnershipControls(DeleteBucketOwnershipControlsRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketOwnershipControls(request), request.BucketName);
    }

    /// <summary>
    /// Versioned async delete; the version id and token reach both attempts.
    /// </summary>
    Task<DeleteObjectResponse> IAmazonS3.DeleteObjectAsync(string bucketName, string key, string versionId, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteObjectAsync(bucketName, key, versionId, cancellationToken), bucketName);
    }

    Task<GetBucketRequestPaymentResponse> IAmazonS3.GetBucketRequestPaymentAsync(GetBucketRequestPaymentRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketRequestPaymentAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Creating a bucket by name first targets the cached region for that name, or us-east-1 when
    /// none is cached; a redirect caches the named region for it.
    /// </summary>
    PutBucketResponse IAmazonS3.PutBucket(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.PutBucket(bucketName), bucketName);
    }

    GetBucketIntelligentTieringConfigurationResponse IAmazonS3.GetBucketIntelligentTieringConfiguration(GetBucketIntelligentTieringConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketIntelligentTieringConfiguration(request), request.BucketName);
    }

    GetBucketWebsiteResponse IAmazonS3.GetBucketWebsite(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetBucketWebsite(bucketName), bucketName);
    }

    Task<PutBucketResponse> IAmazonS3.PutBucketAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketAsync(bucketName, cancellationToken), bucketName);
    }

    GetObjectLegalHoldResponse IAmazonS3.GetObjectLegalHold(GetObjectLegalHoldRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetObjectLegalHold(request), request.BucketName);
    }

    /// <summary>
    /// The URL is generated by the client for the cached region; the expiration and metadata are
    /// passed unchanged, and the string comes from whichever attempt returned.
    /// </summary>
    string ICoreAmazonS3.GeneratePreSignedURL(string bucketName, string key, DateTime expiration, IDictionary<string, object> metadata)
    {
        return InvokeS3Operation(s3 => ((ICoreAmazonS3)s3).GeneratePreSignedURL(bucketName, key, expiration, metadata), bucketName);
    }

    Task<GetCORSConfigurationResponse> IAmazonS3.GetCORSConfigurationAsync(GetCORSConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetCORSConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    PutBucketMetricsConfigurationResponse IAmazonS3.PutBucketMetricsConfiguration(PutBucketMetricsConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketMetricsConfiguration(request), request.BucketName);
    }

    Task<GetPublicAccessBlockResponse> IAmazonS3.GetPublicAccessBlockAsync(GetPublicAccessBlockRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetPublicAccessBlockAsync(request, cancellationToken), request.BucketName);
    }

    GetBucketAccelerateConfigurationResponse IAmazonS3.GetBucketAccelerateConfiguration(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetBucketAccelerateConfiguration(bucketName), bucketName);
    }

    /// <summary>
    /// Request-based get keyed by request.BucketName; the body belongs to the attempt that
    /// succeeded.
    /// </summary>
    GetObjectResponse IAmazonS3.GetObject(GetObjectRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetObject(request), request.BucketName);
    }

    Task<PutBucketPolicyResponse> IAmazonS3.PutBucketPolicyAsync(string bucketName, string policy, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketPolicyAsync(bucketName, policy, cancellationToken), bucketName);
    }

    Task<PutBucketIntelligentTieringConfigurationResponse> IAmazonS3.PutBucketIntelligentTieringConfigurationAsync(PutBucketIntelligentTieringConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutBucketIntelligentTieringConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetObjectMetadataResponse> IAmazonS3.GetObjectMetadataAsync(string bucketName, string key, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectMetadataAsync(bucketName, key, cancellationToken), bucketName);
    }

    PutBucketRequestPaymentResponse IAmazonS3.PutBucketRequestPayment(PutBucketRequestPaymentRequest request)
    {
        return InvokeS3Operation(s3 => s3.PutBucketRequestPayment(request), request.BucketName);
    }

    /// <summary>
    /// Argument-based part copy with a version id, keyed by sourceBucket like the other
    /// argument-based copies.
    /// </summary>
    CopyPartResponse IAmazonS3.CopyPart(string sourceBucket, string sourceKey, string sourceVersionId, string destinationBucket, string destinationKey, string uploadId)
    {
        return InvokeS3Operation(s3 => s3.CopyPart(sourceBucket, sourceKey, sourceVersionId, destinationBucket, destinationKey, uploadId), sourceBucket);
    }

    GetObjectTorrentResponse IAmazonS3.GetObjectTorrent(string bucketName, string key)
    {
        return InvokeS3Operation(s3 => s3.GetObjectTorrent(bucketName, key), bucketName);
    }

    /// <summary>
    /// Four-argument copy keyed by sourceBucket; the destination bucket and key go unchanged to
    /// both attempts.
    /// </summary>
    CopyObjectResponse IAmazonS3.CopyObject(string sourceBucket, string sourceKey, string destinationBucket, string destinationKey)
    {
        return InvokeS3Operation(s3 => s3.CopyObject(sourceBucket, sourceKey, destinationBucket, destinationKey), sourceBucket);
    }

    /// <summary>
    /// Request-based part copy keyed by DestinationBucket.
    /// </summary>
    CopyPartResponse IAmazonS3.CopyPart(CopyPartRequest request)
    {
        return InvokeS3Operation(s3 => s3.CopyPart(request), request.DestinationBucket);
    }

    Task<InitiateMultipartUploadResponse> IAmazonS3.InitiateMultipartUploadAsync(string bucketName, string key, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.InitiateMultipartUploadAsync(bucketName, key, cancellationToken), bucketName);
    }

    /// <summary>
    /// Keyed by the bucket argument; the same CORS configuration object reaches both attempts.
    /// </summary>
    PutCORSConfigurationResponse IAmazonS3.PutCORSConfiguration(string bucketName, CORSConfiguration configuration)
    {
        return InvokeS3Operation(s3 => s3.PutCORSConfiguration(bucketName, configuration), bucketName);
    }

    DeleteBucketResponse IAmazonS3.DeleteBucket(DeleteBucketRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucket(request), request.BucketName);
    }

    Task<ListBucketMetricsConfigurationsResponse> IAmazonS3.ListBucketMetricsConfigurationsAsync(ListBucketMetricsConfigurationsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListBucketMetricsConfigurationsAsync(request, cancellationToken), request.BucketName);
    }

    Task<PutLifecycleConfigurationResponse> IAmazonS3.PutLifecycleConfigurationAsync(string bucketName, LifecycleConfiguration configuration, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.PutLifecycleConfigurationAsync(bucketName, configuration, cancellationToken), bucketName);
    }

    DeleteBucketMetricsConfigurationResponse IAmazonS3.DeleteBucketMetricsConfiguration(DeleteBucketMetricsConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.DeleteBucketMetricsConfiguration(request), request.BucketName);
    }

    ListMultipartUploadsResponse IAmazonS3.ListMultipartUploads(ListMultipartUploadsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListMultipartUploads(request), request.BucketName);
    }

    /// <summary>
    /// Restore with a day count, keyed by the bucket argument.
    /// </summary>
    RestoreObjectResponse IAmazonS3.RestoreObject(string bucketName, string key, int days)
    {
        return InvokeS3Operation(s3 => s3.RestoreObject(bucketName, key, days), bucketName);
    }

    Task<DeleteBucketReplicationResponse> IAmazonS3.DeleteBucketReplicationAsync(DeleteBucketReplicationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketReplicationAsync(request, cancellationToken), request.BucketName);
    }

    /// <summary>
    /// Bucket-only async listing; the token is forwarded to both attempts.
    /// </summary>
    Task<ListObjectsResponse> IAmazonS3.ListObjectsAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListObjectsAsync(bucketName, cancellationToken), bucketName);
    }

    Task<RestoreObjectResponse> IAmazonS3.RestoreObjectAsync(string bucketName, string key, string versionId, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.RestoreObjectAsync(bucketName, key, versionId, cancellationToken), bucketName);
    }

    /// <summary>
    /// Async website removal keyed by the bucket argument, following the same path as the other
    /// async result members.
    /// </summary>
    Task<DeleteBucketWebsiteResponse> IAmazonS3.DeleteBucketWebsiteAsync(string bucketName, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.DeleteBucketWebsiteAsync(bucketName, cancellationToken), bucketName);
    }
}
