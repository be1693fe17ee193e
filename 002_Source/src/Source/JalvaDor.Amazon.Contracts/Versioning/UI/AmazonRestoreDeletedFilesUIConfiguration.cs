using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.Versioning.UI
{
    /// <summary>
    /// Represents amazon Restore Deleted Files UI configuration.
    /// </summary>
    public class AmazonRestoreDeletedFilesUIConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public AmazonRestoreDeletedFilesUIConfiguration()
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
