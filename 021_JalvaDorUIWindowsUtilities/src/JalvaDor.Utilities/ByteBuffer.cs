/*
 * A fixed-size byte ring that keeps only the most recent bytes written. The field startIndex is
 * the next write slot, and the count stops growing at capacity. ReadAt addresses bytes by their
 * offset from the oldest byte still held.
 */
using System;

internal sealed class CircularBuffer
{
    private int currentNumberOfBytes;
    private int startIndex;
    private int capacity;
    private byte[] data;

    public CircularBuffer(int capacity)
    {
        if (capacity <= 0)
            throw new ArgumentException(StringTable.GetString(-1561581034), StringTable.GetString(-1561580996));

        this.capacity = capacity;
        this.data = new byte[capacity];
    }

    public void Reset()
    {
        this.startIndex = 0;
        this.currentNumberOfBytes = 0;
    }

    public int Capacity()
    {
        return capacity;
    }

    public int Count()
    {
        return currentNumberOfBytes;
    }

    public void Write(byte[] b, int offset, int length)
    {
        var bytesToWrite = Math.Min(length, capacity);
        var sourceIndex = offset;

        // Input longer than the ring keeps only its last capacity bytes. For capacity 4 and length
        // 6 at offset 0, sourceIndex becomes 2.
        if (bytesToWrite < length)
            sourceIndex += length - bytesToWrite;
           
        // The copy splits at the array end and wraps to index 0. For capacity 4, startIndex 3 and
        // 2 bytes written, one byte goes to each end and startIndex becomes 1.
        var firstPart = Math.Min(bytesToWrite, capacity - this.startIndex);
        var secondPart = bytesToWrite - firstPart;

        Array.Copy(b, sourceIndex, this.data, this.startIndex, firstPart);

        if (secondPart > 0)
        {
            sourceIndex += firstPart;
            Array.Copy(b, sourceIndex, this.data, 0, secondPart);
            this.startIndex = secondPart;
        }
        else
        {
            this.startIndex += firstPart;

            if (this.startIndex == this.capacity)
                this.startIndex = 0;
        }

        this.currentNumberOfBytes += bytesToWrite;

        if (this.currentNumberOfBytes <= this.capacity)
            return;

        this.currentNumberOfBytes = this.capacity;
    }

    public int ReadAt(byte[] destination, int destinationIndex, int length, int startIndex)
    {
        if (startIndex < 0 || startIndex >= this.capacity)
            throw new ArgumentOutOfRangeException(StringTable.GetString(-1561580605));

        // An offset at or beyond the stored count returns 0 without copying.
        var bytesToRead = Math.Min(length, currentNumberOfBytes - startIndex);

        if (bytesToRead <= 0)
            return 0;

        var oldestIndex = 0;

        // Until the ring is full the oldest byte is at index 0. Once full, it sits at the next
        // write slot.
        if (this.currentNumberOfBytes == this.capacity)
            oldestIndex = this.startIndex;

        var readIndex = oldestIndex + startIndex;

        if (readIndex >= this.capacity)
            readIndex -= this.capacity;

        var firstPart = Math.Min(bytesToRead, this.capacity - readIndex);
        var secondPart = bytesToRead - firstPart;

        Array.Copy(this.data, readIndex, destination, destinationIndex, firstPart);

        if (secondPart > 0)
            Array.Copy(this.data, readIndex + firstPart, destination, destinationIndex + firstPart, secondPart);

        return bytesToRead;
    }
}
