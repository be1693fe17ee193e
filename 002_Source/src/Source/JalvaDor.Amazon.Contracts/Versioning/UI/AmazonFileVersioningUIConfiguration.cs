using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.Versioning.UI
{
    /// <summary>
    /// Represents amazon file versioning UI configuration.
    /// </summary>
    public class AmazonFileVersioningUIConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public AmazonFileVersioningUIConfiguration()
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

        /// <summary>
        /// Gets or sets the amazon file system node id.
        /// </summary>
        public string FileSystemNodeID
        {
            get
            {
                return fileSystemNodeID;
            }
            set
            {
                fileSystemNodeID = value;
            }
        }
        private string fileSystemNodeID;
    }
}
