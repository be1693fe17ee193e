// Missing from the first commit: the obfuscator's string table of JalvaDor.Amazon.UI.Windows (its texts are lost).
// Keyed as the calls are; each text inferred from its call site.
using System.Collections.Generic;

internal static class StringTable
{
    private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // FileSystemContextMenuProvider: menu texts and key gestures.
        { 47006075, "Get download link" },
        { 47005973, "D" },
        { 47005981, "Control,Shift" },
        { 47005961, "View versions" },
        { 47005986, "V" },
        { 47005994, "Restore deleted objects" },
        // CorsPropertyEditor: the text shown for the CORS rules and its constructor's argument name.
        { 47007205, "(CORS rules)" },
        { 47008409, "getConfigurationAsync" },
        // ImageResources: the resource base name and the image names in ImageResources.resx.
        { 47007504, "JalvaDor.Amazon.UI.Windows.ImageResources" },
        { 47007493, "AmazonCloud" },
        { 47007549, "BucketLarge" },
        { 47007445, "BucketSmall" },
        { 47007437, "AmazonFileSystem" },
        { 47007462, "AmazonBlobStorage" },
        { 47007381, "ShowDeletedObjects" },
        { 47007371, "DeletedFile" },
        { 47007393, "DeletedDirectory" },
    };

    public static string DecryptString(int key)
    {
        return Strings[key];
    }
}
