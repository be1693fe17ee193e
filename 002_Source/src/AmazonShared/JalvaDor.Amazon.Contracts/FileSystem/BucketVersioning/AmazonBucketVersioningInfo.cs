using System;
using global::Amazon.S3;
using global::Amazon.S3.Model;

namespace JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning
{
    /// <summary>
    /// Represents information about the versions of the object,
    /// this information resides in the object blobs themselves.
    /// </summary>
    public class AmazonBucketVersioningInfo
    {
        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public AmazonBucketVersioningInfo()
        {
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public AmazonBucketVersioningStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }
        private AmazonBucketVersioningStatus status;




        /// <summary>
        /// Converts to the native value.
        /// </summary>
        /// <param name="i">The value.</param>
        /// <returns>The value.</returns>
        public static S3BucketVersioningConfig ToSdkValue(AmazonBucketVersioningInfo i)
        {
            return
                new S3BucketVersioningConfig
                {
                    Status = (VersionStatus)i.Status.ToString()
                };
        }

        /// <summary>
        /// Converts from the native value.
        /// </summary>
        /// <param name="config">The value.</param>
        /// <returns>The value.</returns>
        public static AmazonBucketVersioningInfo FromSdkValue(S3BucketVersioningConfig config)
        {
            return
                new AmazonBucketVersioningInfo
                {
                    Status = (AmazonBucketVersioningStatus)Enum.Parse(typeof(AmazonBucketVersioningStatus), config.Status)
                };
        }
    }
}
