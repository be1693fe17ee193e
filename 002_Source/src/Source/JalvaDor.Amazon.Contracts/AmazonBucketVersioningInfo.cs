/*
 * Holds a bucket's versioning status and converts it to and from the SDK's
 * S3BucketVersioningConfig, whose Status is a string.
 */
using Amazon.S3.Model;

namespace JalvaDor.Amazon.Contracts.FileSystem
{
    public class AmazonBucketVersioningInfo
    {
        private AmazonBucketVersioningStatus _status;

        public AmazonBucketVersioningStatus Status { get { return _status; } set { _status = value; } }

        /// <summary>
        /// The status is written as its enum name, so Suspended becomes "Suspended".
        /// </summary>
        public static S3BucketVersioningConfig ToSdkValue(AmazonBucketVersioningInfo i)
        {
            var config = new S3BucketVersioningConfig();

            config.Status = i.Status.ToString();

            return config;
        }

        public static AmazonBucketVersioningInfo FromSdkValue(S3BucketVersioningConfig config)
        {
            var i = new AmazonBucketVersioningInfo();

            // Enum.Parse is case-sensitive here and throws if config.Status is null or matches no
            // member name, so "Enabled" round-trips but "enabled" does not.
            i.Status = (AmazonBucketVersioningStatus)global::System.Enum.Parse(typeof(AmazonBucketVersioningStatus), config.Status);

            return i;
        }
    }
}
