using System;
using System.Security.Cryptography;

internal sealed class EnvelopeReader : ICryptoRandomSource, IDisposable
{
	private FallbackCryptoTransform _algorithm;
	private byte[] _buffer;
	private readonly int _cryptingBlockSize;
	private readonly int _availableDataSize;

	public EnvelopeReader(FallbackCryptoTransform algorithm)
	{
		if (algorithm == null)
			throw new ArgumentNullException();

		if (algorithm.IsEncrypting())
			throw new NotSupportedException();

		_algorithm = algorithm;
		_buffer = new byte[algorithm.NextAlternateValue()];
		_cryptingBlockSize = GetCryptingBlockSize();
		_availableDataSize = GetAvailableDataSize();
	}

	private int GetCryptingBlockSize()
	{
		return _algorithm.GetBlockSize();
	}

	private int GetAvailableDataSize()
	{
		return _algorithm.NextAlternateValue() - 10;
	}

	public int GetBlockSize()
	{
		return _cryptingBlockSize;
	}

	public int NextAlternateValue()
	{
		return _availableDataSize;
	}

	public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputLength, byte[] outputBuffer, int outputOffset, RandomNumberGenerator rng)
	{
		return Core(inputBuffer, inputOffset, inputLength, outputBuffer, outputOffset, rng);
	}

	private int Core(byte[] inputBuffer, int inputOffset, int inputLength, byte[] outputBuffer, int outputOffset, RandomNumberGenerator rng)
	{
		int dataSize = _algorithm.NextAlternateValue();

		byte[] intermediateBuffer = _buffer;
		_algorithm.TransformBlock(inputBuffer, inputOffset, inputLength, intermediateBuffer, 0, rng);

		byte padStart = intermediateBuffer[0];

		bool paddingValid = padStart == 2;

		int paddingStart = FindPaddingStart(padStart, intermediateBuffer, 0, dataSize);
		paddingStart++;

		if (!paddingValid | (paddingStart < 10))
			throw new InvalidOperationException("Integrity check failed.");

		int decryptedDataSize = dataSize - paddingStart;

		Buffer.BlockCopy(intermediateBuffer, paddingStart, outputBuffer, outputOffset, decryptedDataSize);

		return decryptedDataSize;
	}

	private static int FindPaddingStart(byte padStart, byte[] buffer, int bufferOffset, int count)
	{
		for (int i = bufferOffset + 1; i != bufferOffset + count; i++)
		{
			if (buffer[i] == 0)
				return i;
		}

		return -1;
	}

	#region IDisposable Support

	public void Dispose()
	{
		if (_algorithm != null)
		{
			_algorithm.Dispose();
			_algorithm = null!;
		}
	}

	#endregion
}
