// Missing from the first commit: the IAmazonS3 members RegionAwareS3Client lacks against AWSSDK.S3 3.7.304.1
// (some came to the SDK after the code was written), forwarded like the others to a client for the bucket's region.
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.Runtime.Endpoints;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Model.Internal.MarshallTransformations;

partial class RegionAwareS3Client
{
    /// <summary>Gets the configuration of the clients this one makes (its service URL).</summary>
    public IClientConfig Config => CreateClient(string.Empty).Config;

    public IS3PaginatorFactory Paginators => CreateClient(string.Empty).Paginators;

    public ListBucketsResponse ListBuckets()
    {
        return InvokeS3Operation(s3 => s3.ListBuckets(), nameof(IAmazonS3.ListBuckets));
    }

    public GetBucketLocationResponse GetBucketLocation(string bucketName)
    {
        return InvokeS3Operation(s3 => s3.GetBucketLocation(bucketName), bucketName);
    }

    public GetBucketLocationResponse GetBucketLocation(GetBucketLocationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketLocation(request), request.BucketName);
    }

    public Task<GetBucketLocationResponse> GetBucketLocationAsync(string bucketName, CancellationToken cancellationToken = default(CancellationToken))
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketLocationAsync(bucketName, cancellationToken), bucketName);
    }

    GetBucketInventoryConfigurationResponse IAmazonS3.GetBucketInventoryConfiguration(GetBucketInventoryConfigurationRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetBucketInventoryConfiguration(request), request.BucketName);
    }

    Task<GetBucketInventoryConfigurationResponse> IAmazonS3.GetBucketInventoryConfigurationAsync(GetBucketInventoryConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketInventoryConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    Task<GetBucketAnalyticsConfigurationResponse> IAmazonS3.GetBucketAnalyticsConfigurationAsync(GetBucketAnalyticsConfigurationRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetBucketAnalyticsConfigurationAsync(request, cancellationToken), request.BucketName);
    }

    WriteGetObjectResponseResponse IAmazonS3.WriteGetObjectResponse(WriteGetObjectResponseRequest request)
    {
        return InvokeS3Operation(s3 => s3.WriteGetObjectResponse(request), null);
    }

    Task<WriteGetObjectResponseResponse> IAmazonS3.WriteGetObjectResponseAsync(WriteGetObjectResponseRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.WriteGetObjectResponseAsync(request, cancellationToken), null);
    }

    GetObjectAttributesResponse IAmazonS3.GetObjectAttributes(GetObjectAttributesRequest request)
    {
        return InvokeS3Operation(s3 => s3.GetObjectAttributes(request), request.BucketName);
    }

    Task<GetObjectAttributesResponse> IAmazonS3.GetObjectAttributesAsync(GetObjectAttributesRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.GetObjectAttributesAsync(request, cancellationToken), request.BucketName);
    }

    CreateSessionResponse IAmazonS3.CreateSession(CreateSessionRequest request)
    {
        return InvokeS3Operation(s3 => s3.CreateSession(request), request.BucketName);
    }

    Task<CreateSessionResponse> IAmazonS3.CreateSessionAsync(CreateSessionRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.CreateSessionAsync(request, cancellationToken), request.BucketName);
    }

    ListDirectoryBucketsResponse IAmazonS3.ListDirectoryBuckets(ListDirectoryBucketsRequest request)
    {
        return InvokeS3Operation(s3 => s3.ListDirectoryBuckets(request), null);
    }

    Task<ListDirectoryBucketsResponse> IAmazonS3.ListDirectoryBucketsAsync(ListDirectoryBucketsRequest request, CancellationToken cancellationToken)
    {
        return InvokeS3OperationAsync(s3 => s3.ListDirectoryBucketsAsync(request, cancellationToken), null);
    }

    Task<string> IAmazonS3.GetPreSignedURLAsync(GetPreSignedUrlRequest request)
    {
        return InvokeS3OperationAsync(s3 => s3.GetPreSignedURLAsync(request), request.BucketName);
    }

    Endpoint IAmazonS3.DetermineServiceOperationEndpoint(AmazonWebServiceRequest request)
    {
        return InvokeS3Operation(s3 => s3.DetermineServiceOperationEndpoint(request), null);
    }
}
