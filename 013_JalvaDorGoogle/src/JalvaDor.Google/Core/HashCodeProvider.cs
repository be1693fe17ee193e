/*
 * Computes a 64-bit checksum of the executing assembly and caches it. It returns 0 unless the
 * immediate calling assembly is this one and a stack check on the method that called
 * ComputeChecksum passes. On the first call that passes, it builds a byte seed from the assembly's
 * public key token, its simple name and eight interleaved bytes of two 32-bit values. It folds
 * that seed into a ulong with shift-add-xor steps and stores the result in a shared ChecksumState
 * under a lock. ChecksumVerifier separately mixes the metadata tokens of the nested marker types
 * through ChecksumMixer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Provides a method to get an obfuscation-proof checksum of the current assembly.
/// </summary>
static partial class AssemblyChecksum
{
    /// <summary>
    /// Holds the computed checksum.
    /// </summary>
    static ChecksumState s_State = new ChecksumState();

    /// <summary>
    /// Gets an obfuscation-proof checksum of the current assembly.
    /// </summary>
    /// <returns>Checksum of the current assembly.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long ComputeChecksum()
    {
        // GetCallingAssembly inspects the method that called ComputeChecksum; NoInlining on this
        // method keeps that frame, so the answer is not taken from a frame further up.
        var caller = System.Reflection.Assembly.GetCallingAssembly();
        if (caller != typeof(AssemblyChecksum).Assembly || !IsTrustedCaller())
            return 0;

        // The read, compute and store run under one lock, so concurrent first calls cannot both
        // compute and store.
        lock (s_State)
        {
            var hashCode = s_State.GetValue();
            // Zero means not computed yet, so a computed checksum that happened to equal 0 would
            // never be cached and would be recomputed on every call.
            if (hashCode == 0)
            {
                // Generate new hash code.

                var thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();

                // The order of bytes matters: token, then name, then the eight interleaved bytes;
                // reordering them changes the checksum.
                List<byte> seed = new List<byte>();

                // Assembly key

                AssemblyName thisAssemblyName;
                // If GetName throws, the name is parsed from the assembly's display name instead.
                try
                {
                    thisAssemblyName = thisAssembly.GetName();
                }
                catch
                {
                    thisAssemblyName = new AssemblyName(thisAssembly.FullName);
                }

                var assemblyKey = thisAssemblyName.GetPublicKeyToken();
                // An empty token array is treated like null, so nothing is added for it; a null
                // token stays null because null?.Length == 0 is false.
                if (assemblyKey?.Length == 0)
                    assemblyKey = null;

                if (assemblyKey != null)
                    seed.AddRange(assemblyKey);

                // Adds the UTF-16 little-endian bytes of the simple name, two per character, e.g.
                // "Ab" adds 41 00 62 00.
                seed.AddRange(Encoding.Unicode.GetBytes(thisAssemblyName.Name));

                {
                    // Interlocking magic.

                    var field1 = GetMetadataToken(typeof(AssemblyChecksum));
                    var field2 = SeedMarker.GetSeed();

                    // Interleaves the bytes of both values. Example: field1 0x02000005 and field2
                    // 0x11223344 append 02 22 00 44 00 33 05 11.
                    seed.Add((byte)(field1 >> 24));
                    seed.Add((byte)(field2 >> 16));
                    seed.Add((byte)(field1 >> 8));
                    seed.Add((byte)field2);

                    seed.Add((byte)(field1 >> 16));
                    seed.Add((byte)(field2 >> 8));
                    seed.Add((byte)field1);
                    seed.Add((byte)(field2 >> 24));
                }

                ulong hash = 0;
                var count = seed.Count;
                // Per byte: add it, add the value shifted left 20, then xor in the value shifted
                // right 12; ulong arithmetic wraps modulo 2^64. Each seed byte is overwritten with
                // 0 once used.
                for (var i = 0; i != count; i++)
                {
                    hash += seed[i];
                    hash += hash << 20;
                    hash ^= hash >> 12;
                    seed[i] = 0;
                }

                // A final mix spreads the influence of the last bytes over all 64 bits.
                hash += hash << 6;
                hash ^= hash >> 22;
                hash += hash << 30;

                // The unchecked cast reinterprets the ulong bits, so values above long.MaxValue
                // become negative instead of throwing.
                hashCode = unchecked((long)hash);
                hashCode ^= -3777554585704325545L;
                s_State.SetValue(hashCode);
            }

            return hashCode;
        }
    }

    /// <summary>
    /// Determines whether a caller method comes from a trusted origin.
    /// </summary>
    /// <returns>Determination result.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static bool IsTrustedCaller()
    {
        if (!VerifyCallStack())
            return false;

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static bool VerifyCallStack()
    {
        // Counted from here, frame 0 is VerifyCallStack, 1 IsTrustedCaller, 2 ComputeChecksum and
        // 3 the method that called ComputeChecksum; NoInlining on all three keeps this count
        // fixed. GetFrame returns null on a shallower stack, which ends in false.
        var stackTrace = new StackTrace();
        var frame = stackTrace.GetFrame(3);

        var method = frame?.GetMethod();
        var type = method?.DeclaringType;

        // True comes back only when frame 3 has a declaring type that is not RuntimeMethodHandle
        // and that belongs to this assembly.
        if (type == typeof(System.RuntimeMethodHandle))
            return false; // Possible reflection hack.

        if (type == null)
            return false;

        if (type.Assembly != typeof(AssemblyChecksum).Assembly)
            return false; // Possible assembly splicing.

        return true;
    }

    /// <summary>
    /// Gets the metadata token of a type.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <returns>Metadata token.</returns>
    static int GetMetadataToken(Type type)
    {
        return type.MetadataToken;
    }

    sealed partial class ChecksumState
    {
        int m_Part1;
        int m_Part2;

        internal ChecksumState()
        {
            // Starts the cached value at 0, which ComputeChecksum reads as not yet computed.
            SetValue(0);
        }
    }

    sealed class ChecksumVerifier
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeVerificationToken()
        {
            // The result depends on the metadata tokens of ChecksumVerifier, HashMarker,
            // SeedMarker and ProbeMarkerB. Tokens follow type definition order, so adding,
            // removing or reordering types can change it.
            return ChecksumMixer.Combine(
                GetMetadataToken(typeof(ChecksumVerifier)),
                ChecksumMixer.Mix(
                    ChecksumMixer.Fold(GetMetadataToken(typeof(HashMarker)), GetMetadataToken(typeof(SeedMarker))),
                    ChecksumMixer.Mix(GetMetadataToken(typeof(ProbeMarkerB)) ^ -383323529, HashMarker.GetToken())));
        }
    }

    sealed partial class SeedMarker
    {
    }

    sealed class ProbeMarkerA
    {
    }

    sealed class ProbeMarkerB
    {
    }

    sealed class ProbeMarkerC
    {
    }

    sealed partial class HashMarker
    {
    }
}
