/*
 * Wraps a block transform and removes the padding from each block it produces, returning only the
 * message bytes. Construction rejects a null transform or one that reports CanReuseTransform. It
 * also sizes a scratch buffer to the inner output block. Disposing the wrapper disposes the inner
 * transform once.
 */
using System;
using System.Security.Cryptography;

internal sealed class Pkcs1Padding : Transform, System.IDisposable
{
    private BlockStream inner;

    private byte[] buffer;
    private readonly int inputBlockSize;
    private readonly int outputBlockSize;

    public Pkcs1Padding(BlockStream transform)
    {
        if (transform == null)
            throw new System.ArgumentNullException();
        if (transform.CanReuseTransform)
            throw new System.NotSupportedException();
        inner = transform;

        buffer = new byte[transform.OutputBlockSize];

        inputBlockSize = GetInputBlockSize();
        outputBlockSize = GetOutputBlockSize();
    }

    private int GetInputBlockSize()
    {
        return inner.InputBlockSize;
    }

    private int GetOutputBlockSize()
    {
        // The 10 bytes are the type byte, at least eight padding bytes and the zero separator that
        // Unpad requires.
        return inner.OutputBlockSize - 10;
    }

    public int InputBlockSize
    {
        get { return inputBlockSize; }
    }

    public int OutputBlockSize
    {
        get { return outputBlockSize; }
    }

    public int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        return Unpad(input, inputOffset, inputCount, output, outputOffset, random);
    }

    /// <summary>
    /// The block is transformed into the shared buffer. The first byte must be 2, and the data
    /// starts just after the first zero found from index 1. For example, with a 128-byte block and
    /// the separator at 20, dataStart is 21 and 107 bytes are returned.
    /// </summary>
    private int Unpad(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        int dataStart;
        byte[] block;
        int blockSize = inner.OutputBlockSize;
        block = buffer;
        inner.TransformBlock(input, inputOffset, inputCount, block, 0, random);
        byte blockType = block[0];
        bool invalidType = !(blockType == 2);

        dataStart = FindSeparator(blockType, block, 0, blockSize);
        dataStart++;

        // When there is no zero, -1 becomes 0, which also fails the minimum of 10.
        if (invalidType | dataStart < 10)
        {
            throw new System.InvalidOperationException(ResourceStrings.GetResourceText(461348230));
        }

        int dataLength;
        dataLength = blockSize - dataStart;
        System.Buffer.BlockCopy(block, dataStart, output, outputOffset, dataLength);
        return dataLength;
    }

    /// <summary>
    /// Searches indexes offset+1 up to, but not including, offset+count for the first zero byte,
    /// and returns -1 if there is none.
    /// </summary>
    private static int FindSeparator(byte blockType, byte[] block, int offset, int count)
    {
        for (int index = offset + 1; index != offset + count; index++)
        {
            if (block[index] == 0)
                return index;
        }
        return -1;
    }

    public void Dispose()
    {
        if (inner != null)
        {
            inner.Dispose();
            inner = null;
        }
    }
}
