/*
 * Settable key-to-text lookup. By default it reads the Titles resources in Titles.Culture and
 * returns the key itself when no entry exists.
 */
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Core.Models.Enum;

public static class EnumDisplayResolver
{
    public static Func<string, string> Resolve { get; set; }
        = key => Titles.ResourceManager.GetString(key, Titles.Culture) ?? key;
}
