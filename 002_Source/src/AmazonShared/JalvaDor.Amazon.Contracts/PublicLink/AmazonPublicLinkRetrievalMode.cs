namespace JalvaDor.Amazon.Contracts.PublicLink
{
    /// <summary>
    /// Specifies the public link retrieval mode.
    /// </summary>
    public enum AmazonPublicLinkRetrievalMode
    {
        /// <summary>
        /// Automatically identifies the needed mode.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Retrieves link that expects public bucket.
        /// </summary>
        PublicBucket = 1,

        /// <summary>
        /// Retrieves link with a pre-signed query string.
        /// </summary>
        PreSignedUrl = 2
    }
}
