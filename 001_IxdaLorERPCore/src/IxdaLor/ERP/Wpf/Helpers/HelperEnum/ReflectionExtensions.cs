/*
 * Gets display text for any value by finding a member named like its ToString result and reading
 * that member's ResourceBasedAttribute.Display.
 */
using System.Reflection;

namespace IxdaLor.ERP.Wpf.Helpers.HelperEnum;

public static class ReflectionExtensions
{
    public static string DisplayName<TSource>(this TSource source)
    {
        if (source == null)
            return string.Empty;

        var t = source.GetType();
        var name = source.ToString() ?? string.Empty;

        // Properties are checked before fields. Enum members are fields, so they reach the second
        // lookup. A missing member or attribute falls back to the raw name.
        var p = t.GetRuntimeProperty(name);
        if (p != null)
            return p.GetCustomAttribute<ResourceBasedAttribute>()?.Display ?? name;

        var f = t.GetRuntimeField(name);
        return f?.GetCustomAttribute<ResourceBasedAttribute>()?.Display ?? name;
    }
}
