// Missing from the first commit: the hash the file-share upload (UploadOperation) computes over each block and the
// whole file: several algorithms fed the same data at once. Its Hash is the first algorithm's (the MD5 that goes
// into Content-MD5 and the range checksums). Internal to JalvaDor.Azure.
using System.Linq;
using System.Security.Cryptography;

namespace JalvaDor.Framework.Security.Cryptography
{
    enum HashAlgorithmType { Md5, Sha1 }

    sealed class MultipleHashAlgorithmWrapper : HashAlgorithm
    {
        readonly HashAlgorithm[] algorithms;

        public MultipleHashAlgorithmWrapper(params HashAlgorithmType[] types)
        {
            algorithms = types.Select(t => t == HashAlgorithmType.Md5 ? (HashAlgorithm)MD5.Create() : SHA1.Create()).ToArray();
            HashSizeValue = algorithms[0].HashSize;
        }

        public override void Initialize()
        {
            foreach (var a in algorithms)
                a.Initialize();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            foreach (var a in algorithms)
                a.TransformBlock(array, ibStart, cbSize, null, 0);
        }

        protected override byte[] HashFinal()
        {
            foreach (var a in algorithms)
                a.TransformFinalBlock(new byte[0], 0, 0);
            return algorithms[0].Hash;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                foreach (var a in algorithms)
                    a.Dispose();
            base.Dispose(disposing);
        }
    }
}
