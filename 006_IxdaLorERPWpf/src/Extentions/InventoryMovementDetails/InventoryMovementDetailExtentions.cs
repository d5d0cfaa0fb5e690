/*
 * Converts inventory movement detail data between core models and WPF grid rows. Incoming custom
 * models are split into whole boxes and loose pieces, using the first measure unit whose quantity
 * is above 1 as the pack size. Edited rows go back to input models through one shared expression,
 * which also saves that pack size. Stored output models become rows that carry only the item name
 * and the saved box and piece counts.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryMovementDetails;
using OutputModel = IxdaLor.ERP.Core.Models.InventoryMovementDetails.OutputModel;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;


namespace IxdaLor.ERP.Wpf.Extentions.InventoryMovementDetails;

public static class InventoryMovementDetailExtentions
{
    public static InventoryMovementDetailGridRow ToGridRow(this CustomOutputModel model)
    {
        // With a quantity of 25 and a pack of 12, this gives 2 boxes (the quotient cut down to
        // int) and 1 piece (the remainder). With no unit above 1, all 25 stay as pieces and the
        // boxes are 0.
        return new InventoryMovementDetailGridRow
        {
            Id = model.Id,
            Item = model.Item,
            MeasureUnits = model.MeasureUnits,
            InventoryDetailId = model.InventoryDetailId,
            SizingPiece = model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() == null ? model.Quantity : (model.Quantity % model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity ?? 1),
            SizingBox = (int)(model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() == null ? 0 : model.Quantity / (model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity ?? 1))
        };
    }

    public static IEnumerable<InventoryMovementDetailGridRow> ToGridRows(this IEnumerable<CustomOutputModel> inventoryMovementDetail)
    {
        // The Select is lazy, so each row is built again every time the result is enumerated.
        return inventoryMovementDetail.Select(i => i.ToGridRow());
    }

    public static Expression<Func<InventoryMovementDetailGridRow, InputModel>> ModelInventoryMovement
    {
        // Saves the pack size used for the split. It is the first measure unit above 1, or 1 when
        // there is no such unit, so the stored quantity can be rebuilt as
        // boxes times pack plus pieces.
        get => model => new InputModel
        {
            ItemId = model.Item.Key,
            SizingBoxQuantity = model.SizingBox,
            SizingPieceQuantity = model.SizingPiece,
            InventoryMovementId = model.Id,
            InvoiceDetailId = model.InventoryDetailId,
            SizingBoxMeasureUnitQuantity = model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault() == null ? 1 : model.MeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault().Quantity,
        };
    }

    public static InputModel ToModelInvoce(this InventoryMovementDetailGridRow inventoryMovementDetailGridRow)
    {
        // The expression is compiled again on every call, then run on the single row.
        return ModelInventoryMovement.Compile()(inventoryMovementDetailGridRow);
    }

    public static List<InputModel> ToModelInvoces(this ObservableCollection<InventoryMovementDetailGridRow> inventoryMovementDetailGridRows)

    {
        return inventoryMovementDetailGridRows.Select(b => b.ToModelInvoce()).ToList();
    }

    public static InventoryMovementDetailGridRow OutputModel(this OutputModel model)
    {
        // Only the item name, boxes and pieces are set here, so Id, the item key, measure units
        // and InventoryDetailId keep their defaults.
        return new InventoryMovementDetailGridRow
        {
            SizingBox = (int)model.SizingBoxQuantity,
            Item = new KeyValuePair { Value = model.ItemName },
            SizingPiece = model.SizingPieceQuantity

        };
    }

    public static IEnumerable<InventoryMovementDetailGridRow> ToOutputModel(this IEnumerable<OutputModel> models)
    {
        return models.Select(m => m.OutputModel());
    }
}
