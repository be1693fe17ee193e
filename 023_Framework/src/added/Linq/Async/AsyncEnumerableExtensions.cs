// Added: the synchronous view of an asynchronous sequence, as the providers' GetChildNodes call it.
using System.Collections.Generic;
using Gapotchenko.FX.Collections.Async;

namespace JalvaDor.Framework.Linq.Async
{
    public static class AsyncEnumerableExtensions
    {
        /// <summary>Enumerates an asynchronous sequence synchronously, waiting for each item.</summary>
        public static IEnumerable<T> ToEnumerable<T>(this IAsyncEnumerable<T> source)
        {
            using (var e = source.GetAsyncEnumerator())
                while (System.Threading.Tasks.Task.Run(() => e.MoveNextAsync()).GetAwaiter().GetResult())
                    yield return e.Current;
        }
    }
}
