/*
 * Drains a shared queue of asynchronous work items one at a time, awaiting each before dequeuing
 * the next. On finding the queue empty under its lock, it trims the queue, clears isRunning and
 * future, wakes all waiters, and exits.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Framework.Threading
{
    public sealed partial class ThreadPoolAsyncQueueWorker
    {
        private async void Work()
        {
            while (true)
            {
                Func<Task> f;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        queue.TrimExcess();
                        isRunning = false;
                        future = null;

                        Monitor.PulseAll(queue);
                        break;
                    }

                    f = queue.Dequeue();
                }
                try
                {
                    // Awaited outside the lock, so other threads can enqueue meanwhile; failures
                    // are traced and the loop continues.
                    await f();
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            }
        }
    }
}
