namespace JalvaDor.Azure.Contracts.FilesCommon.PublicLink
{
    /// <summary>
    /// Describes public link retrieval modes.
    /// </summary>
    public enum AzurePublicLinkRetrievalMode
    {
        /// <summary>
        /// The link is determined automatically.
        /// </summary>
        Auto,
        /// <summary>
        /// The link is a direct link to a public container, not using sas.
        /// </summary>
        PublicContainer,
        /// <summary>
        /// The link uses shared access signature.
        /// </summary>
        SharedAccessSignature,
    }
}
