// The body of DataProtectionProvider, lost to the obfuscator: the portable "all machines" scope, AES-256 under a key
// built into the product (the same on every machine), with a random IV in front of the cipher text.
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal static class PortableDataProtection
{
    static readonly byte[] Key = new Rfc2898DeriveBytes("JalvaDor portable data protection",
        Encoding.UTF8.GetBytes("JalvaDor.Core.DataProtectionProvider"), 1000).GetBytes(32);

    public static byte[] Process(byte[] data, bool encrypt)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            if (encrypt)
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                    return aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray();
            }
            aes.IV = data.Take(16).ToArray();
            using (var decryptor = aes.CreateDecryptor())
                return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
        }
    }
}
