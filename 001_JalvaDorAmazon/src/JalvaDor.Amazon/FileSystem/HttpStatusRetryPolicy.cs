using System;
using System.Net;
using JalvaDor.Framework.IO.RetryPolicies;

internal sealed class HttpStatusRetryPolicy: IRetryPolicy
{
  private readonly IRetryPolicy retryPolicy;
  private Func< Exception, bool > isRetriableException;

  /// <summary>
  /// Initializes a new instance of the <see cref="HttpStatusRetryPolicy"/> class.
  /// </summary>
  /// <param name="retryPolicy">The retry policy.</param>
  public HttpStatusRetryPolicy( IRetryPolicy retryPolicy )
  {
    if( retryPolicy == null )
    {
      throw new ArgumentNullException( AnnotationKeyLookup.bgn( -206519941 ) );
    }

    this.retryPolicy = retryPolicy;
  }

  public Func< Exception, bool > GetIsRetriableException
  {
    get { return this.isRetriableException; }
    set { this.isRetriableException = value; }
  }

  /// <summary>
  /// Determines whether an operation should be retried.
  /// </summary>
  /// <param name="currentRetryCount">The current retry attempt count.</param>
  /// <param name="lastException">The exception that caused the operation to fail.</param>
  /// <param name="retryInterval">The delay duration until the next retry.</param>
  /// <returns>true if the operation should be executed again; otherwise, false.</returns>
  public bool ShouldRetry( int currentRetryCount, Exception lastException, out TimeSpan retryInterval )
  {
    retryInterval = TimeSpan.Zero;

    // The S3 client reports the status in its own exception, not in a WebException's response.
    var status = ( ( lastException as WebException )?.Response as HttpWebResponse )?.StatusCode ?? ( lastException as Amazon.Runtime.AmazonServiceException )?.StatusCode;
    if( status != null )
    {
      // Don't retry client errors
      // http://en.wikipedia.org/wiki/List_of_HTTP_status_codes
      // http://stackoverflow.com/questions/6182445/is-the-list-of-transient-exceptions-for-sqlazure-databases-available
      var statusCode = ( int ) status.Value;
      if( statusCode >= 300 && statusCode < 500 && statusCode != 408 || statusCode == 501 || statusCode == 505 )
      {
        return false;
      }
    }

    return this.retryPolicy.ShouldRetry( currentRetryCount, lastException, out retryInterval );
  }
}
