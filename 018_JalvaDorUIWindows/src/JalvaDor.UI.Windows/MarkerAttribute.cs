/*
 * Declares an empty attribute class that is marked with itself.
 */
using System;

[Marker]
internal sealed class MarkerAttribute : Attribute
{
    public MarkerAttribute()
    {
    }
}
