/// <summary>
/// Disposable byte store, read by index through an out value and updated through a ref value.
/// </summary>
internal interface IByteBuffer : System.IDisposable
{
    void TryReadByte(int index, out byte value);

    void UpdateByte(int index, ref byte value);
}
