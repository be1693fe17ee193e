/*
 * Orders TextHolder items by their text using ordinal rules that ignore case, so "abc" sorts
 * before "ABD".
 */
using System;
using System.Collections;

internal sealed class ItemNameComparer : IComparer
{
    public int Compare(object x, object y)
    {
        TextHolder first = (TextHolder)x;
        TextHolder second = (TextHolder)y;

        return string.Compare(first.GetText(), second.GetText(), StringComparison.OrdinalIgnoreCase);
    }
}
