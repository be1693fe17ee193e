/*
 * Checks a signature by encoding an object through a key transform and comparing the result byte
 * for byte. It also derives a keyed digest from a list of encoded items. The transform is built
 * once, on first use, from the static modulus and the exponent 65537 under a lock, and all later
 * Verify calls share it.
 */
using System;
using System.IO;
using System.IO.Compression;


internal static class SignatureVerifier {
    
    private static BlockStream transform;
    
    private static bool initialized;
    
    private static readonly KeyValue exponent = KeyValue.bbo(((ulong)(65537)));
    
    private static readonly byte[] modulus = GetModulus();
    
    private static readonly object syncRoot = new object();
    
    /// <summary>
    /// The flag is tested once outside the lock and again inside it, so only the first caller
    /// builds the transform, and initialized is set only after transform has been assigned.
    /// </summary>
    private static void EnsureInitialized() {
        if (initialized) {
            return;
        }
        object lockObject = syncRoot;
        System.Threading.Monitor.Enter(lockObject);
        try {
            if (initialized) {
                return;
            }
            KeyValue modulusValue = new KeyValue(1, modulus);
            KeyParameters parameters = new KeyParameters(false, modulusValue, exponent);
            transform = new BlockStream(true, parameters, false);
            initialized = true;
        }
        finally {
            System.Threading.Monitor.Exit(lockObject);
        }
    }
    
    private static byte[] GetModulus() {
        return null;
    }
    
    /// <summary>
    /// Returns false instead of throwing when either argument is null. Otherwise the data is
    /// encoded with the key and the shared transform, with no random generator, and the result must
    /// match the signature exactly.
    /// </summary>
    public static bool Verify(object data, byte[] signature, ulong key) {
        if ((signature == null)) {
            return false;
        }
        if ((data == null)) {
            return false;
        }
        EnsureInitialized();
        byte[] encoded = ObjectEncoder.bzf(data, key, ((Transform)(transform)), ((System.Security.Cryptography.RandomNumberGenerator)(null)));
        return BytesEqual(signature, encoded);
    }

    /// <summary>
    /// Arrays of different lengths return false before any byte is compared.
    /// </summary>
    private static bool BytesEqual(byte[] first, byte[] second) {
        if ((first.Length != second.Length)) {
            return false;
        }
        for (int i = 0; (i < first.Length); i = (i + 1)) {
            if ((first[i] != second[i])) {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Joins each item's encoding, in order, into one buffer that keys the hasher together with the
    /// key value, and then hashes data. A null argument throws, and an empty items array gives an
    /// empty key buffer.
    /// </summary>
    public static byte[] ComputeDigest(object[] items, byte[] data, ulong key) {
        if ((items == null)) {
            throw new System.ArgumentNullException(ResourceStrings.GetResourceText(461348815));
        }
        if ((data == null)) {
            throw new System.ArgumentNullException(ResourceStrings.GetResourceText(461348852));
        }
        byte[] keyBytes;
        using (MemoryStream stream = new MemoryStream()) {
            foreach (object item in items) {
                byte[] encoded = ObjectEncoder.bzf(item);
                stream.Write(encoded, 0, encoded.Length);
            }
            keyBytes = stream.ToArray();
        }
        KeyedHasher hasher = new KeyedHasher(keyBytes, ((long)(key)));
        return hasher.byl(data);
    }
}
