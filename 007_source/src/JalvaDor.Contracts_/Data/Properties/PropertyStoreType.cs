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
        Binary = 1,

        /// <summary>Binary, kept for the current user.</summary>
        User = 2,

        /// <summary>Binary, kept on this machine only.</summary>
        Local = 3,

        /// <summary>Binary, shared by the runtime parts.</summary>
        SharedRuntime = 4
    }
}
