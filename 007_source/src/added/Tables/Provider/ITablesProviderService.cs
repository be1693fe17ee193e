// Missing from the first commit: written from 008's TablesProviderService (Service.cs) and 004's TablesProviderFactory.
// ITablesProvider carries only what its users call; they add members here as they need them.
using System;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Tables.Provider
{
    /// <summary>A storage's tables (namespaces) and their entities; members follow 004's AzureTablesProvider2.</summary>
    public interface ITablesProvider
    {
        /// <summary>The connection the provider serves (the tables window hands it on to its dialogs).</summary>
        IProject Project { get; }
        int IDKeyCount { get; }
        ITableEntity CreateNewEntity();
        string[] GetNamespaces();
        void CreateNamespace(string ns);
        void DeleteNamespace(string ns);
        ITableEntity[] GetEntities(string ns, string filter);
        ITableEntity GetEntity(string ns, ITableEntityID id);
        ITableEntity InsertEntity(string ns, ITableEntity entity);
        ITableEntity UpdateEntity(string ns, ITableEntity entity);
        void DeleteEntities(string ns, ITableEntityID[] ids, Action<int> progressHandler);
    }

    public interface ITablesProviderFactory
    {
        bool TryGetProvider(IProject project, out ITablesProvider provider);
    }

    /// <summary>Finds the tables provider for a connection.</summary>
    public interface ITablesProviderService
    {
        ITablesProvider GetProvider(IProject project);
    }
}
