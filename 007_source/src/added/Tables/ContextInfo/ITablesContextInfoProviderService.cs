// Missing from the first commit: written from 008's TablesProviderService (Service.cs) and 004's TablesProviderFactory.
// ITablesContextInfoProvider carries only what its users call; they add members here as they need them.
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Tables.ContextInfo
{
    public interface ITablesContextInfoProvider { }

    public interface ITablesContextInfoProviderFactory
    {
        bool TryGetProvider(IProject project, out ITablesContextInfoProvider provider);
    }

    /// <summary>Finds the tables context information (terms, names) for a connection.</summary>
    public interface ITablesContextInfoProviderService
    {
        ITablesContextInfoProvider GetProvider(IProject project);
    }
}
