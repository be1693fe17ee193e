namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents the amazon file system object type.
    /// Determines how the object can be uploaded.
    /// </summary>
    public enum AmazonFileSystemObjectType
    {
        /// <summary>
        /// Represents a bucket.
        /// </summary>
        Bucket = 0,

        /// <summary>
        /// Represents a directory.
        /// </summary>
        Directory = 1,

        /// <summary>
        /// Represents a file.
        /// </summary>
        File = 2
    }
}
