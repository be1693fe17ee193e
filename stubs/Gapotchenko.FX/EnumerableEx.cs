// A small replacement for the Gapotchenko.FX library, written from the project's calls: Memoize() caches a sequence
// as it is enumerated, so later (and concurrent) enumerations reuse the items instead of running the source again.
using System.Collections;
using System.Collections.Generic;

namespace Gapotchenko.FX.Linq
{
    public static class EnumerableEx
    {
        public static IEnumerable<T> Memoize<T>(this IEnumerable<T> source)
        {
            if (source == null || source is ICollection<T> || source is MemoizedEnumerable<T>)
                return source;
            return new MemoizedEnumerable<T>(source);
        }

        sealed class MemoizedEnumerable<T> : IEnumerable<T>
        {
            readonly List<T> cache = new List<T>();
            IEnumerable<T> source;
            IEnumerator<T> sourceEnumerator;

            public MemoizedEnumerable(IEnumerable<T> source) => this.source = source;

            bool TryGet(int index, out T item)
            {
                lock (cache)
                {
                    while (index >= cache.Count)
                    {
                        if (source == null)
                        {
                            item = default(T);
                            return false;
                        }
                        if (sourceEnumerator == null)
                            sourceEnumerator = source.GetEnumerator();
                        if (sourceEnumerator.MoveNext())
                            cache.Add(sourceEnumerator.Current);
                        else
                        {
                            sourceEnumerator.Dispose();
                            sourceEnumerator = null;
                            source = null;
                        }
                    }
                    item = cache[index];
                    return true;
                }
            }

            public IEnumerator<T> GetEnumerator()
            {
                for (int i = 0; TryGet(i, out T item); ++i)
                    yield return item;
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
