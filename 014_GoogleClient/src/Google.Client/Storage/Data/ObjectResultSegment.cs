namespace JalvaDor.Google.Client.Storage.Data
{
    using System.Collections.Generic;
    using Util;

    /// <summary>
    /// Represents a portion of the list of results when the listing operation returns too many
    /// results to return in a single response.
    /// </summary>
    public sealed class ObjectResultSegment
    {
        /// <summary>
        /// Stores the results.
        /// </summary>
        private IEnumerable<ICloudItem> results;

        /// <summary>
        /// Stores the continuation token.
        /// </summary>
        private ObjectContinuationToken continuationToken;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectResultSegment"/> class.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="continuationToken">The continuation token.</param>
        internal ObjectResultSegment(IEnumerable<ICloudItem> results, ObjectContinuationToken continuationToken)
        {
            this.BindResults(results);
            this.BindContinuationToken(continuationToken);
        }

        /// <summary>
        /// Gets a collection of results.
        /// </summary>
        public IEnumerable<ICloudItem> Results
        {
            get
            {
                return this.results;
            }
        }

        /// <summary>
        /// Sets the Results.
        /// </summary>
        /// <param name="newResults">The results.</param>
        private void BindResults(IEnumerable<ICloudItem> newResults)
        {
            this.results = newResults;
        }

        /// <summary>
        /// Gets the continuation token to use in requesting the next set of results.
        /// </summary>
        public ObjectContinuationToken ContinuationToken
        {
            get
            {
                return this.continuationToken;
            }
        }

        /// <summary>
        /// Sets the ContinuationToken.
        /// </summary>
        /// <param name="newToken">The token.</param>
        private void BindContinuationToken(ObjectContinuationToken newToken)
        {
            this.continuationToken = newToken;
        }
    }
}
