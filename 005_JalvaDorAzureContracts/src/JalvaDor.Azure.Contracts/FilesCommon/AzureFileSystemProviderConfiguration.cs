using JalvaDor.Contracts.Projects;

namespace JalvaDor.Azure.Contracts.FilesCommon
{
    /// <summary>
    /// Represents options for providing a file system service for a specific project.
    /// </summary>
    public class AzureFileSystemProviderConfiguration
    {
        /// <summary>
        /// The project.
        /// </summary>
        private IProject project;

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        public IProject Project
        {
            get { return this.project; }
            set { this.project = value; }
        }
    }
}
