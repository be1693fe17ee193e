namespace JalvaDor.Amazon.Contracts.UI
{
    /// <summary>
    /// Represents service for amazon file system UI enhancements.
    /// </summary>
    public interface IAmazonFileSystemUIService
    {
        /// <summary>
        /// Gets the small image used for representing the amazon bucket.
        /// </summary>
        object BucketSmallImage
        {
            get;
        }

        /// <summary>
        /// Gets the large image used for representing the amazon bucket.
        /// </summary>
        object BucketLargeImage
        {
            get;
        }
    }
}
