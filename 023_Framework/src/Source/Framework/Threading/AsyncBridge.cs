/*
 * Runs an asynchronous delegate to completion on the calling thread by installing a private
 * synchronization context, posting a wrapper around the delegate to it, and entering that
 * context's message loop. Awaits inside the delegate capture this context, so their continuations
 * are posted back into the same queue. The wrapper stores any exception in InnerException and
 * calls EndMessageLoop in its finally block, so the loop is told to stop whether the task succeeds
 * or fails. The previous context is put back once BeginMessageLoop returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Framework.Threading
{
    // https://msdn.microsoft.com/en-us/magazine/dn818493.aspx
    public static partial class AsyncBridge
    {
        public static void RunSync(Func<Task> task)
        {
            SynchronizationContext oldContext = SynchronizationContext.Current;
            var exclusiveSynchronizationContext = new AsyncBridgeSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(exclusiveSynchronizationContext);

            exclusiveSynchronizationContext.Post(async _ =>
            {
                try
                {
                    await task();
                }
                catch (Exception e)
                {
                    exclusiveSynchronizationContext.InnerException = e;
                    throw;
                }
                finally
                {
                    exclusiveSynchronizationContext.EndMessageLoop();
                }
            }, null);
            exclusiveSynchronizationContext.BeginMessageLoop();

            SynchronizationContext.SetSynchronizationContext(oldContext);
        }

        public static T RunSync<T>(Func<Task<T>> task)
        {
            SynchronizationContext oldContext = SynchronizationContext.Current;
            var exclusiveSynchronizationContext = new AsyncBridgeSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(exclusiveSynchronizationContext);

            // ret is assigned inside the posted lambda and read only after BeginMessageLoop
            // returns.
            T ret = default(T);
            exclusiveSynchronizationContext.Post(async _ =>
            {
                try
                {
                    ret = await task();
                }
                catch (Exception e)
                {
                    exclusiveSynchronizationContext.InnerException = e;
                    throw;
                }
                finally
                {
                    exclusiveSynchronizationContext.EndMessageLoop();
                }
            }, null);
            exclusiveSynchronizationContext.BeginMessageLoop();

            SynchronizationContext.SetSynchronizationContext(oldContext);
            return ret;
        }

        private sealed partial class AsyncBridgeSynchronizationContext : SynchronizationContext
        {
            private bool done;
            public Exception InnerException { get; set; }
            readonly Queue<Tuple<SendOrPostCallback, object>> items =
                new Queue<Tuple<SendOrPostCallback, object>>();

            /// <summary>
            /// Synchronous dispatch is refused; callbacks reach this context only through Post.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state)
            {
                throw new InvalidOperationException("We cannot send to our same thread");
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                // Post may be called from other threads when continuations complete elsewhere, so
                // the queue is guarded by its own monitor.
                lock (items)
                {
                    items.Enqueue(Tuple.Create(d, state));
                    // Pulse wakes one thread waiting on the items monitor.
                    Monitor.Pulse(items);
                }
            }

            /// <summary>
            /// Returning this instance means any copy still posts into the same queue.
            /// </summary>
            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
