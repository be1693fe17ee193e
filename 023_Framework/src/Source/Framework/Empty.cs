/*
 * Provides one shared zero-length array per element type for reuse.
 */
namespace JalvaDor.Framework
{
    public static class Empty<T>
    {
        public static readonly T[] Array = new T[0];
    }
}
