using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Tables;

namespace JalvaDor.Azure.Contracts.Tables
{
    /// <summary>
    /// Defines a service for managing Azure Table storage.
    /// </summary>
    public interface IAzureTablesService
    {
        /// <summary>
        /// Gets an Azure tables provider for a given project.
        /// </summary>
        /// <param name="project">The project for which to retrieve a provider.</param>
        /// <returns>An Azure tables provider if the project has a valid Azure connection, null otherwise.</returns>
        IAzureTablesProvider GetProvider(IProject project);
    }
}
