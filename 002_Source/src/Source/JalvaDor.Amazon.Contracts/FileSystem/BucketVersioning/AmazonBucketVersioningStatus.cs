namespace JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning
{ 
    /// <summary>
    /// Represents the bucket's versioning status.
    /// </summary>
    public enum AmazonBucketVersioningStatus
    {
        /// <summary>
        /// Represents the bucket versioning status off.
        /// </summary>
        Off = 0,

        /// <summary>
        /// Represents the bucket versioning status enabled.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// Represents the bucket versioning status suspended.
        /// </summary>
        Suspended = 2
    }
}
