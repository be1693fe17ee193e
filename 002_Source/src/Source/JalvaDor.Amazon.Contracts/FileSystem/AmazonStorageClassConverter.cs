namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Converts the AmazonStorageClass enum and and the sdk version of the enum.
    /// </summary>
    public static class AmazonStorageClassConverter
    {
        /// <summary>
        /// Converts from the sdk value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value.</returns>
        public static AmazonStorageClass FromSdkValue(global::Amazon.S3.S3StorageClass value)
        {
            if (value == global::Amazon.S3.S3StorageClass.Standard)
            {
                return AmazonStorageClass.Standard;
            }
            else if (value == global::Amazon.S3.S3StorageClass.ReducedRedundancy)
            {
                return AmazonStorageClass.ReducedRedundancy;
            }
            else
            {
                throw new System.Exception();
            }
        }

        /// <summary>
        /// Converts to the sdk value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value.</returns>
        public static global::Amazon.S3.S3StorageClass ToSdkValue(AmazonStorageClass value)
        {
            switch (value)
            {
                case AmazonStorageClass.Standard:
                    return global::Amazon.S3.S3StorageClass.Standard;

                case AmazonStorageClass.ReducedRedundancy:
                    return global::Amazon.S3.S3StorageClass.ReducedRedundancy;

                default:
                    throw new System.Exception();
            }
        }
    }
}
