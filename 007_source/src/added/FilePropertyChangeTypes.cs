// Missing from the first commit: the kinds of property change a file system's saving provider is given
// (FilePropertyChangeInfo.ChangeType), named as the Amazon properties panel (003) and its saver (001) use them.
namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving
{
    public static class FilePropertyChangeTypes
    {
        public const string Name = "Name";
        public const string ContentType = "ContentType";
        public const string CacheControl = "CacheControl";
        public const string StorageClass = "StorageClass";
        public const string ServerSideEncryption = "ServerSideEncryption";
        /// <summary>A bucket's public access level (NewValue: the storage's access level).</summary>
        public const string BucketAccessLevel = "BucketAccessLevel";
        /// <summary>A bucket's policy as text (NewValue: the policy, or null to remove it).</summary>
        public const string PublicAccess = "PublicAccess";
        public const string BucketStorageClass = "BucketStorageClass";
        public const string BucketServerSideEncryption = "BucketServerSideEncryption";
        public const string BucketVersioning = "BucketVersioning";
        public const string BucketCORS = "BucketCORS";
    }
}
