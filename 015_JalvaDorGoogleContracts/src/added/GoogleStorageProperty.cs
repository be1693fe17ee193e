// Added: the annotation keys of Google file operations (missing from the first commit). The bucket keys are the ones
// BucketProvisioner (013, Google.cs) reads when it creates a bucket; the bulk rename of a bucket sets them on the
// operation that creates the new bucket, so that it keeps the old one's location, storage class and ACLs.
namespace JalvaDor.Google.Contracts
{
    public static class GoogleStorageProperty
    {
        public const string FileOperationExtendedStorageClassName = "Annotation.ExtendedStorageClassName";

        public const string FileOperationExtendedStorageClassLeasePeriodInDays = "Annotation.ExtendedStorageClassLeasePeriodInDays";

        public const string FileOperationBucketLocation = "Annotation.BucketLocation";

        public const string FileOperationBucketStorageClass = "Annotation.StorageClass";

        public const string FileOperationBucketAcl = "Annotation.BucketAcl";

        public const string FileOperationBucketDefaultObjectAcl = "Annotation.DefaultObjectAcl";
    }
}
