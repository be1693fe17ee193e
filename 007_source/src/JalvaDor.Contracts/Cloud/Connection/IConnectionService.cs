using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Cloud.Connection
{
    /// <summary>
    /// Provides basic operations on a cloud connection.
    /// </summary>
    public interface IConnectionService
    {
        /// <summary>
        /// Tests the connection for readiness to perform the cloud operations.
        /// </summary>
        /// <param name="project">The project whose connection should be tested.</param>
        void Test(IProject project);
    }
}
