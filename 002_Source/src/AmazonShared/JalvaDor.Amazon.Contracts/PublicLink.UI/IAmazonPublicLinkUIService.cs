namespace JalvaDor.Amazon.Contracts.PublicLink.UI
{
    /// <summary>
    /// Represents a UI service for the public link.
    /// </summary>
    public interface IAmazonPublicLinkUIService
    {
        /// <summary>
        /// Shows public link UI.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        void ShowPublicLinkUI(AmazonPublicLinkRetrievalConfiguration configuration);
    }
}
