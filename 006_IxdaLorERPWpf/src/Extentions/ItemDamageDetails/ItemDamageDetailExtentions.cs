/*
 * Converts item damage detail grid rows into input models for saving, and output models back into
 * grid rows for display. The input direction goes through one shared expression tree, while the
 * output direction builds rows directly and fills only the display names of the item and
 * inventory, not their keys.
 */
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Wpf.Extentions.ItemDamageDetails;

public static class ItemDamageDetailExtentions
{
    /// <summary>
    /// The getter builds a new expression tree on each access; it reads the Key of the item and
    /// inventory pairs, so a row's selected pairs supply the ids sent in the input model.
    /// </summary>
    public static Expression<Func<ItemDamageDetailGridRow, InputModel>> ModelItemDamage
    {
        get
        {
            return model => new()
            {
                ItemId = model.Item.Key,
                SizingBoxQuantity = model.SizingBox,
                SizingPieceQuantity = model.SizingPiece,
                InventoryId = model.Inventory.Key,
                InventoryDetailId = model.InventoryDetailId
            };
        }
    }

    public static InputModel ToModelItemDamage(this ItemDamageDetailGridRow itemDamageDetail)
    {
        // The expression is compiled on every call, so converting a collection compiles it once
        // per row.
        return ModelItemDamage.Compile().Invoke(itemDamageDetail);
    }

    public static List<InputModel> ToModelItemDamages(this ObservableCollection<ItemDamageDetailGridRow> itemDamageDetails)
    {
        // The list is built right away, so later changes to the observable collection do not
        // affect the returned models.
        return itemDamageDetails.Select(b => b.ToModelItemDamage()).ToList();
    }

    public static ItemDamageDetailGridRow OutputModel(this OutputModel model)
    {
        // Keys for the item and inventory pairs and the inventory detail id are left at their
        // defaults, because only names, quantities and the old quantity come from the output
        // model.
        return new()
        {
            SizingBox = model.SizingBoxQuantity,
            Item = new() { Value = model.ItemName },
            SizingPiece = model.SizingPieceQuantity,
            Inventory = new() { Value = model.InventoryName },
            OldQuantity = model.OldQuantity,
            SizingBoxMeasureUnitQuantity = model.SizingBoxMeasureUnitQuantity
        };
    }

    public static IEnumerable<ItemDamageDetailGridRow> ToOutputModel(this IEnumerable<OutputModel> models)
    {
        return models.Select(m => m.OutputModel());
    }
}
