/*
 * Describes a byte-array slice, with a UTC creation time one tick ahead.
 */
using System;

internal sealed class CachedBuffer
{
    public byte[] Data;
    public int Offset;
    public int Length;
    public DateTime Created = DateTime.UtcNow.AddTicks(1);
}
