/*
 * Turns an event-based preparation agent into an awaitable call. It starts the agent, waits for
 * its Stopped event, and turns the stop arguments into a result, a cancellation or a rethrown
 * error.
 */
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public static class FileBulkOperationAgentExtensions
    {
        public static async Task<FileBulkOperationParameters> RunBulkOperationAgentAsync(this IFileBulkOperationPreparationAgent agent, CancellationToken cancellationToken = default)
        {
            var tcs = new TaskCompletionSource<FileBulkOperationPreparationStopEventArgs>();

            // Checked before subscribing, so an already-cancelled token throws without starting
            // the agent.
            cancellationToken.ThrowIfCancellationRequested();

            // Attached before Start so a Stopped raised during Start is not missed; TrySetResult
            // ignores any later Stopped.
            agent.Stopped += (s, e) => tcs.TrySetResult(e);

            agent.Start();

            // Cancellation only asks the agent to stop; the await below still waits for the agent
            // to raise Stopped.
            cancellationToken.Register(() =>
            {
                // Send a soft cancellation request to the agent
                agent.Cancel();
            });

            var result = await tcs.Task.ConfigureAwait(false);
            {
                // Checked before the error, so a cancelled stop that also carries an exception
                // ends as OperationCanceledException.
                if (result.IsCancelled)
                    throw new System.OperationCanceledException();

                if (result.ErrorException != null)
                    throw result.ErrorException;

                return result.Result;
            }
        }
    }
}
