namespace JalvaDor.Contracts.Data.Formatting
{
    /// <summary>
    /// Provides services and utilities to convert and display data using the underlying operating system.
    /// </summary>
    public interface ISystemDataFormattingService
    {
        /// <summary>
        /// Gets the capabilities of the data formatting service.
        /// </summary>
        SystemDataFormattingCapabilities Capabilities { get; }

        /// <summary>
        /// Formats the specified size to a string for display.
        /// </summary>
        /// <param name="size">Size to format.</param>
        /// <param name="format">Size format.</param>
        /// <returns>The formatted size string.</returns>
        string FormatDataSize(long size, DataSizeFormat format);
    }

    /// <summary>
    /// Defines capabilities of the <see cref="ISystemDataFormattingService"/>.
    /// </summary>
    [System.Flags]
    public enum SystemDataFormattingCapabilities
    {
        /// <summary>
        /// No capabilities.
        /// </summary>
        None = 0,

        /// <summary>
        /// Provides the <see cref="ISystemDataFormattingService.FormatDataSize(long, DataSizeFormat)"/> method.
        /// </summary>
        FormatDataSize = 0x01,
    }
}
