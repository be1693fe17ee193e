namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents a server-side encryption method
    /// used to encrypt objects within a bucket.
    /// </summary>
    public enum AmazonServerSideEncryptionMethod
    {
        /// <summary>
        /// Represents no encryption.
        /// </summary>
        None = 0,

        /// <summary>
        /// Represents AES 256 server-side encryption.
        /// </summary>
        Aes256 = 1,

        /// <summary>
        /// Represents AWS Key Management server-side encryption.
        /// </summary>
        AwsKms = 2
    }
}
