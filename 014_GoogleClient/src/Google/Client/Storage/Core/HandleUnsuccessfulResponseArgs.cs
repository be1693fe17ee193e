namespace JalvaDor.Google.Client.Storage.Core
{
    /// <summary>
    /// Provide the information that the receiver needs to let it handle an unsuccessful result returned by the storage service.
    /// </summary>
    public class HandleUnsuccessfulResponseArgs
    {
        /// <summary>
        /// Collection of statistics that represents one request (always a single try) to the storage service.
        /// </summary>
        private RequestResult requestResult;

        /// <summary>
        /// The index of the current failed request, starting at 1.
        /// </summary>
        private int currentFailedTry;

        /// <summary>
        /// The maximum number of request attempts. If this value is 1, there is no retry.
        /// </summary>
        private int totalTries;

        /// <summary>
        /// Initializes a new instance of the <see cref="HandleUnsuccessfulResponseArgs"/> class.
        /// </summary>
        public HandleUnsuccessfulResponseArgs()
        {
        }

        /// <summary>
        /// Gets or sets statistics that represents one request (always a single try) to the storage service.
        /// </summary>
        /// <value>Collection of statistics that represents one request (always a single try) to the storage service.</value>
        public RequestResult RequestResult
        {
            get
            {
                return this.requestResult;
            }

            set
            {
                this.requestResult = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the current failed request, starting at 1.
        /// </summary>
        /// <value>The index of the current failed request, starting at 1.</value>
        public int CurrentFailedTry
        {
            get
            {
                return this.currentFailedTry;
            }

            set
            {
                this.currentFailedTry = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of request attempts. If this value is 1, there is no retry.
        /// </summary>
        /// <value>The maximum number of request attempts. If this value is 1, there is no retry.</value>
        public int TotalTries
        {
            get
            {
                return this.totalTries;
            }

            set
            {
                this.totalTries = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether retry is supported or not at the current state.
        /// </summary>
        /// <value>A value indicating whether retry is supported or not at the current state.</value>
        public bool SupportsRetry
        {
            get { return this.TotalTries - this.CurrentFailedTry > 0; }
        }
    }
}
