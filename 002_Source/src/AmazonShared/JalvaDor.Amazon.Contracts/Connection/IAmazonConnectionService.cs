using JalvaDor.Contracts.Cloud.Connection;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.Connection
{
    /// <summary>
    /// Represents amazon connection service.
    /// </summary>
    public interface IAmazonConnectionService : IConnectionService
    {
        /// <summary>
        /// Determines whether the project has valid connection information.
        /// </summary>
        /// <param name="project">Project.</param>
        bool IsProjectValid(IProject project);

        /// <summary>
        /// Retrieves connection data for the project.
        /// </summary>
        /// <param name="project">Project.</param>
        AmazonConnectionData GetConnectionData(IProject project);

        /// <summary>
        /// Makes a connection string based on a specified connection data.
        /// </summary>
        /// <param name="data">Connection data.</param>
        string MakeConnectionString(AmazonConnectionData data);
    }
}
