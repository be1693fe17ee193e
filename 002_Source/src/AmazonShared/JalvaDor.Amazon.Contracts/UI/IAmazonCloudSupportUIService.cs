namespace JalvaDor.Amazon.Contracts.UI
{
    /// <summary>
    /// Represents a service providing amazon UI support related information.
    /// </summary>
    public interface IAmazonCloudSupportUIService
    {
        /// <summary>
        /// Gets the image used for representing the cloud.
        /// </summary>
        object CloudImage
        {
            get;
        }
    }
}
