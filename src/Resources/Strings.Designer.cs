[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class Resources2
{

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources2()
    {
    }

    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if ((Resources2.resourceMan == null))
        {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringResolver.Resolve(-370807055), typeof(Resources2).Assembly);
            Resources2.resourceMan = temp;
        }
        return Resources2.resourceMan;
    }

    internal static global::System.Globalization.CultureInfo GetCulture()
    {
        return Resources2.resourceCulture;
    }

    internal static void SetCulture(global::System.Globalization.CultureInfo value)
    {
        Resources2.resourceCulture = value;
    }
}
