[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class Resources
{
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal Resources()
    {
    }

    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceMan, null))
        {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringTable.GetString(1806840146), typeof(Resources).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }

    internal static global::System.Globalization.CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(global::System.Globalization.CultureInfo value)
    {
        resourceCulture = value;
    }

    internal static byte[] GetImageData()
    {
        object obj = GetResourceManager().GetObject(StringTable.GetString(1806840137), resourceCulture);
        return (byte[])obj;
    }

    internal static byte[] GetHelperBytes()
    {
        object obj = GetResourceManager().GetObject(StringTable.GetString(1806840184), resourceCulture);
        return (byte[])obj;
    }

    internal static byte[] GetDriverBytes()
    {
        object obj = GetResourceManager().GetObject(StringTable.GetString(1806840171), resourceCulture);
        return (byte[])obj;
    }

    internal static byte[] GetLibraryBytes()
    {
        object obj = GetResourceManager().GetObject(StringTable.GetString(1806840090), resourceCulture);
        return (byte[])obj;
    }
}
