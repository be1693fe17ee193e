using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents a service for providing amazon file system.
    /// </summary>
    public interface IAmazonFileSystemService
    {
        /// <summary>
        /// Retrieves a file system provider.
        /// </summary>
        /// <param name="project">Project.</param>
        IAmazonFileSystemProvider GetProvider(IProject project);

        /// <summary>
        /// Retrieves file system context info provider.
        /// </summary>
        /// <param name="project">Project.</param>
        IFileSystemContextInfoProvider GetContextInfoProvider(IProject project);
    }
}
