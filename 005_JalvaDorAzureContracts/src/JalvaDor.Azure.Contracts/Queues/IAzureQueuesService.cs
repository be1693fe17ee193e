using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Queues;

namespace JalvaDor.Azure.Contracts.Queues
{
    /// <summary>
    /// Defines a service for managing Azure Queue storage.
    /// </summary>
    public interface IAzureQueuesService
    {
        /// <summary>
        /// Gets an Azure queues provider for a given project.
        /// </summary>
        /// <param name="project">The project for which to retrieve a provider.</param>
        /// <returns>An Azure queues provider if the project has a valid Azure connection, null otherwise.</returns>
        IAzureQueuesProvider GetProvider(IProject project);
    }
}
