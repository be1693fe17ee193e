using System;

namespace JalvaDor.Contracts.Data.Formatting
{
    /// <summary>
    /// Provides services and utilities to convert and display data.
    /// </summary>
    public interface IDataFormattingService
    {
        /// <summary>
        /// Formats the specified size to a string for display.
        /// </summary>
        /// <param name="size">Size to format.</param>
        /// <param name="format">Size format.</param>
        /// <returns>The formatted size string.</returns>
        string FormatDataSize(long size, DataSizeFormat format = DataSizeFormat.Default);

        /// <summary>
        /// Converts data transfer speed in bytes to a string for display.
        /// </summary>
        /// <param name="speedInBytes">Data transfer speed in bytes.</param>
        /// <returns>The formatted size string.</returns>
        string GetDataTransferSpeedString(double speedInBytes);

        /// <summary>
        /// Converts data size in bytes to a string for display.
        /// </summary>
        /// <param name="sizeInBytes">Data size in bytes.</param>
        /// <returns>The formatted size string.</returns>
        string GetDataSizeString(long sizeInBytes);

        /// <summary>
        /// Shortens the path string.
        /// </summary>
        /// <param name="path">The path to shorten.</param>
        /// <param name="maxLength">The maximum length of the result string.</param>
        /// <returns>The modified string.</returns>
        string ShortenPathString(string path, int maxLength);

        /// <summary>
        /// Provides a string description of a remaining time.
        /// </summary>
        /// <param name="time">Time to convert in a string.</param>
        /// <returns>String description of a remaining time.</returns>
        string GetTimeRemainingString(TimeSpan time);

        /// <summary>
        /// Provides a formatted json string.
        /// </summary>
        /// <param name="str">Non-formatted json string.</param>
        /// <returns>Formatted json string.</returns>
        string GetFormattedJson(string str);
    }
}
