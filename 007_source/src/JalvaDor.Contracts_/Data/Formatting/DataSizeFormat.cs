namespace JalvaDor.Contracts.Data.Formatting
{
    /// <summary>
    /// Size format.
    /// </summary>
    public enum DataSizeFormat
    {
        /// <summary>
        /// Default format here and further when applicable.
        /// </summary>
        Default,
        /// <summary>
        /// Start count from KB, use 1000 multiplier.
        /// </summary>
        StartFromKB
    }
}
