using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Azure.Contracts.FilesCommon.Cors
{
    /// <summary>
    /// A service for managing cors.
    /// </summary>
    public interface IAzureCorsService
    {
        /// <summary>
        /// Gets the cors.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="serviceName">The service name.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task with cors.</returns>
        Task<CorsConfiguration> GetCorsAsync(IProject project, string serviceName, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Sets cors.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="serviceName">The service name.</param>
        /// <param name="cors">The cors.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task.</returns>
        Task SetCorsAsync(IProject project, string serviceName, CorsConfiguration cors, CancellationToken cancellationToken = default(CancellationToken));
    }
}
