/*
 * Hands public-link requests to the first IFilePublicLinkProvider that accepts the project and
 * path. Providers are resolved again on every call, so newly registered ones are picked up. Both
 * methods apply the same acceptance test.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.PublicLink;
using JalvaDor.Contracts.Projects;

namespace Services
{
    [Export(typeof(IFilePublicLinkService))]
    sealed class FilePublicLinkService : IFilePublicLinkService
    {
        [Import]
        IComponentCompositionService compositionService;

        public FilePublicLinkService()
        {
        }

        public bool CanGetPublicLink(IProject project, string path)
        {
            var providers = compositionService.ResolveAll<IFilePublicLinkProvider>();

            foreach (var provider in providers)
                if (provider.CanGetPublicLink(project, path))
                    return true;

            return false;
        }

        public Task<string> GetPublicLinkAsync(IProject project, string path, string argument, CancellationToken cancellationToken = default)
        {
            var providers = compositionService.ResolveAll<IFilePublicLinkProvider>();

            // The first accepting provider in ResolveAll order wins, and the rest are not asked.
            foreach (var provider in providers)
                if (provider.CanGetPublicLink(project, path))
                    return provider.GetPublicLinkAsync(project, path, argument, cancellationToken);

            // This is reached when no provider accepts, and checking CanGetPublicLink first avoids
            // it.
            throw new Exception();
        }
    }
}
