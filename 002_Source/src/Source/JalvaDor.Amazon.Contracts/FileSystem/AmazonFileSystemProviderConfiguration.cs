using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.FileSystem
{
    /// <summary>
    /// Represents amazon file system provider configuration.
    /// </summary>
    public class AmazonFileSystemProviderConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public AmazonFileSystemProviderConfiguration()
        {
        }


        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        public IProject Project
        {
            get
            {
                return project;
            }
            set
            {
                project = value;
            }
        }
        private IProject project;
    }
}
