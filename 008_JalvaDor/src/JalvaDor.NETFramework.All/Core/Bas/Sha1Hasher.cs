/*
 * Computes a SHA-1 digest incrementally. Bytes enter through Update, which gathers them into
 * four-byte groups and hands each group to ProcessWord; every sixteenth word triggers
 * ProcessBlock, which mixes the block into the five chaining values h0 to h4. Finish pads the
 * message with a marker byte, zeros and the bit length, writes the 20-byte digest and resets the
 * state so the instance can hash a new message. Clone and CopyFrom copy a partial computation, so
 * a shared prefix can be hashed once and finished in several ways.
 */
using System;

internal sealed class Sha1Hasher
{
    /// <summary>
    /// Holds up to three bytes of an unfinished word between Update calls, and bufferOffset counts
    /// them; a fourth byte completes the word and flushes it.
    /// </summary>
    private byte[] buffer;
    private int bufferOffset;
    private long byteCount;
    private uint h0;
    private uint h1;
    private uint h2;
    private uint h3;
    private uint h4;
    /// <summary>
    /// Counts the message words already placed in words[0..15]. The other 64 slots are filled only
    /// by ProcessBlock's expansion.
    /// </summary>
    private int wordOffset;
    private uint[] words = new uint[80];
    public Sha1Hasher()
    {
        buffer = new byte[4];
        Reset();
    }
    public Sha1Hasher(Sha1Hasher other)
    {
        // The words array already exists from its field initializer, so CopyState can copy into
        // it, while buffer gets a new array.
        CopyState(other);
    }
    public void Update(byte input)
    {
        int index = bufferOffset;
        bufferOffset = index + 1;
        buffer[index] = input;
        if (bufferOffset == buffer.Length)
        {
            ProcessWord(buffer, 0);
            bufferOffset = 0;
        }
        byteCount++;
    }
    public void Update(byte[] input, int offset, int count)
    {
        // A negative count is treated as zero, and byteCount grows by the clamped count.
        count = Math.Max(0, count);
        int position = 0;
        // This loop first tops up a partly filled buffer. The break ends it as soon as a word is
        // complete, so the rest of the input can be read as whole words straight from the caller's
        // array.
        if (bufferOffset != 0)
        {
            while (position < count)
            {
                int index = bufferOffset;
                bufferOffset = index + 1;
                buffer[index] = input[offset + position++];
                if (bufferOffset == 4)
                {
                    ProcessWord(buffer, 0);
                    bufferOffset = 0;
                    break;
                }
            }
        }
        // Rounds the remaining length down to a multiple of four. With count 10 and position 1, (9
        // & -4) + 1 = 9, so two words come from positions 1 to 8 and the last byte goes to the
        // buffer.
        int wholeWordsEnd = (count - position & -4) + position;
        while (position < wholeWordsEnd)
        {
            ProcessWord(input, offset + position);
            position += 4;
        }
        while (position < count)
        {
            int index = bufferOffset;
            bufferOffset = index + 1;
            buffer[index] = input[offset + position++];
        }
        byteCount += count;
    }
    public void Pad()
    {
        // The length is taken before padding because the Update calls below also raise byteCount.
        long bitLength = byteCount << 3;
        Update((byte)128);
        // Zero bytes are added until the marker's word is complete; the last Update flushes that
        // word through ProcessWord.
        while (bufferOffset != 0)
        {
            Update((byte)0);
        }
        ProcessLength(bitLength);
        ProcessBlock();
    }
    public int BlockSize
    {
        get
        {
            return 64;
        }
    }
    private void CopyState(Sha1Hasher other)
    {
        buffer = new byte[other.buffer.Length];
        Buffer.BlockCopy(other.buffer, 0, buffer, 0, other.buffer.Length);
        bufferOffset = other.bufferOffset;
        byteCount = other.byteCount;
        h0 = other.h0;
        h1 = other.h1;
        h2 = other.h2;
        h3 = other.h3;
        h4 = other.h4;
        Array.Copy(other.words, 0, words, 0, other.words.Length);
        wordOffset = other.wordOffset;
    }
    public int HashSize
    {
        get
        {
            return 20;
        }
    }
    public void ProcessWord(byte[] input, int offset)
    {
        int index = wordOffset;
        wordOffset = index + 1;
        words[index] = ReadBigEndian(input, offset);
        if (wordOffset == 16 )
        {
            ProcessBlock();
        }
    }
    public void ProcessLength(long bitLength)
    {
        // The length needs words 14 and 15. If word 14 is already taken, the block is processed
        // first, which leaves a cleared block whose words 0 to 13 are zero.
        if (wordOffset > 14)
        {
            ProcessBlock();
        }
        words[14] = (uint)(bitLength >> 32);
        words[15] = (uint)bitLength;
    }
    public int Finish(byte[] output, int offset)
    {
        // The output needs 20 bytes from offset. The Reset afterwards discards the finished state.
        Pad();
        WriteBigEndian(h0, output, offset);
        WriteBigEndian(h1, output, offset + 4);
        WriteBigEndian(h2, output, offset + 8);
        WriteBigEndian(h3, output, offset + 12);
        WriteBigEndian(h4, output, offset + 16);
        Reset();
        return 20;
    }
    public void Reset()
    {
        byteCount = 0L;
        bufferOffset = 0;
        Array.Clear(buffer, 0, buffer.Length);
        // The chaining values restart from their fixed starting constants, and the buffer and
        // words are zeroed too.
        h0 = 1732584193u;
        h1 = 4023233417u;
        h2 = 2562383102u;
        h3 = 271733878u;
        h4 = 3285377520u;
        wordOffset = 0;
        Array.Clear(words, 0, words.Length);
    }
    private static uint Choose(uint x, uint y, uint z)
    {
        return (x & y) | (~x & z);
    }
    private static uint Parity(uint x, uint y, uint z)
    {
        return x ^ y ^ z;
    }
    private static uint Majority(uint x, uint y, uint z)
    {
        return (x & y) | (x & z) | (y & z);
    }
    private void ProcessBlock()
    {
        // Expands the 16 message words into 80. Each new word is the XOR of four earlier words,
        // rotated left by one bit.
        for (int t = 16; t < 80; t++)
        {
            uint mixed = words[t - 3] ^ words[t - 8] ^ words[t - 14] ^ words[t - 16];
            words[t] = (mixed << 1) | (mixed >> 31);
        }
        uint a = h0;
        uint b = h1;
        uint c = h2;
        uint d = h3;
        uint e = h4;
        int w = 0;
        // Each pass runs five of the 80 steps, so four passes make the 20 steps of one stage. The
        // variables swap roles from step to step instead of being shifted, and w walks through
        // words 0 to 79 in order.
        for (int round = 0; round < 4; round++)
        {
            e += (((a << 5) | (a >> 27)) + Choose(b, c, d)) + words[w++] + 1518500249u;
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + Choose(a, b, c)) + words[w++] + 1518500249u;
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + Choose(e, a, b)) + words[w++] + 1518500249u;
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + Choose(d, e, a)) + words[w++] + 1518500249u;
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + Choose(c, d, e)) + words[w++] + 1518500249u;
            c = (c << 30) | (c >> 2);
        }
        for (int round = 0; round < 4; round++)
        {
            e += (((a << 5) | (a >> 27)) + Parity(b, c, d)) + words[w++] + 1859775393u;
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + Parity(a, b, c)) + words[w++] + 1859775393u;
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + Parity(e, a, b)) + words[w++] + 1859775393u;
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + Parity(d, e, a)) + words[w++] + 1859775393u;
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + Parity(c, d, e)) + words[w++] + 1859775393u;
            c = (c << 30) | (c >> 2);
        }
        for (int round = 0; round < 4; round++)
        {
            e += (((a << 5) | (a >> 27)) + Majority(b, c, d)) + words[w++] + 2400959708u;
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + Majority(a, b, c)) + words[w++] + 2400959708u;
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + Majority(e, a, b)) + words[w++] + 2400959708u;
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + Majority(d, e, a)) + words[w++] + 2400959708u;
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + Majority(c, d, e)) + words[w++] + 2400959708u;
            c = (c << 30) | (c >> 2);
        }
        for (int round = 0; round < 4; round++)
        {
            e += (((a << 5) | (a >> 27)) + Parity(b, c, d)) + words[w++] + 3395469782u;
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + Parity(a, b, c)) + words[w++] + 3395469782u;
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + Parity(e, a, b)) + words[w++] + 3395469782u;
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + Parity(d, e, a)) + words[w++] + 3395469782u;
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + Parity(c, d, e)) + words[w++] + 3395469782u;
            c = (c << 30) | (c >> 2);
        }
        // Adding to the chaining values instead of replacing them carries the earlier blocks into
        // the result.
        h0 += a;
        h1 += b;
        h2 += c;
        h3 += d;
        h4 += e;
        wordOffset = 0;
        // ProcessLength relies on this clearing for the zero words that come before the length.
        Array.Clear(words, 0, 16);
    }
    private static void WriteBigEndian(uint value, byte[] output, int offset)
    {
        output[offset] = (byte)(value >> 24);
        output[offset + 1] = (byte)(value >> 16);
        output[offset + 2] = (byte)(value >> 8);
        output[offset + 3] = (byte)value;
    }
    private static uint ReadBigEndian(byte[] input, int offset)
    {
        // Reads big-endian, so bytes 01 02 03 04 become 0x01020304; WriteBigEndian does the
        // reverse.
        return ((uint)input[offset] << 24) | ((uint)input[offset + 1] << 16) | ((uint)input[offset + 2] << 8) | input[offset + 3];
    }
    public Sha1Hasher Clone()
    {
        return new Sha1Hasher(this);
    }
    /// <summary>
    /// Replaces this instance's state with copies of other's arrays and counters, so later updates
    /// to one don't affect the other.
    /// </summary>
    public void CopyFrom(Sha1Hasher other)
    {
        CopyState(other);
    }
}
