/*
 * Finds the file-system UI support provider for a project by asking each resolved factory. The
 * answer is remembered per project in a dictionary, guarded by a lock on the service instance.
 * Factories are queried outside the lock, so a slow factory doesn't hold up other lookups.
 */
namespace Services
{
    using JalvaDor.Contracts.ComponentModel.Composition;
    using JalvaDor.Contracts.Files.FileSystem.UI.Support;
    using JalvaDor.Contracts.Projects;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Provides lookup for instances of <see cref="IFileSystemUISupportProvider"/>.
    /// </summary>
    [Export(typeof(IFileSystemUISupportService))]
    internal sealed class FileSystemUISupportService : IFileSystemUISupportService
    {
        #region identity

        [Import]
        private IComponentCompositionService _compositionService;

        /// <summary>
        /// Keyed by IProject using its default equality. Only successful lookups are stored, so a
        /// project with no provider is offered to the factories again on every call.
        /// </summary>
        private Dictionary<IProject, IFileSystemUISupportProvider> _providerCache = new Dictionary<IProject, IFileSystemUISupportProvider>();

        #endregion

        #region interfaces

        #region IFileSystemUISupportService

        public IFileSystemUISupportProvider GetProvider(IProject project)
        {
            lock (this)
            {
                if (_providerCache.TryGetValue(project, out var provider))
                    return provider;
            }

            var factories = _compositionService.ResolveAll<IFileSystemUISupportProviderFactory>();
            foreach (var factory in factories)
            {
                if (factory.TryGetProvider(project, out var provider))
                {
                    lock (this)
                    {
                        // Another thread may have stored a provider for the same project while the
                        // factories ran. Returning that cached one keeps callers on one provider
                        // per project and stops Add from throwing on a duplicate key.
                        if (_providerCache.TryGetValue(project, out var cached))
                            return cached;
                        _providerCache.Add(project, provider);
                    }

                    return provider;
                }
            }

            // Null means no factory claimed the project.
            return null;
        }

        #endregion

        #endregion
    }
}
