// A small replacement for the Gapotchenko.FX library, written from the project's calls: AsyncBridge runs synchronous
// code asynchronously (on the thread pool) and asynchronous code synchronously (waiting on the thread pool, so that
// a captured UI synchronization context cannot deadlock the wait).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Gapotchenko.FX.Threading.Async
{
    public static class AsyncBridge
    {
        public static Task<T> RunAsynchronously<T>(Func<T> func, CancellationToken cancellationToken = default(CancellationToken)) =>
            Task.Run(func, cancellationToken);

        public static Task<T> RunAsynchronously<T>(Func<Task<T>> func, CancellationToken cancellationToken = default(CancellationToken)) =>
            Task.Run(func, cancellationToken);

        public static T RunSynchronously<T>(Func<CancellationToken, Task<T>> func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));
            return Task.Run(() => func(CancellationToken.None)).GetAwaiter().GetResult();
        }
    }
}
