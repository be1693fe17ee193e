// A small replacement for the Gapotchenko.FX library, written from the project's calls: the asynchronous sequence
// returned by GetChildNodesAsync and friends, and the AsyncYield items the paged iterators of the providers yield.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Gapotchenko.FX.Collections.Async
{
    public interface IAsyncEnumerable<out T>
    {
        IAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default(CancellationToken));
    }

    public interface IAsyncEnumerator<out T> : IDisposable
    {
        T Current { get; }
        Task<bool> MoveNextAsync();
    }

    /// <summary>An await step in a sequence of <see cref="AsyncYield{T}"/>.</summary>
    public struct AsyncYield
    {
        internal ConfiguredTaskAwaitable Awaitable;

        public static AsyncYield ConfiguredAwait(Task task, bool continueOnCapturedContext) =>
            new AsyncYield { Awaitable = task.ConfigureAwait(continueOnCapturedContext) };
    }

    /// <summary>One step of an iterator-built asynchronous sequence: either an item or a task to await first.</summary>
    public struct AsyncYield<T>
    {
        public T Item { get; private set; }
        public bool IsAwait { get; private set; }
        public ConfiguredTaskAwaitable Awaitable { get; private set; }

        public static implicit operator AsyncYield<T>(T item) => new AsyncYield<T> { Item = item };
        public static implicit operator AsyncYield<T>(AsyncYield step) => new AsyncYield<T> { IsAwait = true, Awaitable = step.Awaitable };
    }
}
