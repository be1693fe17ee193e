namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Converts the AmazonServerSideEncryptionMethod enum and and the sdk version of the enum.
    /// </summary>
    public static class AmazonServerSideEncryptionMethodConverter
    {
        /// <summary>
        /// Converts from the sdk value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value.</returns>
        public static AmazonServerSideEncryptionMethod FromSdkValue(global::Amazon.S3.ServerSideEncryptionMethod value)
        {
            if (value == global::Amazon.S3.ServerSideEncryptionMethod.None)
            {
                return AmazonServerSideEncryptionMethod.None;
            }
            else if (value == global::Amazon.S3.ServerSideEncryptionMethod.AES256)
            {
                return AmazonServerSideEncryptionMethod.Aes256;
            }
            else if (value == global::Amazon.S3.ServerSideEncryptionMethod.AWSKMS)
            {
                return AmazonServerSideEncryptionMethod.AwsKms;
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
        public static global::Amazon.S3.ServerSideEncryptionMethod ToSdkValue(AmazonServerSideEncryptionMethod value)
        {
            switch (value)
            {
                case AmazonServerSideEncryptionMethod.None:
                    return global::Amazon.S3.ServerSideEncryptionMethod.None;

                case AmazonServerSideEncryptionMethod.Aes256:
                    return global::Amazon.S3.ServerSideEncryptionMethod.AES256;

                case AmazonServerSideEncryptionMethod.AwsKms:
                    return global::Amazon.S3.ServerSideEncryptionMethod.AWSKMS;

                default:
                    throw new System.Exception();
            }
        }
    }
}
