using JalvaDor.Google.Client.Storage.Core;
using JalvaDor.Google.Client.Storage.RetryPolicies;
using System;

namespace JalvaDor.Google.Client.Storage.Data
{
    /// <summary>
    /// Represents a set of timeout and retry policy options that may be specified for a bucket operation.
    /// </summary>
    public sealed class BucketRequestOptions : RequestOptions
    {
        /// <summary>
        /// Gets or sets the retry policy.
        /// </summary>
        private IRetryPolicy retryPolicy;

        /// <summary>
        /// Gets or sets the server timeout for a request.
        /// </summary>
        private TimeSpan? serverTimeout;

        /// <summary>
        /// Gets or sets the maximum execution time across all potential retries for a request.
        /// </summary>
        private TimeSpan? maximumExecutionTime;

        /// <summary>
        /// Gets or sets a value indicating whether content is transactionally MD5 validated for large object upload operations.
        /// </summary>
        /// <value>A value indicating whether content is transactionally MD5 validated for large object upload operations.</value>
        /// <remarks>If this value is set, <see cref="DisableContentMD5Validation"/> must be set to false.</remarks>
        private bool? useTransactionalMD5;

        /// <summary>
        /// Gets or sets a value indicating whether an MD5 hash will be stored for uploaded blob content.
        /// </summary>
        /// <value>A value indicating whether an MD5 hash will be stored for uploaded blob content.</value>
        /// <remarks>If this value is set, <see cref="DisableContentMD5Validation"/> must be set to false.</remarks>
        private bool? storeBlobContentMD5;

        /// <summary>
        /// Gets or sets a value indicating whether content MD5 is disabled.
        /// </summary>
        /// <value>A value indicating whether content MD5 is disabled.</value>
        /// <remarks>If this value is set, <see cref="UseTransactionalMD5"/> and <see cref="StoreBlobContentMD5"/> must be set to false.</remarks>
        private bool? disableContentMD5Validation;

        /// <summary>
        /// Initializes a new instance of the <see cref="BucketRequestOptions"/> class.
        /// </summary>
        public BucketRequestOptions()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BucketRequestOptions"/> class.
        /// </summary>
        /// <param name="other">The other options.</param>
        internal BucketRequestOptions(BucketRequestOptions other)
            : this()
        {
            if (other != null)
            {
                this.RetryPolicy = other.RetryPolicy;
                this.ServerTimeout = other.ServerTimeout;
                this.MaximumExecutionTime = other.MaximumExecutionTime;
                this.UseTransactionalMD5 = other.UseTransactionalMD5;
                this.StoreBlobContentMD5 = other.StoreBlobContentMD5;
                this.DisableContentMD5Validation = other.DisableContentMD5Validation;
            }
        }

        /// <summary>
        /// Applies the defaults to the options.
        /// </summary>
        /// <param name="modifiedOptions">The <see cref="BucketRequestOptions"/> instance describing user specified or defaulted options.</param>
        /// <param name="blobClient">The <see cref="GoogleStorageClient"/> object that represents the storage service endpoint.</param>
        /// <returns>A <see cref="BucketRequestOptions"/> object.</returns>
        internal static BucketRequestOptions ApplyClientDefaults(BucketRequestOptions modifiedOptions, GoogleStorageClient blobClient)
        {
            BucketRequestOptions result = new BucketRequestOptions(modifiedOptions);
            result.RetryPolicy = result.RetryPolicy ?? blobClient.RetryPolicy;
            result.ServerTimeout = result.ServerTimeout ?? blobClient.ServerTimeout;
            result.MaximumExecutionTime = result.MaximumExecutionTime ?? blobClient.MaximumExecutionTime;
            result.DisableContentMD5Validation = result.DisableContentMD5Validation ?? false;
            result.StoreBlobContentMD5 = result.StoreBlobContentMD5 ?? true;
            result.UseTransactionalMD5 = result.UseTransactionalMD5 ?? false;
            return result;
        }

        /// <summary>
        /// Gets or sets the retry policy.
        /// </summary>
        /// <value>The retry policy.</value>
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
        /// Gets or sets the server timeout for a request.
        /// </summary>
        /// <value>The server timeout for a request.</value>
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
        /// Gets or sets the maximum execution time across all potential retries for a request.
        /// </summary>
        /// <value>The maximum execution time across all potential retries for a request.</value>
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
        /// Gets or sets a value indicating whether content is transactionally MD5 validated for large object upload operations.
        /// </summary>
        /// <value><c>true</c> if MD5 hashes should be validated on uploads; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// If this value is set, <see cref="DisableContentMD5Validation"/> must be set to <c>false</c>.
        /// </remarks>
        public bool? UseTransactionalMD5
        {
            get
            {
                return this.useTransactionalMD5;
            }

            set
            {
                this.useTransactionalMD5 = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an MD5 hash will be stored for uploaded blob content.
        /// </summary>
        /// <value><c>true</c> if hashes are stored for blob content; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// If this value is set, <see cref="DisableContentMD5Validation"/> must be set to <c>false</c>.
        /// </remarks>
        public bool? StoreBlobContentMD5
        {
            get
            {
                return this.storeBlobContentMD5;
            }

            set
            {
                this.storeBlobContentMD5 = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether content MD5 is disabled.
        /// </summary>
        /// <value><c>true</c> if content MD5 is disabled; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// If this value is set, <see cref="UseTransactionalMD5"/> and <see cref="StoreBlobContentMD5"/> must be set to <c>false</c>.
        /// </remarks>
        public bool? DisableContentMD5Validation
        {
            get
            {
                return this.disableContentMD5Validation;
            }

            set
            {
                this.disableContentMD5Validation = value;
            }
        }
    }
}
