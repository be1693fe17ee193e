namespace JalvaDor.Amazon.Contracts.UI
{
    /// <summary>
    /// Represents storage service type.
    /// </summary>
    public enum AmazonStorageServiceType
    {
        /// <summary>
        /// Represents a file system provider.
        /// </summary>
        Blob = 0,
    }
}
