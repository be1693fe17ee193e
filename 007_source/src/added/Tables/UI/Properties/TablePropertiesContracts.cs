// Missing from the first commit: the table-entity property editor contracts, written from their callers and
// implementers (008 TablePropertiesService, 006 TablePropertiesServiceProvider, 018 TablePropertyCache/TimestampPropertyCache).
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Tables.Provider;

namespace JalvaDor.Contracts.Tables.UI.Properties
{
    /// <summary>Shows the properties of table entities in the property editor.</summary>
    public interface ITablePropertiesService
    {
        void EditProperties(IProject project, IReadOnlyList<ITableEntityID> entityIDs, ITablePropertyCache cache = null, string title = null);
    }

    /// <summary>A storage's loader of entity properties.</summary>
    public interface ITablePropertiesServiceProvider
    {
        Task<PropertyEditorLoadingResult> LoadProperties(IReadOnlyList<ITableEntityID> entityIDs, ITablePropertyCache cache, string cachePropertyReloadReason, CancellationToken cancellationToken);
    }

    public interface ITablePropertiesServiceProviderFactory
    {
        bool TryGetProvider(IProject project, out ITablePropertiesServiceProvider provider);
    }

    /// <summary>Property values the table view already holds, so the editor need not load them again.</summary>
    public interface ITablePropertyCache
    {
        string[] CachedPropertyNames { get; }
        ITableEntityPropertyCache GetEntityCache(ITableEntityID entityID);
    }

    public interface ITableEntityPropertyCache
    {
        object this[string propertyName] { get; }
    }
}
