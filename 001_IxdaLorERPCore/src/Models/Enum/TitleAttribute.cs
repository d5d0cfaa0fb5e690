/*
 * Attribute holding a resource key. Display resolves the key through EnumDisplayResolver.Resolve
 * on every read, so replacing Resolve or changing the culture alters later results.
 */
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;

namespace IxdaLor.ERP.Core.Models.Enum;

public class TitleAttribute : ResourceBasedAttribute
{
    public TitleAttribute(string name) : base(typeof(Resources.Titles))
    {
        Key = name;
    }
    public string Key { get; }

    public override string Display => EnumDisplayResolver.Resolve(Key);
}
