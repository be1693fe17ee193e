/*
 * Holds the default storage class and default server-side encryption method for a bucket, as plain
 * get/set properties over private fields.
 */
using JalvaDor.Amazon.Contracts.FileSystem;

namespace JalvaDor.Amazon.Contracts
{
    public class AmazonBucketSettings
    {
        /// <summary>
        /// Default is a single shared, writable instance with Standard storage and no encryption,
        /// so setting its properties changes it for every reader of Default.
        /// </summary>
        public static AmazonBucketSettings Default = new AmazonBucketSettings
        {
            DefaultStorageClass = AmazonStorageClass.Standard,
            DefaultServerSideEncryptionMethod = AmazonServerSideEncryptionMethod.None
        };

        private AmazonStorageClass _defaultStorageClass;
        private AmazonServerSideEncryptionMethod _defaultServerSideEncryptionMethod;

        public AmazonStorageClass DefaultStorageClass { get { return _defaultStorageClass; } set { _defaultStorageClass = value; } }
        public AmazonServerSideEncryptionMethod DefaultServerSideEncryptionMethod { get { return _defaultServerSideEncryptionMethod; } set { _defaultServerSideEncryptionMethod = value; } }

    }
}
