// Added: the string table of JalvaDor.Ftp, lost from the first commit; keyed as the calls are, each text inferred
// from its call site (the node-ID format of FileNodeInfo/NodeIdentityExtensions and the annotation keys of the agents).
using System.Collections.Generic;

internal static class ResourceStrings
{
    static readonly Dictionary<int, string> strings = new Dictionary<int, string>
    {
        // node ID = path + separator (3 chars) + 2 flags + size + "@" + modified
        { -1251514271, "|:|" },
        // FormatKey's suffix: separator, both flags set, no size, "@", no date
        { -1251514241, "|:|YY@" },
        { -1251514290, "@" },
        // an unknown size or date
        { -1251514534, "" },
        { -1251514298, "The item is neither an FTP nor an SFTP item." },
        { -1251514956, "targetProvider" },
        { -1251515001, "targetClient" },
    };

    public static string GetString(int id) => strings[id];
}
