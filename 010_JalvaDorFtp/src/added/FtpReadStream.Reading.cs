// Added: the other half of FtpReadStream (src/JalvaDor.Ftp/FileSystem/Provider/FtpFileStream.cs), lost from the first
// commit: opening the download on a session of its own (kept out of the pool while it reads), reading, seeking by
// reopening at the new position, and giving the session back when disposed.
using System;
using System.IO;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Rebex.Net;

internal sealed partial class FtpReadStream
{
    public override bool CanRead => true;

    public override bool CanSeek => true;

    public override bool CanWrite => false;

    public override long Length => overrideLength ?? (overrideLength = CallWithAbortDetection(GetFileLength)).Value;

    public override int Read(byte[] buffer, int offset, int count)
    {
        int read = CallWithAbortDetection(() => stream.Read(buffer, offset, count));
        position += read;
        return read;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        long target = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : Length + offset;
        if (target == position)
            return position;
        CallWithAbortDetection(() =>
        {
            DisposeStream();
            position = target;
            stream = GetDownloadStream();
        });
        return position;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && ftp != null)
        {
            try
            {
                stream?.Dispose();
            }
            finally
            {
                // a session whose download was cut short (or a thread abort) is not given back for reuse
                provider.RevokeClient(ftp, threadAborted || position < (overrideLength ?? long.MaxValue));
                ftp = null;
            }
        }
        base.Dispose(disposing);
    }

    private sealed partial class ReadStreamState
    {
        public void Open(IFtp client)
        {
            owner.ftp = client;
            owner.path = FileNodeInfo.Parse(parameters.FileNodeID);
            owner.overrideLength = parameters.StreamLengthHint;
            owner.stream = owner.GetDownloadStream();
        }
    }

    private sealed partial class LengthState
    {
        public void Apply()
        {
            throw new NotSupportedException();
        }
    }

    private sealed partial class WriteArgs
    {
        public void Write()
        {
            throw new NotSupportedException();
        }
    }
}
