// Missing from the first commit: written from its callers (an operation tried again as its retry policy says).
using System;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Framework.IO.RetryPolicies;

namespace JalvaDor.Framework.IO
{
    /// <summary>Runs an operation, trying it again while the retry policy allows.</summary>
    public static class RetriableAction
    {
        public static async Task DoAsync(Func<Task> action, IRetryPolicy retryPolicy, CancellationToken cancellationToken = default(CancellationToken))
        {
            await DoAsync(async () => { await action().ConfigureAwait(false); return true; }, retryPolicy, cancellationToken).ConfigureAwait(false);
        }

        public static async Task<T> DoAsync<T>(Func<Task<T>> action, IRetryPolicy retryPolicy, CancellationToken cancellationToken = default(CancellationToken))
        {
            for (int retryCount = 0; ; retryCount++)
            {
                var delay = TimeSpan.Zero;
                try
                {
                    return await action().ConfigureAwait(false);
                }
                catch (Exception e) when (!(e is OperationCanceledException) && retryPolicy != null && retryPolicy.ShouldRetry(retryCount, e, out delay))
                {
                }
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
