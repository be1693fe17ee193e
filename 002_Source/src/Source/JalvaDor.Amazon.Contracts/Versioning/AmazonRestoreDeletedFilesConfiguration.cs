using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.Versioning
{
    /// <summary>
    /// Represents amazon Restore Deleted Files Configuration.
    /// </summary>
    public class AmazonRestoreDeletedFilesConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public AmazonRestoreDeletedFilesConfiguration()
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
        /// Gets or sets the file nodes that was deleted.
        /// </summary>
        public string[] FileSystemNodeIDs
        {
            get
            {
                return fileSystemNodeIDs;
            }
            set
            {
                fileSystemNodeIDs = value;
            }
        }
        private string[] fileSystemNodeIDs;
    }
}
