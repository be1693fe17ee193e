namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    public enum IDComparisonType
    {
        /// <summary>
        /// Use the default behavior.
        /// </summary>
        Default,

        /// <summary>
        /// Normalized comparison.
        /// </summary>
        Normalized
    }
}
