// Added: the stream FileOperationAgent uploads through (missing from the first commit): it reads from another
// stream and reports, after each read, the position reached, so that the upload's progress can be shown.
using System;
using System.IO;

internal sealed class StreamWithCallback : Stream
{
    readonly Stream m_Inner;
    readonly bool m_OwnsInner;

    public StreamWithCallback(Stream inner, bool ownsInner)
    {
        m_Inner = inner;
        m_OwnsInner = ownsInner;
    }

    /// <summary>Called after each read with the buffer, offset, count read and the position reached.</summary>
    public Action<byte[], int, int, long> ReadCallback { get; set; }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int read = m_Inner.Read(buffer, offset, count);
        ReadCallback?.Invoke(buffer, offset, read, m_Inner.Position);
        return read;
    }

    public override bool CanRead => m_Inner.CanRead;
    public override bool CanSeek => m_Inner.CanSeek;
    public override bool CanWrite => false;
    public override long Length => m_Inner.Length;

    public override long Position
    {
        get => m_Inner.Position;
        set => m_Inner.Position = value;
    }

    public override long Seek(long offset, SeekOrigin origin) => m_Inner.Seek(offset, origin);
    public override void Flush() => m_Inner.Flush();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing && m_OwnsInner)
            m_Inner.Dispose();
        base.Dispose(disposing);
    }
}
