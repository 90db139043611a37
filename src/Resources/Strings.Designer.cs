[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class Strings
{

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Strings()
    {
    }

    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if ((Strings.resourceMan == null))
        {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringResolver.Resolve(-370807055), typeof(Strings).Assembly);
            Strings.resourceMan = temp;
        }
        return Strings.resourceMan;
    }

    internal static global::System.Globalization.CultureInfo GetCulture()
    {
        return Strings.resourceCulture;
    }

    internal static void SetCulture(global::System.Globalization.CultureInfo value)
    {
        Strings.resourceCulture = value;
    }
}
