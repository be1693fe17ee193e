// Missing from the first commit: written from its callers (a fixed delay between a bounded number of tries).
using System;

namespace JalvaDor.Framework.IO.RetryPolicies
{
    /// <summary>Retries after the same delay each time, up to a number of attempts.</summary>
    public sealed class LinearRetry : IRetryPolicy
    {
        private readonly TimeSpan deltaBackoff;
        private readonly int maxAttempts;

        public LinearRetry(TimeSpan deltaBackoff, int maxAttempts)
        {
            this.deltaBackoff = deltaBackoff;
            this.maxAttempts = maxAttempts;
        }

        public Func<Exception, bool> GetIsRetriableException { get; set; }

        public bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan retryInterval)
        {
            retryInterval = deltaBackoff;
            if (GetIsRetriableException != null && !GetIsRetriableException(lastException))
                return false;
            return retryCount < maxAttempts;
        }
    }
}
