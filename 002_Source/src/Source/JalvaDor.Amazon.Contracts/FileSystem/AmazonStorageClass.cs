namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents a storage class used to store objects within a bucket.
    /// </summary>
    public enum AmazonStorageClass
    {
        /// <summary>
        /// Represents a standard storage class.
        /// </summary>
        Standard = 0,

        /// <summary>
        /// Represents a reduced redundacy storage class.
        /// </summary>
        ReducedRedundancy = 1
    }
}
