// A small replacement for the Gapotchenko.FX library, written from the project's calls: LINQ over IAsyncEnumerable<T>.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gapotchenko.FX.Collections.Async;

namespace Gapotchenko.FX.Linq.Async
{
    public static class AsyncEnumerableExtensions
    {
        public static IAsyncEnumerable<TResult> Select<TSource, TResult>(this IAsyncEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (selector == null) throw new ArgumentNullException(nameof(selector));
            return new SelectEnumerable<TSource, TResult>(source, selector);
        }

        public static async Task<List<T>> ToList<T>(this IAsyncEnumerable<T> source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            var list = new List<T>();
            using (var e = source.GetAsyncEnumerator())
                while (await e.MoveNextAsync().ConfigureAwait(false))
                    list.Add(e.Current);
            return list;
        }

        sealed class SelectEnumerable<TSource, TResult> : IAsyncEnumerable<TResult>
        {
            readonly IAsyncEnumerable<TSource> source;
            readonly Func<TSource, TResult> selector;

            public SelectEnumerable(IAsyncEnumerable<TSource> source, Func<TSource, TResult> selector)
            {
                this.source = source;
                this.selector = selector;
            }

            public IAsyncEnumerator<TResult> GetAsyncEnumerator(CancellationToken cancellationToken = default(CancellationToken)) =>
                new Enumerator(source.GetAsyncEnumerator(cancellationToken), selector);

            sealed class Enumerator : IAsyncEnumerator<TResult>
            {
                readonly IAsyncEnumerator<TSource> inner;
                readonly Func<TSource, TResult> selector;

                public Enumerator(IAsyncEnumerator<TSource> inner, Func<TSource, TResult> selector)
                {
                    this.inner = inner;
                    this.selector = selector;
                }

                public TResult Current { get; private set; }

                public async Task<bool> MoveNextAsync()
                {
                    if (!await inner.MoveNextAsync().ConfigureAwait(false))
                        return false;
                    Current = selector(inner.Current);
                    return true;
                }

                public void Dispose() => inner.Dispose();
            }
        }
    }
}
