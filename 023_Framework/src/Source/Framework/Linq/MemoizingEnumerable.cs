using System.Collections.Generic;

namespace JalvaDor.Framework.Linq
{
    public static class MemoizeExtensions
    {
        /// <summary>
        /// The source's GetEnumerator is called here, not at first iteration; each source element
        /// is then pulled at most once and cached.
        /// </summary>
        public static IEnumerable<T> MemoizeAll<T>(this IEnumerable<T> source)
        {
            return new Enumerable<T>(source);
        }

        // The list is the memoized sequence of elements so far; the
        // enumerable and enumerator wrap a real enumerator over the
        // underlying sequence that is only live for a single iteration
        // over the underlying sequence.
        private sealed class Enumerable<T> : IEnumerable<T>
        {
            private IList<T> list = new List<T>();
            /// <summary>
            /// Shared by every enumerator this instance hands out, so its position always matches
            /// list.Count.
            /// </summary>
            private IEnumerator<T> source_enumerator;
            private IEnumerable<T> source;
    
            public Enumerable(IEnumerable<T> source)
            {
                this.source = source;
                this.source_enumerator = source.GetEnumerator();
            }
    
            /// <summary>
            /// Every enumerator shares the one list and the one source enumerator, so any number
            /// may run, even interleaved.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                // Don't do any tricky "if GetEnumeration has already been
                // called, throw an exception" logic here:
    
                // when the caller asks for an enumerator we just hand them
                // back an object that *it thinks is an enumerator over the
                // underlying data*. How that is actually implemented is up
                // to us. As it happens:
    
                return new MemoizedEnumerator<T>(this.list, this.source_enumerator);
            }
    
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        private sealed class MemoizedEnumerator<T> : IEnumerator<T>
        {
            /// <summary>
            /// Starts at -1 so the first MoveNext lands on index 0.
            /// </summary>
            private int i; // index of current in internal list
            private IList<T> list;
            private IEnumerator<T> source;
            private T current;
            /// <summary>
            /// True only while positioned on an element; Current throws before the first MoveNext
            /// and after the end.
            /// </summary>
            private bool terminated;
            private bool sourceExhausted;
    
            public MemoizedEnumerator(IList<T> list, IEnumerator<T> source)
            {
                this.list = list;
                this.source = source;
                this.Reset();
            }
    
            public T Current
            {
                get
                {
                    if (this.terminated)
                        return this.current;
                    throw new System.InvalidOperationException();
                }
            }
    
            // This is the non-generic implementation of Current, required
            // by the non-generic enumerator interface:
            object System.Collections.IEnumerator.Current
            {
                get { return this.Current; }
            }
    
            /// <summary>
            /// The source is shared, so it is disposed only once this enumerator has read it to the
            /// end.
            /// </summary>
            public void Dispose() 
            {
                this.list = null;
                this.current = default(T);
                // tell the source that it's done enumerating
                // once it has been read to the end.
                if (this.sourceExhausted)
                    this.source.Dispose();
            }
    
            public bool MoveNext()
            {
                this.terminated = this.DoMoveNext();
                return this.terminated;
            }
    
            private bool DoMoveNext()
            {
                this.i++;
                // If there's already a value in the internal list, then present it:
                if (this.i < this.list.Count)
                {
                    // Update the public current value:
                    this.current = this.list[this.i];
                    return true;
                }
                // Otherwise we need to step the underlying source sequence enumeration:
                else if (this.source.MoveNext())
                {
                    // Here list.Count equals i, so Add stores at index i; with 3 cached, i becomes
                    // 3 and the new element goes to list[3].
                    this.current = this.source.Current;
                    this.list.Add(this.current);
                    return true; 
                }
                // Otherwise we've reached the end of the source sequence:
                else
                {
                    this.sourceExhausted = true;
                    return false;
                }
            }
    
            /// <summary>
            /// Rewinds only this enumerator's index; the source is not reset, and replay comes from
            /// the list.
            /// </summary>
            public void Reset()
            {
                this.i = -1;
                this.current = default(T);
                this.terminated = false;
            }
        }
    }
}
