using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCodeAttribute()]
internal sealed class ResourceImages {
    
    private static ResourceManager ResourceMan;
    
    private static CultureInfo resourceCulture;
    
    internal ResourceImages() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static ResourceManager GetResourceManager() {
        if ((ResourceMan == null)) {
            ResourceManager temp = new ResourceManager(StringTable.GetString(-2010399108), typeof(ResourceImages).Assembly);
            ResourceMan = temp;
        }
        return ResourceMan;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static CultureInfo GetResourceCulture() {
        return resourceCulture;
    }
    
    internal static void SetResourceCulture(CultureInfo value) {
        resourceCulture = value;
    }
    
    internal static System.Drawing.Bitmap GetBlobStorageBitmap() {
        object obj = GetResourceManager().GetObject(StringTable.GetString(-2010399231), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static System.Drawing.Bitmap GetConnectionBitmap() {
        object obj = GetResourceManager().GetObject(StringTable.GetString(-2010399207), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static System.Drawing.Bitmap GetSupportBitmap() {
        object obj = GetResourceManager().GetObject(StringTable.GetString(-2010399183), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static System.Drawing.Bitmap GetFileSystemBitmap() {
        object obj = GetResourceManager().GetObject(StringTable.GetString(-2010402359), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
    
    internal static System.Drawing.Bitmap GetCloudBitmap() {
        object obj = GetResourceManager().GetObject(StringTable.GetString(-2010402334), resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }
}
