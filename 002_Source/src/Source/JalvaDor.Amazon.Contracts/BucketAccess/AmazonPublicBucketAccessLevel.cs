namespace JalvaDor.Amazon.Contracts.BucketAccess
{
    /// <summary>
    /// Represents the public bucket access level.
    /// </summary>
    public enum AmazonPublicBucketAccessLevel
    {
        /// <summary>
        /// Everyone can access the data.
        /// </summary>
        Public = 0,
        /// <summary>
        /// No public access is allowed.
        /// </summary>
        Private = 1
    }
}
