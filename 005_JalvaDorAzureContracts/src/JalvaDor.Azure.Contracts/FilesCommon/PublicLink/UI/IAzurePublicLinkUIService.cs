namespace JalvaDor.Azure.Contracts.FilesCommon.PublicLink.UI
{
    /// <summary>
    /// A service for presenting the Public Link functionality in GUI.
    /// </summary>
    public interface IAzurePublicLinkUIService
    {
        /// <summary>
        /// Presents the public link user interface according to configuration.
        /// </summary>
        /// <param name="configuration">The public link retrieval configuration.</param>
        void ShowPublicLinkUI(AzurePublicLinkRetrievalConfiguration configuration);
    }
}
