/*
 * Flattens three item-related models (sales, measure unit with quantity, and its custom variant)
 * into plain KeyValuePair entries, and wraps sequences of them in ObservableCollection instances
 * for UI binding. Each single-model method copies only Key and Value from the model's Item;
 * everything else on the model is dropped. Each collection method passes the matching single-model
 * method as a method group to Select. The ObservableCollection constructor then enumerates the
 * sequence at once, so the returned list does not change when the source changes later.
 */
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;
using System.Collections.ObjectModel;

namespace IxdaLor.ERP.Wpf.Extentions;
public static class ItemsSameBarcodeExtention
{
    /// <summary>
    /// Reads model.Item without a null check, so a model whose Item is null throws
    /// NullReferenceException.
    /// </summary>
    public static KeyValuePair SalesModelToKeyValuePair(this Core.Models.ItemComponent.Item.SalesModel model)
    {
        return new KeyValuePair()
        {
            Key = model.Item.Key,
            Value = model.Item.Value,

        };
    }
    public static ObservableCollection<KeyValuePair> ConverSalesModelToKeyValuePair(this IEnumerable<Core.Models.ItemComponent.Item.SalesModel> model)
    {
        // The projection runs here, once per element, in source order; an empty input gives an
        // empty collection.
        return new ObservableCollection<KeyValuePair>(model.Select(SalesModelToKeyValuePair));
    }
    public static KeyValuePair MeasureUnitWQuntityModelToKeyValuePair(this Core.Models.ItemComponent.Item.MeasureUnitWQuntityModel model)
    {
        return new KeyValuePair()
        {
            Key = model.Item.Key,
            Value = model.Item.Value,

        };
    }
    public static ObservableCollection<KeyValuePair> ConverMeasureUnitWQuntityModelToKeyValuePair(this IEnumerable<Core.Models.ItemComponent.Item.MeasureUnitWQuntityModel> model)
    {
        return new ObservableCollection<KeyValuePair>(model.Select(MeasureUnitWQuntityModelToKeyValuePair));
    }
    public static KeyValuePair MeasureUnitWQuntityModelCostomToKeyValuePair(this Core.Models.ItemComponent.Item.MeasureUnitWQuntityModelCostom model)
    {
        return new KeyValuePair()
        {
            Key = model.Item.Key,
            Value = model.Item.Value,

        };
    }
    public static ObservableCollection<KeyValuePair> ConverMeasureUnitWQuntityModelCostomToKeyValuePair(this IEnumerable<Core.Models.ItemComponent.Item.MeasureUnitWQuntityModelCostom> model)
    {
        return new ObservableCollection<KeyValuePair>(model.Select(MeasureUnitWQuntityModelCostomToKeyValuePair));
    }
}
