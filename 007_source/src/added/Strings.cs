// Strings lost to the obfuscator: the texts are inferred from the call sites.
using System.Collections.Generic;

/// <summary>String table read by <c>j.az(int)</c> (PropertyCollection argument names).</summary>
internal static class j
{
    static readonly Dictionary<int, string> texts = new Dictionary<int, string>
    {
        { -577602001, "propertyCreator" },
        { -577602012, "propertyNameComparer" },
        { -577601959, "properties" },
        { -577601970, "propertyCreator" },
        { -577601981, "propertyNameComparer" },
    };

    internal static string az(int id) => texts.TryGetValue(id, out var s) ? s : id.ToString();
}

namespace JalvaDor.Contracts
{
    internal static class Resources
    {
        internal const string DebugAssertionMessage = "Debug assertion failed: the operation worker is not set.";

        internal static class ExceptionStrings
        {
            internal const string IDNotFound = "The ID '{0}' was not found.";
        }
    }
}
