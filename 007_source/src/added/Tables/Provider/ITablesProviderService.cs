// Missing from the first commit: written from 008's TablesProviderService (Service.cs) and 004's TablesProviderFactory.
// ITablesProvider carries only what its users call; they add members here as they need them.
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Tables.Provider
{
    public interface ITablesProvider { }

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
