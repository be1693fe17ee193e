using System.Collections.Generic;

namespace JalvaDor.Contracts.Cloud.Provider
{
    /// <summary>
    /// Provides a way to export and import cloud connections.
    /// </summary>
    public interface ICloudConnectionImportService
    {
        /// <summary>
        /// Gets all import providers.
        /// </summary>
        IEnumerable<ICloudConnectionImportProvider> Providers { get; }
    }
}
