/*
 * Extension that gives an enum value its display text from its TitleAttribute, falling back to the
 * value's own name.
 */
using System.Reflection;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;

namespace IxdaLor.ERP.Core.Models.Enum;

public static class EnumDisplayExtensions
{
    public static string DisplayName(this System.Enum value)
    {
        // For a value with no declared member, GetField finds nothing, the null-conditional chain
        // yields no attribute, and the method returns ToString.
        var field = value.GetType().GetField(value.ToString());
        // يبحث تلقائياً داخل Core.Resources إذا كان Key فقط
        var attr = field?.GetCustomAttribute<TitleAttribute>();
        return !string.IsNullOrWhiteSpace(attr?.Display) ? attr.Display : value.ToString();
    }
}
