using System;
using System.IO;

/// <summary>
/// A stream that pretends that it has static length by filling read-only areas with zeros.
/// </summary>
sealed class LengthLimitedStream : Stream
{
	/// <summary>
	/// Creates a new instance of the <see cref="LengthLimitedStream"/> type.
	/// </summary>
	/// <param name="length">The length to be set by this stream.</param>
	/// <param name="stream">The source stream.</param>
	/// <param name="readOnlyStartingPosition">The position in <paramref name="stream"/> after which all data is considered as read-only.</param>
	public LengthLimitedStream(long length, Stream stream, long readOnlyStartingPosition)
	{
		if (stream == null)
			throw new ArgumentNullException(StringLookup.GetString(988786031));
		// The read-only start must lie within the declared length.
		if (length < readOnlyStartingPosition)
			throw new ArgumentException(StringLookup.GetString(988786068));

		totalLength = length;
		sourceStream = stream;
		readOnlyPosition = readOnlyStartingPosition;
	}

	long totalLength;
	Stream sourceStream;
	long readOnlyPosition;

	public override bool CanRead
	{
		get { return sourceStream.CanRead; }
	}

	public override bool CanSeek
	{
		get { return sourceStream.CanSeek; }
	}

	public override bool CanWrite
	{
		get { return false; }
	}

	public override long Length
	{
		get { return totalLength; }
	}

	long currentPosition;

	public override long Position
	{
		get { return currentPosition; }
		set
		{
			// Past the read-only position the source stays parked there, because everything beyond
			// is served as zeros.
			if (readOnlyPosition - value < 0)
				sourceStream.Position = readOnlyPosition;
			else
				sourceStream.Position = value;

			currentPosition = value;
		}
	}

	public override void Flush()
	{
		sourceStream.Flush();
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		// Once the declared length is reached, the stream reports end of data even if the source
		// still has bytes.
		if (currentPosition >= totalLength)
			return 0;

		int r = 0;

		// Below the read-only position the source is read, and any non-empty result is returned as
		// is; only an empty source read falls through to zero filling.
		if (currentPosition < readOnlyPosition)
		{
			r = sourceStream.Read(buffer, offset, count);
			currentPosition += r;
			if (r > 0 || //< Let higher levels to deal with the remaining few bytes
				currentPosition >= totalLength)
			{
				return r;
			}
		}

		// Clear the remaining part of the buffer (the tail).
		var l = (int)Math.Min(count - r, totalLength - currentPosition);
		// The zero fill is capped by the declared length: with length 100, position 90 and count
		// 32, ten zero bytes are written and 10 is returned.
		Array.Clear(buffer, offset + r, l);

		currentPosition += l;
		return r + l;
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		long position = offset;

		if (origin == SeekOrigin.Current)
			position = currentPosition + offset;
		else if (origin == SeekOrigin.End)
			position = totalLength - offset;

		if (readOnlyPosition - position < 0)
			sourceStream.Position = readOnlyPosition;
		else
			sourceStream.Seek(position, SeekOrigin.Begin);

		currentPosition = position;
		return currentPosition;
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
		// This stream owns the source and disposes it too.
		if (disposing)
			sourceStream.Dispose();

		base.Dispose(disposing);
	}
}
