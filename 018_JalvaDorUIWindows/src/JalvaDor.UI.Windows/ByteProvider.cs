internal abstract class ByteProvider
{
	public abstract byte GetNextByte();

	protected ByteProvider() { }
}
