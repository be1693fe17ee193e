// The strings of this assembly were lost to the obfuscator (StringTable.GetString(int));
// each text below is inferred from its call site.
using System.Collections.Generic;

internal static class StringTable
{
    private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
    {
        { -1561580575, "stream" },                                        // IStreamWrapper: ArgumentNullException paramName
        { -1561580556, "The stream to wrap cannot be null." },            // IStreamWrapper: ArgumentNullException message
        { -1561580650, "Type '{0}' does not declare a public event named '{1}'." }, // WeakEventManagerEx: event not found
        { -1561580612, "handler" },                                       // WeakEventManagerEx.AddHandler
        { -1561580733, "handler" },                                       // WeakEventManagerEx.RemoveHandler
        { -1561581394, "JalvaDor.UI.Windows.Utilities.ResourceStrings" }, // ResourceStrings: resource base name
        { -1561581034, "The capacity must be greater than zero." },       // CircularBuffer ctor: message
        { -1561580996, "capacity" },                                      // CircularBuffer ctor: paramName
        { -1561580605, "startIndex" },                                    // CircularBuffer.ReadAt: paramName
    };

    public static string GetString(int id)
    {
        string text;
        return strings.TryGetValue(id, out text) ? text : string.Empty;
    }
}
