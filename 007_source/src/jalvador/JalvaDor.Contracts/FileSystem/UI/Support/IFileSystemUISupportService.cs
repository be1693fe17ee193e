using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.FileSystem.UI.Support
{
    /// <summary>
    /// Provides support for file system UI.
    /// </summary>
    public interface IFileSystemUISupportService
    {
        /// <summary>
        /// Gets a provider for a project and initializes it if needed.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The provider or null.</returns>
        IFileSystemUISupportProvider GetProvider(IProject project);
    }
}
