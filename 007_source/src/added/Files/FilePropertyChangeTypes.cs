// Missing from the first commit: the names of the property changes (FilePropertyChangeInfo.ChangeType) that the
// Amazon properties provider (003) sends and its saving provider (001) reads.
namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving
{
    public static class FilePropertyChangeTypes
    {
        public const string Name = "Name";
        public const string ContentType = "ContentType";
        public const string StorageClass = "StorageClass";
        public const string ServerSideEncryption = "ServerSideEncryption";
        /// <summary>The bucket policy text (null deletes the policy).</summary>
        public const string PublicAccess = "PublicAccess";
        /// <summary>The bucket's public access level as the properties panel offers it.</summary>
        public const string GuiPublicAccess = "GuiPublicAccess";
        public const string BucketStorageClass = "BucketStorageClass";
        public const string BucketServerSideEncryption = "BucketServerSideEncryption";
        public const string BucketVersioning = "BucketVersioning";
        public const string BucketCORS = "BucketCORS";
    }
}
