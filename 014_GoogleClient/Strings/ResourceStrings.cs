// The string table of JalvaDor.Google.Client (lost): keyed as the calls are, each text inferred from its call site.
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("JalvaDor.Google.Client")]

internal static class ResourceStrings
{
    static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // SharedKeyAuthenticator: the header that carries the signature and its "scheme access:signature" format.
        { 456129956, "Authorization" },
        { 456130000, "{0} {1}:{2}" },
        // CloudObject.GetSharedAccessSignature: the resource type of an object (the bucket's is the literal "BUCKET").
        { 456127832, "OBJECT" },
    };

    public static string hm(int key) => Strings[key];

    public static string Get(int key) => Strings[key];
}
