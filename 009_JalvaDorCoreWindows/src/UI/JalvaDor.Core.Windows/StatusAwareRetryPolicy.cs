using System;
using System.Net;
using JalvaDor.Framework.IO.RetryPolicies;

/// <summary>
/// Wraps a retry policy and refuses to retry on HTTP responses that indicate a permanent failure.
/// </summary>
internal sealed class StatusAwareRetryPolicy : IRetryPolicy
{
    private readonly IRetryPolicy _innerPolicy;
    private Func<Exception, bool> _getIsRetriableException;

    public StatusAwareRetryPolicy(IRetryPolicy innerPolicy)
    {
        if (innerPolicy == null)
        {
            throw new ArgumentNullException(StringResolver.GetString(-1741633157));
        }

        _innerPolicy = innerPolicy;
    }

    public Func<Exception, bool> GetIsRetriableException
    {
        get
        {
            return _getIsRetriableException;
        }

        set
        {
            _getIsRetriableException = value;
        }
    }

    public bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan retryInterval)
    {
        retryInterval = TimeSpan.Zero;

        var response = (lastException as WebException)?.Response as HttpWebResponse;
        if (response != null)
        {
            int statusCode = (int)response.StatusCode;

            // Redirects, client errors other than request timeout, and unsupported features are not transient.
            if (statusCode >= 300 && statusCode < 500 && statusCode != 408 || statusCode == 501 || statusCode == 505)
            {
                return false;
            }
        }

        return _innerPolicy.ShouldRetry(retryCount, lastException, out retryInterval);
    }
}
