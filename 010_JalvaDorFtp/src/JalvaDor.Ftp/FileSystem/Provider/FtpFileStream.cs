/*
 * Exposes a remote file as a Stream backed by an IFtp client and its download stream. The
 * constructor opens the file through the provider's ExecuteWithRetry. The operations shown run
 * inside CallWithAbortDetection, which records a thread abort in threadAborted before letting it
 * propagate. Small state classes carry each operation's arguments into the delegate it runs.
 */
using System;
using System.IO;
using System.Threading;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Rebex.Net;

internal sealed partial class FtpReadStream : Stream
{
	FtpFileSystemProvider provider;
	FileReadingParameters parameters;

	IFtp ftp;
	Stream stream;
	FileNodeInfo path;
	long position;
	long? overrideLength;

	volatile bool threadAborted;

	public FtpReadStream (FtpFileSystemProvider provider, FileReadingParameters parameters)
	{
		var state = new ReadStreamState {
			parameters = parameters,
			host = provider,
			owner = this
		};

		this.provider = provider;
		this.parameters = parameters;

		provider.ExecuteWithRetry (state.Open, true);
	}

	public override void Flush ()
	{
		CallWithAbortDetection (FlushStream);
	}

	void CallWithAbortDetection (Action a)
	{
		try {
			// Every exception is first passed to RethrowNestedThreadAbort; a ThreadAbortException
			// that comes out of either path sets threadAborted.
			try {
				a();
			} catch (Exception ex) {
				ex.RethrowNestedThreadAbort();
				throw;
			}
		} catch (ThreadAbortException) {
			threadAborted = true;
			throw;
		}
	}

	TResult CallWithAbortDetection<TResult> (Func<TResult> fn)
	{
		TResult result = default(TResult);
		// The delegate captures the result; if fn throws, the exception propagates and the default
		// value is not returned.
		CallWithAbortDetection (delegate { result = fn(); });
		return result;
	}

	public override long Position {
		get { return position; }
		// Setting Position is a seek from the beginning.
		set { Seek (value, SeekOrigin.Begin); }
	}

	public override void SetLength (long value)
	{
		var state = new LengthState {
			owner = this,
			newLength = value
		};

		CallWithAbortDetection (state.Apply);
	}

	public override void Write (byte[] buffer, int offset, int count)
	{
		var args = new WriteArgs {
			owner = this,
			buffer = buffer,
			offset = offset,
			count = count
		};

		CallWithAbortDetection (args.Write);
	}

	private bool StreamCanRead ()
	{
		return stream.CanRead;
	}

	private bool StreamCanSeek ()
	{
		return stream.CanSeek;
	}

	private bool StreamCanWrite ()
	{
		return stream.CanWrite;
	}

	private void FlushStream ()
	{
		stream.Flush ();
	}

	private long GetFileLength ()
	{
		// The length is requested from the server on each call, not taken from the open stream.
		return ftp.GetFileLength (path.GetPath ());
	}

	private void DisposeStream ()
	{
		stream.Dispose ();
	}

	private Stream GetDownloadStream ()
	{
		// The download starts at the current position, so a newly opened stream continues from
		// there.
		return ftp.GetDownloadStream (path.GetPath (), SeekOrigin.Begin, position);
	}

	private sealed partial class ReadStreamState
	{
		public FtpReadStream owner;
		public FileReadingParameters parameters;
		public FtpFileSystemProvider host;
	}

	private sealed class ChunkReader
	{
		public byte[] buffer;
		public AbortState context;

		internal int ReadChunk ()
		{
			// Reads at most 1024 bytes into the start of buffer, so buffer must hold at least 1024
			// bytes.
			return context.owner.stream.Read (buffer, 0, 1024);
		}
	}

	private sealed class SeekState
	{
		public FtpReadStream owner;
		public long offset;
	}

	private sealed partial class LengthState
	{
		public FtpReadStream owner;
		public long newLength;
	}

	private sealed class WriteState
	{
		public FtpReadStream owner;
		public byte[] buffer;
		public int offset;
		public int count;
	}

	private sealed partial class WriteArgs
	{
		public FtpReadStream owner;
		public byte[] buffer;
		public int offset;
		public int count;
	}

	private sealed class AbortState
	{
		public FtpReadStream owner;
		public bool isAborted;
	}
}
