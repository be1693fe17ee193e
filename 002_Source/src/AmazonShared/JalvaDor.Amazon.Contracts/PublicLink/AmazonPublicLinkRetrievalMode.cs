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
        PreSignedUrl = 2,

        /// <summary>
        /// Only a link already made for the object (none when there is none): asks nothing of the server.
        /// </summary>
        FromInternalCacheOnly = 3
    }
}
