using System;

namespace JalvaDor.Azure.Contracts.Shares.FileSystem
{
    /// <summary>
    /// Describes the properties of a file system node that are specific for the Azure Shares implementation of file system.
    /// </summary>
    [Flags]
    public enum AzureShareFileSystemNodeProperties
        : long // NOTE: Must not be a very long enum due to requiring cloning!
    {
        /// <summary>
        /// No properties.
        /// </summary>
        None = 0,
    }
}
