using System.Collections.Generic;

namespace JalvaDor.Google.Client.Storage.Data
{
    /// <summary>
    /// Represents a segment of a list result of buckets.
    /// </summary>
    public sealed class BucketResultSegment
    {
        /// <summary>
        /// Stores the returned buckets.
        /// </summary>
        private IEnumerable<CloudBucket> results;

        /// <summary>
        /// Stores the <see cref="ObjectContinuationToken"/> token.
        /// </summary>
        private ObjectContinuationToken continuationToken;

        /// <summary>
        /// Initializes a new instance of the <see cref="BucketResultSegment"/> class.
        /// </summary>
        /// <param name="results">An enumerable of <see cref="CloudBucket"/>s.</param>
        /// <param name="continuationToken">The continuation token for the results.</param>
        internal BucketResultSegment(IEnumerable<CloudBucket> results, ObjectContinuationToken continuationToken)
        {
            this.Results = results;
            this.ContinuationToken = continuationToken;
        }

        /// <summary>
        /// Gets the buckets returned.
        /// </summary>
        /// <value>An enumerable of <see cref="CloudBucket"/>s.</value>
        public IEnumerable<CloudBucket> Results
        {
            get { return this.results; }
            private set { this.results = value; }
        }

        /// <summary>
        /// Gets the continuation token used to return the next result segment.
        /// </summary>
        /// <value>An <see cref="ObjectContinuationToken"/> object.</value>
        public ObjectContinuationToken ContinuationToken
        {
            get { return this.continuationToken; }
            private set { this.continuationToken = value; }
        }
    }
}
