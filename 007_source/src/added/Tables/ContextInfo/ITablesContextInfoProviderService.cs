// Missing from the first commit: written from 008's TablesProviderService (Service.cs) and 004's TablesProviderFactory.
// ITablesContextInfoProvider carries only what its users call; they add members here as they need them.
using System.Collections.Generic;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Tables.ContextInfo
{
    /// <summary>How a term is composed: the one (Singular) or the many (Plural).</summary>
    public enum TermCompositionFlags
    {
        None = 0,
        Singular = None,
        Subject = Singular,
        Plural = 1,
        Aggregate = Plural
    }

    /// <summary>Names, terms and rules of a storage's tables; members follow 004's AzureTablesProvider2.</summary>
    public interface ITablesContextInfoProvider
    {
        string ValidateNamespaceName(TablesNameValidationParameters parameters);
        string ValidateEntityKey(TablesNameValidationParameters parameters);
        string ValidateEntityPropertyName(TablesNameValidationParameters parameters);
        string GetNamespaceTerm(TermCompositionFlags flags);
        string GetEntityTerm(TermCompositionFlags flags);
        IEqualityComparer<string> NamespaceNameComparer { get; }
        IEqualityComparer<string> PropertyNameComparer { get; }
    }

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
