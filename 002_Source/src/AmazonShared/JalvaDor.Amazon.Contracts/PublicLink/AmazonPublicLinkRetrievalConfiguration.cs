using JalvaDor.Contracts.Projects;

namespace JalvaDor.Amazon.Contracts.PublicLink
{
    /// <summary>
    /// Represents amazon public link retrieval configuration.
    /// </summary>
    public class AmazonPublicLinkRetrievalConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public AmazonPublicLinkRetrievalConfiguration()
        {
            Mode = AmazonPublicLinkRetrievalMode.Auto;
        }
        
        /// <summary>
        /// Gets or sets the dialog's owner.
        /// </summary>
        public object DialogOwner
        {
            get
            {
                return dialogOwner;
            }
            set
            {
                dialogOwner = value;
            }
        }
        private object dialogOwner;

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
        /// Gets or sets the file system node id.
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

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        public AmazonPublicLinkRetrievalMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }
        private AmazonPublicLinkRetrievalMode mode;
    }
}
