/*
 * Turns measure unit output models into shared KeyValuePair items, with Id as Key and Name as
 * Value, either singly or as a lazily projected sequence that keeps input order.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Wpf.Extentions.ItemComponent.Item
{
    public static class MeagureUnitExtentions
    {
        public static KeyValuePair KeyValuePair(this OutputModel model)
                      => new()
                      {
                          Key = model.Id,
                          Value = model.Name
                      };
        public static IEnumerable<KeyValuePair> ToKeyValuePair(
            this IEnumerable<OutputModel> items)
                      => items.Select(i => i.KeyValuePair());
    }
}
