using JalvaDor.Contracts.Projects;

namespace JalvaDor.Azure.Contracts.FilesCommon.PublicLink
{
    /// <summary>
    /// Represents options for retrieving a public link.
    /// </summary>
    public class AzurePublicLinkRetrievalConfiguration
    {
        /// <summary>
        /// The project.
        /// </summary>
        private IProject project;
        /// <summary>
        /// The service name.
        /// </summary>
        private string serviceName;
        /// <summary>
        /// The file system node ID.
        /// </summary>
        private string fileSystemNodeID;
        /// <summary>
        /// The public link retrieval mode.
        /// </summary>
        private AzurePublicLinkRetrievalMode mode;
        /// <summary>
        /// A value indicating whether to consider cdn.
        /// </summary>
        private bool considerCdn;

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        public IProject Project
        {
            get { return this.project; }
            set { this.project = value; }
        }

        /// <summary>
        /// Gets or sets the service name.
        /// </summary>
        public string ServiceName
        {
            get { return this.serviceName; }
            set { this.serviceName = value; }
        }

        /// <summary>
        /// Gets or sets the file system node ID.
        /// </summary>
        public string FileSystemNodeID
        {
            get { return this.fileSystemNodeID; }
            set { this.fileSystemNodeID = value; }
        }
        
        /// <summary>
        /// Gets or sets the public link retrieval mode.
        /// </summary>
        public AzurePublicLinkRetrievalMode Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether to consider the cdn endpoint
        /// when attempting to get a public link.
        /// </summary>
        public bool ConsiderCdn
        {
            get { return this.considerCdn; }
            set { this.considerCdn = value; }
        }
    }
}
