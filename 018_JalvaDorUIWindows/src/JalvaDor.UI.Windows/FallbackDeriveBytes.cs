/// <summary>
/// Derives key bytes from a password, salt and iteration count through Rfc2898DeriveBytes,
/// switching to Pbkdf2DeriveBytes with the same inputs when constructing it or calling GetBytes
/// throws. A static flag shared by all instances records that failure, so later instances skip
/// Rfc2898DeriveBytes.
/// </summary>
internal sealed class FallbackDeriveBytes : System.Security.Cryptography.DeriveBytes
{
	private static volatile bool useFallback;

	private System.Security.Cryptography.DeriveBytes inner;

	private readonly byte[] password;

	private readonly byte[] salt;

	private readonly int iterations;

	public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
	{
		this.password = password;
		this.salt = salt;
		this.iterations = iterations;
		if (!useFallback)
		{
			try
			{
				inner = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, iterations);
			}
			catch
			{
				useFallback = true;
			}
		}
		if (inner == null)
		{
			inner = new Pbkdf2DeriveBytes(password, salt, iterations);
		}
	}

	public override byte[] GetBytes(int cb)
	{
		byte[] bytes = null;
		if (!useFallback)
		{
			try
			{
				bytes = inner.GetBytes(cb);
			}
			catch
			{
				useFallback = true;
			}
		}
		// Null here means the flag was already set or the call just threw.
		if (bytes == null)
		{
			// Keeps an existing Pbkdf2DeriveBytes, so its output continues rather than restarting.
			if (!(inner is Pbkdf2DeriveBytes))
			{
				inner = new Pbkdf2DeriveBytes(password, salt, iterations);
			}
			bytes = inner.GetBytes(cb);
		}
		return bytes;
	}

	public override void Reset()
	{
		throw new System.NotSupportedException();
	}
}
