/// <summary>
/// Wraps a stream and XORs each byte read or written with a mask built from the key and the byte's
/// position in the base stream; the other members pass straight through. Because XOR undoes itself,
/// data written at one position reads back as the original when it is read at that same position
/// with the same key.
/// </summary>
internal sealed class XorStream(System.IO.Stream stream, int key) : StreamBase
{
    private readonly int xorKey = key ^ -559030707;
    private readonly System.IO.Stream baseStream = stream;
    public System.IO.Stream BaseStream
    {
        get
        {
            return baseStream;
        }
    }
    public override bool CanRead
    {
        get
        {
            return BaseStream.CanRead;
        }
    }
    public override bool CanSeek
    {
        get
        {
            return BaseStream.CanSeek;
        }
    }
    public override bool CanWrite
    {
        get
        {
            return BaseStream.CanWrite;
        }
    }
    public override void Flush()
    {
        BaseStream.Flush();
    }
    public override long Length
    {
        get
        {
            return BaseStream.Length;
        }
    }
    public override long Position
    {
        get
        {
            return BaseStream.Position;
        }
        set
        {
            BaseStream.Position = value;
        }
    }
    private byte Transform(byte value, uint position)
    {
        // Only the low eight bits reach the mask: if xorKey's low byte were 0x10, position 0x105
        // would give the mask 0x15.
        byte mask = (byte)(xorKey ^ (int)position);
        return (byte)(value ^ mask);
    }
    public override void Write(byte[] buffer, int offset, int count)
    {
        // Position is read before writing, so the base stream must support it. The transformed
        // copy leaves the caller's buffer untouched.
        uint position = (uint)Position;
        byte[] transformed = new byte[count];
        for (uint index = 0u; index < count; index++)
        {
            transformed[(int)index] = Transform(buffer[index + offset], position + index);
        }
        BaseStream.Write(transformed, 0, count);
    }
    public override int Read(byte[] buffer, int offset, int count)
    {
        uint position = (uint)Position;
        int read = BaseStream.Read(buffer, offset, count);
        int end = offset + read;
        // Only the bytes actually read are decoded, in place, with positions counted from where
        // the read started.
        for (int index = offset; index < end; index++)
        {
            buffer[index] = Transform(buffer[index], position++);
        }
        return read;
    }
    public override long Seek(long offset, int origin)
    {
        System.IO.SeekOrigin seekOrigin;
        // Origins 0, 1 and 2 map to Begin, Current and End; any other value throws
        // ArgumentException.
        switch (origin)
        {
            default:
                throw new System.ArgumentException();
            case 0:
                seekOrigin = System.IO.SeekOrigin.Begin;
                break;
            case 1:
                seekOrigin = System.IO.SeekOrigin.Current;
                break;
            case 2:
                seekOrigin = System.IO.SeekOrigin.End;
                break;
        }
        return BaseStream.Seek(offset, seekOrigin);
    }
    public override void SetLength2(long length)
    {
        BaseStream.SetLength(length);
    }
}
