/*
 * Derives key bytes from a password, salt and iteration count, using Rfc2898DeriveBytes while it
 * can be built and used, and otherwise a ManagedDeriveBytes given the same inputs. A failure of
 * the system type sets a static flag, so every later instance starts on ManagedDeriveBytes.
 */
using System;
using System.Security.Cryptography;

internal sealed class FallbackDeriveBytes : System.Security.Cryptography.DeriveBytes
{
    /// <summary>
    /// Shared by all instances and only ever set to true.
    /// </summary>
    private static volatile bool systemImplementationFailed;
    private System.Security.Cryptography.DeriveBytes inner;
    private readonly byte[] password;
    private readonly byte[] salt;
    private readonly int iterations;
    public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
    {
        this.password = password;
        this.salt = salt;
        this.iterations = iterations;
        if (!systemImplementationFailed)
        {
            try
            {
                inner = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, iterations);
            }
            catch
            {
                systemImplementationFailed = true;
            }
        }
        // Inner is still null here when the flag was already set or the system constructor threw.
        if (inner == null)
        {
            inner = new ManagedDeriveBytes(password, salt, iterations);
        }
    }

    public override byte[] GetBytes(int count)
    {
        byte[] result = null;
        if (!(inner is ManagedDeriveBytes))
        {
            try
            {
                result = inner.GetBytes(count);
            }
            catch
            {
                systemImplementationFailed = true;
            }
        }
        // Result is still null when inner was already ManagedDeriveBytes or the system call threw.
        if (result == null)
        {
            if (!(inner is ManagedDeriveBytes))
                inner = new ManagedDeriveBytes(password, salt, iterations);
            result = inner.GetBytes(count);
        }
        return result;
    }

    public override void Reset()
    {
        // Reset always throws, so each instance keeps producing from where it is.
        throw new System.NotSupportedException();
    }
}
