// A small replacement for the Gapotchenko.FX library, written from the project's calls: Empty<T>.Array.
namespace Gapotchenko.FX
{
    public static class Empty<T>
    {
        public static readonly T[] Array = new T[0];
    }
}
