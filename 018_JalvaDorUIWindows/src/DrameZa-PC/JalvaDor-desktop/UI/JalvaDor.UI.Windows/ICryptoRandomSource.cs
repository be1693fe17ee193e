/// <summary>
/// Random source giving two integer streams and filling a byte buffer range.
/// </summary>
internal interface ICryptoRandomSource
{
    int NextValue();

    int NextAlternateValue();

    int Fill(byte[] buffer, int offset, int count, byte[] seed, int seedOffset, System.Security.Cryptography.RandomNumberGenerator random);
}
