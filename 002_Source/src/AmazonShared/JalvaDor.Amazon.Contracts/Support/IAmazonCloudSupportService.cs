namespace JalvaDor.Amazon.Contracts.Support
{
    /// <summary>
    /// Represents a service providing cloud support related information.
    /// </summary>
    public interface IAmazonCloudSupportService
    {
        /// <summary>
        /// Gets the cloud type ID.
        /// </summary>
        string CloudTypeID
        {
            get;
        }
    }
}
