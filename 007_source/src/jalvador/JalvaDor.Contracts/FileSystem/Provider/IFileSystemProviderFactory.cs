using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.FileSystem.Provider
{
    /// <summary>
    /// The file system provider factory interface.
    /// </summary>
    public interface IFileSystemProviderFactory
    {
        /// <summary>
        /// Attempts to get the provider for a given project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="provider">The provider or null.</param>
        /// <returns>A value indicating immediate success or failure of the request. The provider may not be truly available until it initializes.</returns>
        bool TryGetProvider(IProject project, out IFileSystemProvider provider);
    }
}
