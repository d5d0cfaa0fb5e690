/*
 * Turns item damage models into grid rows for the item damage screens. Three near-identical
 * methods cover the plain, V2 and V3 model and row types, and each splits a total quantity into
 * whole boxes and leftover pieces using the item's measure units. A separate pair maps damage
 * document summaries into the main damage grid. Every collection method projects lazily, so rows
 * are built only when the result is enumerated.
 */
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemDamages;
using OutputModel = IxdaLor.ERP.Core.Models.ItemDamages.OutputModel;
using IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Wpf.Extentions.ItemDamages;

public static class ItemDamageExtention
{
    /// <summary>
    /// The box size is the first measure unit whose Quantity is above 1, found again for each use.
    /// With units 1 and 12 and Quantity 30, SizingPiece is 30 % 12 = 6 and SizingBox is 30 / 12 =
    /// 2. With no unit above 1, all 30 go to SizingPiece and SizingBox is 0. The box count is cast
    /// to int, so any fractional part is dropped.
    /// </summary>
    public static InventoryDetailGridRow ToGridRow(this CustomDamageModel model)
    {

        return new()
        {
            Item = model.Item,
            MeasureUnits = model.MeasureUnits,
            InventoryDetailId = model.InventoryDetailId,
            ItemAdjustment = model.ItemAdjustment,
            SizingPiece = model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() is null ? model.Quantity : model.Quantity %
            model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity ?? 1,
            SizingBox = (int)(
            model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() is null ? 0 :
            model.Quantity / (model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity ?? 1)),
            ExpirationDate = model.ExpirationDate,
            Inventory = model.Inventory,
        };
    }
    /// <summary>
    /// Each model is converted only when the result is enumerated, and again on each further
    /// enumeration.
    /// </summary>
    public static IEnumerable<InventoryDetailGridRow> ToGridRows(this IEnumerable<CustomDamageModel> inventoryDetail)
    {
        return inventoryDetail.Select(i => i.ToGridRow());
    }

    /// <summary>
    /// Same box and piece split as ToGridRow, applied to the V2 model and row types.
    /// </summary>
    public static InventoryDetailGridRowV2 ToGridRowV2(this CustomDamageModelV2 model)
    {

        return new()
        {
            Item = model.Item,
            MeasureUnits = model.MeasureUnits,
            InventoryDetailId = model.InventoryDetailId,
            ItemAdjustment = model.ItemAdjustment,
            SizingPiece = model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() is null ? model.Quantity : model.Quantity %
            model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity ?? 1,
            SizingBox = (int)(
            model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() is null ? 0 :
            model.Quantity / (model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity ?? 1)),
            ExpirationDate = model.ExpirationDate,
            Inventory = model.Inventory,
        };
    }
    public static IEnumerable<InventoryDetailGridRowV2> ToGridRowsV2(this IEnumerable<CustomDamageModelV2> inventoryDetail)
    {
        return inventoryDetail.Select(i => i.ToGridRowV2());
    }

    /// <summary>
    /// Same box and piece split as ToGridRow, applied to the V3 model and row types.
    /// </summary>
    public static InventoryDetailGridRowV3 ToGridRowV3(this CustomDamageModelV3 model)
    {

        return new()
        {
            Item = model.Item,
            MeasureUnits = model.MeasureUnits,
            InventoryDetailId = model.InventoryDetailId,
            ItemAdjustment = model.ItemAdjustment,
            SizingPiece = model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() is null ? model.Quantity : model.Quantity %
            model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity ?? 1,
            SizingBox = (int)(
            model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() is null ? 0 :
            model.Quantity / (model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity ?? 1)),
            ExpirationDate = model.ExpirationDate,
            Inventory = model.Inventory,
        };
    }
    public static IEnumerable<InventoryDetailGridRowV3> ToGridRowsV3(this IEnumerable<CustomDamageModelV3> inventoryDetail)
    {
        return inventoryDetail.Select(i => i.ToGridRowV3());
    }


    /// <summary>
    /// Copies only the summary fields of a damage document (id, number, user, date, note and total
    /// price) into a grid row.
    /// </summary>
    public static ItemDamageGridRow Grid(this OutputModel model)
    {
        return new()
        {
            Id = model.Id,
            TotalPrice = model.TotalPrice,
            Number = model.Number,
            UserName = model.UserName,
            Date = model.Date,
            Note = model.Note,
        };
    }
    /// <summary>
    /// The projection is deferred, so each row is built when the sequence is enumerated.
    /// </summary>
    public static IEnumerable<ItemDamageGridRow> ToGrid(this IEnumerable<OutputModel> purchaseInvoice)
    {
        return purchaseInvoice.Select(i => i.Grid());
    }


}
