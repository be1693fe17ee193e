namespace JalvaDor.Contracts.Data.Properties
{
    /// <summary>
    /// Property store type.
    /// </summary>
    public enum PropertyStoreType
    {
        /// <summary>
        /// The XML.
        /// </summary>
        Xml = 0,

        /// <summary>
        /// The binary.
        /// </summary>
        Binary = 1
    }
}
