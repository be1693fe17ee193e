namespace JalvaDor.Azure.Contracts.Connection
{
    /// <summary>
    /// A class representing the data required for a connection to an Azure account.
    /// </summary>
    public sealed class AzureConnectionData
    {
        // Fields.
        /// <summary>
        /// The account name.
        /// </summary>
        private string accountName;
        /// <summary>
        /// The account key.
        /// </summary>
        private string accountKey;
        /// <summary>
        /// A value indicating whether the connection is to the local development storage.
        /// </summary>
        private bool isDevelopmentStorage;
        /// <summary>
        /// A value indicating whether to use SSL.
        /// </summary>
        private bool useSsl;
        /// <summary>
        /// The custom blob endpoint.
        /// </summary>
        private string blobEndpoint;
        /// <summary>
        /// The custom cdn endpoint.
        /// </summary>
        private string cdnEndpoint;

        // ==============================================

        /// <summary>
        /// Gets or sets the account name.
        /// </summary>
        public string AccountName
        {
            get { return this.accountName; }
            set { this.accountName = value; }
        }

        /// <summary>
        /// Gets or sets the account key.
        /// </summary>
        public string AccountKey
        {
            get { return this.accountKey; }
            set { this.accountKey = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the connection is to the local development storage.
        /// </summary>
        public bool IsDevelopmentStorage
        {
            get { return this.isDevelopmentStorage; }
            set { this.isDevelopmentStorage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use SSL.
        /// </summary>
        public bool UseSsl
        {
            get { return this.useSsl; }
            set { this.useSsl = value; }
        }

        /// <summary>
        /// Gets or sets the blob endpoint.
        /// </summary>
        public string BlobEndpoint
        {
            get { return this.blobEndpoint; }
            set { this.blobEndpoint = value; }
        }

        /// <summary>
        /// Gets or sets the cdn endpoint.
        /// </summary>
        public string CdnEndpoint
        {
            get { return this.cdnEndpoint; }
            set { this.cdnEndpoint = value; }
        }
    }
}
