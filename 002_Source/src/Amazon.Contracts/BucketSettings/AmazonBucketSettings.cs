/*
 * Holds the default storage class and server-side encryption method for a bucket as a plain
 * mutable settings object, with a preset shared Default instance.
 */
using JalvaDor.Amazon.Contracts.FileSystem;

namespace JalvaDor.Amazon.Contracts.BucketSettings
{
    public class AmazonBucketSettings
    {
        private AmazonStorageClass _SClass;
        private AmazonServerSideEncryptionMethod _Method;

        public AmazonBucketSettings()
        { }

        /// <summary>
        /// An instance made with the bare constructor keeps each enum at its zero value, so Default
        /// sets both values explicitly.
        /// </summary>
        public static AmazonBucketSettings Default = new AmazonBucketSettings()
        {
            DefaultStorageClass = AmazonStorageClass.Standard,
            DefaultServerSideEncryptionMethod = AmazonServerSideEncryptionMethod.None,
        };

        public AmazonStorageClass DefaultStorageClass { get { return _SClass; } set { _SClass = value; } }

        public AmazonServerSideEncryptionMethod DefaultServerSideEncryptionMethod { get { return _Method; } set { _Method = value; } }

    }

}
