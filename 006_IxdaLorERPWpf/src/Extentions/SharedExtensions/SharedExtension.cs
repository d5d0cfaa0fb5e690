/*
 * Small string helpers for display: shortening long text and turning a bool into localized yes/no
 * text.
 */
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.Extentions.SharedExtensions;

public static class SharedExtension
{
    /// <summary>
    /// Keeps the first max characters and appends three dots, so a string of length 60 with max 50
    /// becomes 53 characters; strings of length max or shorter come back unchanged.
    /// </summary>
    public static string Ellipse(this string value, int max = 50)
    {
        if(value.Length > max)
        {
            return value[..max] + "...";
        }
        return value;
    }

    /// <summary>
    /// False maps to the "NoText" resource and true to "YesText", both looked up through
    /// TranslationSource.Instance.
    /// </summary>
    public static string Translate(this bool value)
    {
        if (!value)
            return TranslationSource.Instance["NoText"];
        return TranslationSource.Instance["YesText"];
    }
}
