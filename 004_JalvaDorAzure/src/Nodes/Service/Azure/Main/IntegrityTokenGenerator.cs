using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

static partial class IntegrityTokenGenerator
{
	sealed partial class LockedTokenState
	{
		int uk;
		int ul;

		/// <summary>
		/// Starts the state by passing 0, the same value ComputeIntegrityToken tests for before it
		/// builds a token.
		/// </summary>
		internal LockedTokenState()
		{
			um(0);
		}
	}

	/// <summary>
	/// This single shared instance also serves as the lock, so concurrent callers compute the token
	/// one at a time.
	/// </summary>
	static LockedTokenState tokenState = new LockedTokenState();

	/// <summary>
	/// Returns a unique key for the assembly.
	/// </summary>
	/// <returns>
	/// 0 if the caller validation has failed.
	/// </returns>
	[MethodImpl (MethodImplOptions.NoInlining)]
	internal static long ComputeIntegrityToken ()
	{
		// NoInlining keeps this method a real frame, so GetCallingAssembly reports the true
		// caller. Calls from any other assembly get 0.
		if (Assembly.GetCallingAssembly () != typeof (IntegrityTokenGenerator).Assembly)
			return 0;

		if (!ValidateCaller ())
			return 0;

		ulong hash;

		lock (tokenState)
		{
			// Cache it as the key should be the same within a single run.
			long k = tokenState.um ();
			if (k == 0)
			{
				var a = Assembly.GetExecutingAssembly ();

				var binaryKey = new List<byte> ();

				// Fetch a public key token.
				var an = default (AssemblyName);
				try
				{
					an = a.GetName ();
				}
				catch
				{
					an = new AssemblyName (a.FullName);
				}

				var publicKeyToken = an.GetPublicKeyToken ();
				// An empty public key token counts as absent, so such an assembly adds no token
				// bytes to the key.
				if (publicKeyToken != null && publicKeyToken.Length == 0)
					publicKeyToken = null;
				if (publicKeyToken != null)
					binaryKey.AddRange (publicKeyToken);

				// Fetch the name of the assembly.
				binaryKey.AddRange (Encoding.Unicode.GetBytes (an.Name));

				// Fetch the name of the type and magic constant.

				int mdToken = GetMetadataToken (typeof (IntegrityTokenGenerator));

				int rnd = TokenProbeFirst.ur ();

				// The bytes of the metadata token and of rnd are interleaved in a fixed order, and
				// each of the four bytes of each value is used once.
				binaryKey.Add ((byte)(mdToken >> 24));
				binaryKey.Add ((byte)(rnd >> 16));
				binaryKey.Add ((byte)(mdToken >> 8));
				binaryKey.Add ((byte)rnd);

				binaryKey.Add ((byte)(mdToken >> 16));
				binaryKey.Add ((byte)(rnd >> 8));
				binaryKey.Add ((byte)mdToken);
				binaryKey.Add ((byte)(rnd >> 24));

				int len = binaryKey.Count;
				hash = 0;
				// For each byte, the loop adds the byte, adds the value shifted left by 20, then
				// XORs the result with itself shifted right by 12. Starting from 0 with byte 1,
				// this gives 1, then 1048577, then 1048577 ^ 256 = 1048833.
				for (int i = 0; i != len; ++i)
				{
					hash += (byte)binaryKey[i];
					hash += hash << 20;
					hash ^= hash >> 12;

					// Destroy the binary key.
					binaryKey[i] = default (byte);
				}
				hash += hash << 6;
				hash ^= hash >> 22;
				hash += hash << 30;

				// Incorporate the assembly key.
				k = (long)hash ^ -2848836513292639920;

				tokenState.um (k);
			}

			return k;
		}
	}

	[MethodImpl (MethodImplOptions.NoInlining)]
	static bool ValidateCaller ()
	{
		if (!IsCalledFromOwnAssembly ())
			return false;

		return true;
	}

	[MethodImpl (MethodImplOptions.NoInlining)]
	static bool IsCalledFromOwnAssembly ()
	{
		var st = new StackTrace ();
		// Frame 0 is this method, frame 1 is ValidateCaller and frame 2 is ComputeIntegrityToken,
		// so frame 3 is the code that called it. NoInlining on all three methods keeps that
		// numbering.
		var sf = st.GetFrame (3);
		var m = sf == null ? null : sf.GetMethod ();
		var t = m == null ? null : m.DeclaringType;

		// The check fails for a frame declared on RuntimeMethodHandle, a missing frame or method,
		// or a type from another assembly.
		if (t == typeof (RuntimeMethodHandle))
			return false;

		if (t == null)
			return false;

		if (t.Assembly != typeof (IntegrityTokenGenerator).Assembly)
			return false;

		return true;
	}

	class TokenSeedCalculator
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		internal static int ComputeSeed ()
		{
			return bx.uo (
				GetMetadataToken (typeof (TokenSeedCalculator)),
				bx.uq (
					bx.up (GetMetadataToken (typeof (TokenProbeFifth)), GetMetadataToken (typeof (TokenProbeFirst))),
					bx.uq (GetMetadataToken (typeof (TokenProbeThird)) ^ 2040733427, TokenProbeFifth.uv ())));
		}
	}

	/// <summary>
	/// Metadata tokens are fixed for a given build of the assembly, so values derived from them
	/// stay the same from run to run.
	/// </summary>
	static int GetMetadataToken (Type type)
	{
		return type.MetadataToken;
	}

	partial class TokenProbeFirst
	{
	}

	class TokenProbeSecond
	{
	}

	class TokenProbeThird
	{
	}

	class TokenProbeFourth
	{
	}

	partial class TokenProbeFifth
	{
	}
}
