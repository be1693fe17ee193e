namespace JalvaDor.Contracts.Cloud.Support
{
    /// <summary>
    /// Cloud support provider.
    /// </summary>
    public interface ICloudSupportProvider
    {
        /// <summary>
        /// Gets the cloud type ID.
        /// </summary>
        string CloudTypeID { get; }

        /// <summary>
        /// Gets the name of the cloud.
        /// </summary>
        string CloudName { get; }

        /// <summary>
        /// Gets the cloud image.
        /// </summary>
        /// <remarks>
        /// Type of the image depends on the underlying UI framework.
        /// For example it could be a <see cref="System.Windows.Media.ImageSource"/> when using a WPF platform.
        /// </remarks>
        object CloudImage { get; }
    }
}
