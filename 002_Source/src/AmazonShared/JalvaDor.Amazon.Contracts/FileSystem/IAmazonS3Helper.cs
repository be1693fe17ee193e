using System.Collections.Generic;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using global::Amazon.S3;
using global::Amazon.S3.Model;

namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents a helper to work with amazon s3.
    /// </summary>
    public interface IAmazonS3Helper
    {
        /// <summary>
        /// Retrieves all versions. 
        /// </summary>
        /// <param name="client">Client.</param>
        /// <param name="bucketName">Bucket name.</param>
        /// <param name="keyPrefix">Key prefix.</param>
        IEnumerable<S3ObjectVersion> GetAllVersions(IAmazonS3 client, string bucketName, string keyPrefix);

        /// <summary>
        /// Deletes all versions.
        /// </summary>
        /// <param name="client">Client.</param>
        /// <param name="bucketName">Bucket name.</param>
        /// <param name="keyPrefix">Key prefix.</param>
        void DeleteAllVersions(IAmazonS3 client, string bucketName, string keyPrefix);

        /// <summary>
        /// Deletes objects.
        /// </summary>
        /// <param name="client">Client.</param>
        /// <param name="bucketName">Bucket name.</param>
        /// <param name="keys">Keys.</param>
        void DeleteObjects(IAmazonS3 client, string bucketName, IEnumerable<KeyVersion> keys);
    }
}
