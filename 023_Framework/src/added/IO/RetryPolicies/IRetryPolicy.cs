// Missing from the first commit: written from its implementers (the HTTP status retry policies of 001, 009, 010 and 013).
using System;

namespace JalvaDor.Framework.IO.RetryPolicies
{
    /// <summary>Decides whether a failed I/O operation is tried again, and after what delay.</summary>
    public interface IRetryPolicy
    {
        /// <summary>Tells which exceptions are transient.</summary>
        Func<Exception, bool> GetIsRetriableException { get; set; }

        bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan retryInterval);
    }
}
