using System;
using System.IO;

using JalvaDor.Core.Windows;
using JalvaDor.Core.Windows.Resources;
using JalvaDor.Framework;

/// <summary>
/// The stream that enhances <see cref="Stream.Position"/> of the underlying stream
/// with a fallback option which works when the position seek operation is not supported.
/// When a fallback option is not configured, it behaves exactly as the original stream.
/// </summary>
/// <remarks>
/// The fallback option is user configurable through the special callback parameter of the constructor.
/// Normally, the fallback option must provide a fresh instance of the original underlying stream enhanced with the reverted <i>Position</i> value.
/// This way, after the fallback is triggered, all buffered multi-level streams are going to be recreated properly.
/// </remarks>
sealed class ReopenableStream : Stream
{
    public ReopenableStream(Stream stream, Func<Stream>? providerOfNewStream = null, int numberOfFallbackAttempts = 3)
    {
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));
        if (numberOfFallbackAttempts < 0)
            numberOfFallbackAttempts = 0;

        m_StreamC = stream;
        m_ProviderOfNewStreamC = providerOfNewStream;
        m_NumberOfFallbackAttemptsC = numberOfFallbackAttempts;
    }

    private void EnsureNotDisposed()
    {
        if (m_StreamC is null)
            throw new ObjectDisposedException(null);
    }

    Stream? m_StreamC;
    readonly int m_NumberOfFallbackAttemptsC;
    readonly Func<Stream>? m_ProviderOfNewStreamC;
    long m_PositionC;
    int m_NumberOfExecutedFallbackAttemptsC;

    protected override void Dispose(bool disposing)
    {
        if (disposing && m_StreamC != null)
        {
            m_StreamC.Dispose();
            m_StreamC = null;
        }
    }

    public override bool CanRead
    {
        get
        {
            EnsureNotDisposed();
            return m_StreamC!.CanRead;
        }
    }

    public override bool CanWrite
    {
        get
        {
            EnsureNotDisposed();
            return m_StreamC!.CanWrite;
        }
    }

    public override bool CanSeek
    {
        get
        {
            EnsureNotDisposed();
            return m_StreamC!.CanSeek;
        }
    }

    public override void Flush()
    {
        EnsureNotDisposed();
        m_StreamC!.Flush();
    }

    public override long Length
    {
        get
        {
            EnsureNotDisposed();
            return m_StreamC!.Length;
        }
    }

    public override long Position
    {
        get
        {
            if (CanSeek)
                return m_StreamC!.Position;
            else
                return m_PositionC;
        }
        set
        {
            EnsureNotDisposed();
            if (value != Position)
            {
                Exception? exceptionRatchet = null;
                try
                {
                    m_StreamC!.Position = value;
                }
                catch (Exception e) // NOSONAR
                {
                    exceptionRatchet = e;
                    if (TryFallback(e /* cause */, value /* requestedPosition */))
                    {
                        // Success!
                    }
                    else if (e is NotSupportedException)
                        throw new InvalidOperationException(ExceptionStrings.FailedToSetPosition, e);
                    else
                        throw;
                }
                if (exceptionRatchet != null)
                    Fallback(exceptionRatchet);
            }
        }
    }

    bool TryFallback(Exception cause, long requestedPosition)
    {
        if (CanSeek)
            return false;
        if (m_ProviderOfNewStreamC is null)
            return false;
        if (requestedPosition != 0)
            return false;
        if (cause is not NotSupportedException)
            return false;
        return m_NumberOfExecutedFallbackAttemptsC++ < m_NumberOfFallbackAttemptsC;
    }

    void Fallback(Exception? exceptionRatchet)
    {
        m_StreamC?.Dispose();
        m_StreamC = m_ProviderOfNewStreamC!();
        if (m_StreamC is null)
            throw exceptionRatchet!;
        m_PositionC = 0;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        EnsureNotDisposed();

        var r = m_StreamC!.Read(buffer, offset, count);
        if (!CanSeek)
            m_PositionC += r;
        return r;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        EnsureNotDisposed();
        return m_StreamC!.Seek(offset, origin);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        EnsureNotDisposed();
        m_StreamC!.Write(buffer, offset, count);
    }

    public override void SetLength(long value)
    {
        EnsureNotDisposed();
        m_StreamC!.SetLength(value);
    }
}
