// A read-only Stream over a COM IStream: the contents of a file dropped or pasted from another program (DataObjectFileSource).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

internal sealed class ComStreamWrapper : Stream
{
    private readonly IStream stream;

    public ComStreamWrapper(IStream stream)
    {
        this.stream = stream;
    }

    /// <summary>The length to report instead of the stream's own (the size named by the file's descriptor).</summary>
    public long? LengthOverride { get; set; }

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return true; } }
    public override bool CanWrite { get { return false; } }

    public override long Length
    {
        get
        {
            if (LengthOverride.HasValue)
                return LengthOverride.Value;
            System.Runtime.InteropServices.ComTypes.STATSTG stat;
            stream.Stat(out stat, 1 /* STATFLAG_NONAME */);
            return stat.cbSize;
        }
    }

    public override long Position
    {
        get { return Seek(0, SeekOrigin.Current); }
        set { Seek(value, SeekOrigin.Begin); }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        byte[] chunk = offset == 0 ? buffer : new byte[count];
        IntPtr readPointer = Marshal.AllocCoTaskMem(sizeof(int));
        try
        {
            stream.Read(chunk, count, readPointer);
            int read = Marshal.ReadInt32(readPointer);
            if (offset != 0)
                Array.Copy(chunk, 0, buffer, offset, read);
            return read;
        }
        finally
        {
            Marshal.FreeCoTaskMem(readPointer);
        }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        IntPtr positionPointer = Marshal.AllocCoTaskMem(sizeof(long));
        try
        {
            stream.Seek(offset, (int)origin, positionPointer);
            return Marshal.ReadInt64(positionPointer);
        }
        finally
        {
            Marshal.FreeCoTaskMem(positionPointer);
        }
    }

    public override void Flush()
    {
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException();
    }

    protected override void Dispose(bool disposing)
    {
        Marshal.ReleaseComObject(stream);
        base.Dispose(disposing);
    }
}
