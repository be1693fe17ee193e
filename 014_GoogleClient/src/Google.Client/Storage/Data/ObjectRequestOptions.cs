namespace JalvaDor.Google.Client.Storage.Data
{
    using System;
    using RetryPolicies;
    using Util;

    /// <summary>
    /// Represents a set of options that may be specified for Blob operations.
    /// </summary>
    public sealed class ObjectRequestOptions : RequestOptions
    {

        /// <summary>
        /// Stores the retry policy.
        /// </summary>
        private IRetryPolicy retryPolicy;

        /// <summary>
        /// Stores the server timeout.
        /// </summary>
        private TimeSpan? serverTimeout;

        /// <summary>
        /// Stores the maximum execution time.
        /// </summary>
        private TimeSpan? maximumExecutionTime;

        /// <summary>
        /// Stores whether or not the MD5 should be calculated for each object and validated on the response.
        /// </summary>
        private bool? passObjectContentMD5;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectRequestOptions"/> class.
        /// </summary>
        public ObjectRequestOptions()
            : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectRequestOptions"/> class.
        /// </summary>
        /// <param name="other">The <see cref="ObjectRequestOptions"/> instance to populate from.</param>
        internal ObjectRequestOptions(ObjectRequestOptions other)
            : this()
        {
            if (other != null)
            {
                RetryPolicy = other.RetryPolicy;
                ServerTimeout = other.ServerTimeout;
                MaximumExecutionTime = other.MaximumExecutionTime;
                PassObjectContentMD5 = other.PassObjectContentMD5;
            }
        }

        /// <summary>
        /// Creates a copy of the given <see cref="ObjectRequestOptions"/> instance with the client's defaults applied.
        /// </summary>
        /// <returns>An <see cref="ObjectRequestOptions"/> object.</returns>
        internal static ObjectRequestOptions ApplyDefaults(ObjectRequestOptions input, GoogleStorageClient client)
        {
            var modifiedOptions = new ObjectRequestOptions(input);

            // Enforce defaults @client levels
            modifiedOptions.RetryPolicy = modifiedOptions.RetryPolicy ?? client.RetryPolicy;
            modifiedOptions.ServerTimeout = modifiedOptions.ServerTimeout ?? client.ServerTimeout;
            modifiedOptions.MaximumExecutionTime = modifiedOptions.MaximumExecutionTime ?? client.MaximumExecutionTime;

            modifiedOptions.PassObjectContentMD5 = modifiedOptions.PassObjectContentMD5 ?? true;

            return modifiedOptions;
        }

        /// <summary>
        /// Gets or sets the retry policy for the request.
        /// </summary>
        /// <value>An <see cref="IRetryPolicy"/> object that represents the retry policy delegate.</value>
        public IRetryPolicy RetryPolicy
        {
            get
            {
                return this.retryPolicy;
            }

            set
            {
                this.retryPolicy = value;
            }
        }

        /// <summary>
        /// Gets or sets the server timeout for the request.
        /// </summary>
        /// <value>The server timeout.</value>
        public TimeSpan? ServerTimeout
        {
            get
            {
                return this.serverTimeout;
            }

            set
            {
                this.serverTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum execution time across all potential retries.
        /// </summary>
        /// <value>The maximum execution time.</value>
        public TimeSpan? MaximumExecutionTime
        {
            get
            {
                return this.maximumExecutionTime;
            }

            set
            {
                this.maximumExecutionTime = value;
            }
        }

        /// <summary>
        /// Gets or sets attribute indicationg whether or not the MD5
        /// should be calculated for each object and validated on the response.
        /// </summary>
        /// <value>True to calculate and check MD5 for each object; otherwise false.</value>
        public bool? PassObjectContentMD5
        {
            get
            {
                return this.passObjectContentMD5;
            }

            set
            {
                this.passObjectContentMD5 = value;
            }
        }
    }
}
