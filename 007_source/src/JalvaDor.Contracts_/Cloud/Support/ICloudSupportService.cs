namespace JalvaDor.Contracts.Cloud.Support
{
    /// <summary>
    /// Cloud support providers.
    /// </summary>
    public interface ICloudSupportService
    {
        /// <summary>
        /// Gets all the providers.
        /// </summary>
        ICloudSupportProvider[] Providers { get; }
    }
}
