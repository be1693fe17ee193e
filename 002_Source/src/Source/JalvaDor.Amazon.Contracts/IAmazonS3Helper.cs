/*
 * Declares listing and deleting every object version under a key prefix.
 */
using Amazon.S3;
using Amazon.S3.Model;

namespace JalvaDor.Amazon.Contracts
{
    public interface IAmazonS3Helper
    {
        S3ObjectVersion[] GetAllVersions(AmazonS3 client, string bucketName, string keyPrefix);
        void DeleteAllVersions(AmazonS3 client, string bucketName, string keyPrefix);
    }
}
