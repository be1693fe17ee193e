/*
 * Works out once, in a static field set during type initialization, whether this assembly carries
 * AllowPartiallyTrustedCallersAttribute, and exposes that cached answer through its single public
 * method. The answer is false on runtimes before major version 4, when any exception is thrown
 * during the scan, or when a matched corlib attribute reports a byte value other than 2.
 */
using System;
using System.Security;

static class PartialTrustCheck
{
    static readonly bool IsFullyTrusted = GetIsFullyTrusted();

    static bool GetIsFullyTrusted()
    {
        try
        {
            if (Environment.Version.Major < 4)
            {
                // .NET 2.0 and lower doesn't even know what APTCA is, so it can't have it.
                return false;
            }

            var myAssembly = typeof(PartialTrustCheck).Assembly;

            var corlib = typeof(System.Security.SecurityCriticalAttribute).Assembly;

            bool usesLevel2 = false;

            foreach (object attrib in myAssembly.GetCustomAttributes(/* inherit = */false))
            {
                if (attrib is AllowPartiallyTrustedCallersAttribute)
                {
                    usesLevel2 = true;
                }
                else
                {
                    var theirAttributeType = attrib.GetType();

                    if (theirAttributeType.Assembly == corlib &&
                        ResourceStrings.GetString(1711079533).Equals(theirAttributeType.FullName, StringComparison.Ordinal))
                    {
                        var attribValue = (byte)theirAttributeType.GetProperty(ResourceStrings.GetString(1711079448)).GetValue(attrib, null);

                        // One mismatched attribute ends the scan with false, even if the
                        // partial-trust attribute was already seen.
                        if (attribValue != (byte)0x02)
                        {
                            return false;
                        }
                    }
                }
            }

            return usesLevel2;
        }
        catch
        {
        }

        return false;
    }

    public static bool AllowsPartialTrust()
    {
        return IsFullyTrusted;
    }

}
