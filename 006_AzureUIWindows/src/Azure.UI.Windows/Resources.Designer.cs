[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
internal sealed class ResourceStrings
{
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal ResourceStrings()
    {
    }

    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if ((resourceMan == null))
        {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Client.Azure.Properties.Resources", typeof(ResourceStrings).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }

    internal static global::System.Globalization.CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(global::System.Globalization.CultureInfo value)
    {
        resourceCulture = value;
    }

    internal static global::System.Drawing.Bitmap GetBitmapOne()
    {
        object obj = GetResourceManager().GetObject("Azure_128", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }

    internal static global::System.Drawing.Bitmap GetBitmapTwo()
    {
        object obj = GetResourceManager().GetObject("Azure_24", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }

    internal static global::System.Drawing.Bitmap GetBitmapThree()
    {
        object obj = GetResourceManager().GetObject("Azure_32", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }

    internal static global::System.Drawing.Bitmap GetBitmapFour()
    {
        object obj = GetResourceManager().GetObject("CloudConnectionAzureAppSk24", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }

    internal static global::System.Drawing.Bitmap GetBitmapFive()
    {
        object obj = GetResourceManager().GetObject("CloudConnectionAzureAppSKRemote24", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }

    internal static global::System.Drawing.Bitmap GetBitmapSix()
    {
        object obj = GetResourceManager().GetObject("CloudConnectionAzurePropertySu24", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }

    internal static global::System.Drawing.Bitmap GetBitmapSeven()
    {
        object obj = GetResourceManager().GetObject("CloudConnectionAzureStorage24", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }

    internal static global::System.Drawing.Bitmap GetBitmapEight()
    {
        object obj = GetResourceManager().GetObject("CloudConnectionBlobPermisUP24", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
    }
}
