using System.Threading.Tasks;
using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Azure.Contracts.Connection
{
    /// <summary>
    /// A service for managing connections to Azure accounts.
    /// </summary>
    public interface IAzureConnectionService
        : IConnectionService
    {
        /// <summary>
        /// Gets a value indicating whether a project has a valid Azure connection.
        /// </summary>
        /// <param name="project">The project being used.</param>
        /// <returns>A value indicating whether the project has a valid Azure connection.</returns>
        bool IsProjectValid(IProject project);

        /// <summary>
        /// Gets the connection data of a project or null if the project has an invalid Azure Connection.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The connection data.</returns>
        AzureConnectionData GetConnectionData(IProject project);

        /// <summary>
        /// Makes a valid Azure connection string from given connection data.
        /// </summary>
        /// <param name="data">The connection data to make connection string from.</param>
        /// <returns>The connection string.</returns>
        string MakeConnectionString(AzureConnectionData data);

        /// <summary>
        /// Validates a given cdn endpoint.
        /// </summary>
        /// <param name="cdnEndpoint">The cdn endpoint to validate..</param>
        /// <returns>The cdn endpoint if it is valid or null if it is invalid.</returns>
        string ValidateCdnEndpoint(string cdnEndpoint);

        /// <summary>
        /// Gets the connection data of a development account.
        /// </summary>
        /// <returns>The connection data of a development account.</returns>
        AzureConnectionData GetDevelopmentAccountData();

        /// <summary>
        /// Determines whether a connection string references a blob storage.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>True if the connection string references a blob storage, false if otherwise.</returns>
        /// <remarks>
        /// Returns null if something is wrong with the connection (e.g. no connection).
        /// </remarks>
        Task<bool?> IsBlobStorageConnection(string connectionString);
    }
}
