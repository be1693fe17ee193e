using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.FileSystem.UI.Properties
{
    /// <summary>
    /// The file system properties service provider factory interface.
    /// </summary>
    public interface IFileSystemPropertiesServiceProviderFactory
    {
        /// <summary>
        /// Attempts to get the provider for a given project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="provider">The provider or null.</param>
        /// <returns>A value indicating immediate success or failure of the request. The provider may not be truly available until it initializes.</returns>
        bool TryGetProvider(IProject project, out IFileSystemPropertiesServiceProvider provider);
    }
}
