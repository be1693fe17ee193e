/*
 * Reports whether public links are available for a project and service, and asynchronously gets
 * the link string for one file node.
 */
using JalvaDor.Contracts.Projects;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Files.PublicLink
{
    public interface IFilePublicLinkProvider
    {
		bool CanGetPublicLink(IProject project, string serviceName);
		Task<string> GetPublicLinkAsync(IProject project, string serviceName, string fileNodeID, CancellationToken cancellationToken = default);
	}
}
