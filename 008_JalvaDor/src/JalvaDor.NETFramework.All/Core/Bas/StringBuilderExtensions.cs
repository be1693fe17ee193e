/*
 * Appends the tail of a string, from a start index to its end, to a StringBuilder.
 */
using System.Text;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static class StringBuilderExtensions
{
    internal static StringBuilder AppendTail(StringBuilder builder, string text, int startIndex)
    {
        // For "abcdef" and startIndex 2, this appends "cdef".
        return builder.Append(text, startIndex, text.Length - startIndex);
    }
}
