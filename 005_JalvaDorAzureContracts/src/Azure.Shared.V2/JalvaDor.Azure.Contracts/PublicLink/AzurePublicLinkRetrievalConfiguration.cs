namespace JalvaDor.Azure.Contracts.PublicLink
{
    using JalvaDor.Contracts.Projects;

    /// <summary>
    /// Class AzurePublicLinkRetrievalConfiguration.
    /// </summary>
    public class AzurePublicLinkRetrievalConfiguration
    {
        /// <summary>
        /// The project
        /// </summary>
        private IProject project;

        /// <summary>
        /// The file system node identifier
        /// </summary>
        private string fileSystemNodeID;

        /// <summary>
        /// The mode
        /// </summary>
        private AzurePublicLinkRetrievalMode mode;

        /// <summary>
        /// The consider CDN
        /// </summary>
        private bool considerCdn;

        /// <summary>
        /// Initializes a new instance of the <see cref="AzurePublicLinkRetrievalConfiguration"/> class.
        /// </summary>
        public AzurePublicLinkRetrievalConfiguration()
        {
            this.Mode = AzurePublicLinkRetrievalMode.Auto;
        }

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        public IProject Project
        {
            get
            {
                return this.project;
            }

            set
            {
                this.project = value;
            }
        }

        /// <summary>
        /// Gets or sets the file system node identifier.
        /// </summary>
        /// <value>The file system node identifier.</value>
        public string FileSystemNodeID
        {
            get
            {
                return this.fileSystemNodeID;
            }

            set
            {
                this.fileSystemNodeID = value;
            }
        }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public AzurePublicLinkRetrievalMode Mode
        {
            get
            {
                return this.mode;
            }

            set
            {
                this.mode = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the CDN is considered.
        /// </summary>
        /// <value><c>true</c> if the CDN is considered; otherwise, <c>false</c>.</value>
        public bool ConsiderCdn
        {
            get
            {
                return this.considerCdn;
            }

            set
            {
                this.considerCdn = value;
            }
        }
    }
}
