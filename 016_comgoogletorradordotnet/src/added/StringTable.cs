// Missing from the first commit: the obfuscator's string table of JalvaDor.Google.UI.Windows (its texts are lost).
// Keyed as the calls are; each text inferred from its call site.
using System.Collections.Generic;

internal static class StringTable
{
    private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // ResourceImages: the resource base name and the image names in ResourceImages.resx.
        { -2010399108, "JalvaDor.Google.UI.Windows.ResourceImages" },
        { -2010399231, "GoogleBlobStorage" },
        { -2010399207, "BucketLarge" },
        { -2010399183, "BucketSmall" },
        { -2010402359, "GoogleFileSystem" },
        { -2010402334, "GoogleCloud" },
        // CloudConnectionUiService: the icon index appended to the assembly path.
        { -2010399652, ",0" },
        // CloudConnectionUIProvider: the project type property and the Google provider's value of it.
        { -2010399047, "JalvaDor.ProjectType" },
        { -2010399145, "E0615683-938F-4512-8F68-B09CC4D25FEB" },
        // AclVisibilityConverter: the ACL shown as private or public.
        { -2010399665, "Private" },
        { -2010399658, "Public" },
        // EditOrCreateConnectionDialog (added): the connection string property.
        { -2010399012, "ConnectionString" },
        // ContextMenuProvider: the public link command, its key and modifiers.
        { -2010400611, "Get public link" },
        { -2010400585, "P" },
        { -2010400577, "Control,Shift" },
        // CorsPropertyEditor: the value shown for the CORS rules, and its constructor's parameter name.
        { -2010400297, "(CORS rules)" },
        { -2010400292, "corsConfigurationLoader" },
        // PropertyLoader: the names of the Google properties and the cache control's category.
        { -2010399242, "Content type" },
        { -2010399375, "Cache-Control" },
        { -2010399475, "HTTP" },
        { -2010399439, "ACL" },
        { -2010399535, "Storage class" },
        { -2010399489, "Default object permissions" },
    };

    public static string GetString(int key)
    {
        return Strings[key];
    }
}
