/*
 * Data contract for per-bucket defaults, serialized under the name BucketSettings with an empty
 * namespace. Its members are the default storage class and the default server-side encryption
 * method.
 */
using System.Runtime.Serialization;
using JalvaDor.Amazon.Contracts.FileSystem;

namespace JalvaDor.Amazon
{
    [DataContract(Namespace = "", Name = "BucketSettings")]
    internal sealed class AmazonBucketSettingsData
    {
        public AmazonBucketSettingsData()
        {
        }

        [DataMember]
        public AmazonStorageClass DefaultStorageClass { get; set; }

        [DataMember]
        public AmazonServerSideEncryptionMethod DefaultServerSideEncryptionMethod { get; set; }
    }
}
