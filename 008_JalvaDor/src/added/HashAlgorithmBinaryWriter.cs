// Missing from the first commit (a JalvaDor.Framework helper that 023 lacks): a writer that feeds a hash algorithm.
using System.Security.Cryptography;

namespace JalvaDor.Framework.Security.Cryptography
{
    internal sealed class HashAlgorithmBinaryWriter
    {
        public HashAlgorithmBinaryWriter(HashAlgorithm hashAlgorithm) { BaseHashAlgorithm = hashAlgorithm; }

        public HashAlgorithm BaseHashAlgorithm { get; }

        public void Write(byte[] buffer) => BaseHashAlgorithm.TransformBlock(buffer, 0, buffer.Length, null, 0);

        public void FlushFinalBlock() => BaseHashAlgorithm.TransformFinalBlock(new byte[0], 0, 0);
    }
}
