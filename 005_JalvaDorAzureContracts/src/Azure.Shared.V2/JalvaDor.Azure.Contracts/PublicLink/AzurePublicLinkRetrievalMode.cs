namespace JalvaDor.Azure.Contracts.PublicLink
{
    /// <summary>
    /// Enum AzurePublicLinkRetrievalMode
    /// </summary>
    public enum AzurePublicLinkRetrievalMode
    {
        /// <summary>
        /// The automatic
        /// </summary>
        Auto,

        /// <summary>
        /// The public container
        /// </summary>
        PublicContainer,

        /// <summary>
        /// The shared access signature
        /// </summary>
        SharedAccessSignature
    }
}
