/*
 * Projects a damage detail, with its item, inventory and item measure units, into an output model.
 * The extension methods compile this expression to convert in-memory entities, either one at a
 * time or as a list that is built immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Extensions.ItemDamageDetails;

public static class AsItemDamageDetail
{
    public static Expression<Func<ItemDamageDetail, OutputModel>> OutputModel
    {
        get
        {
            // The box-size quantity is taken from the first measure unit whose quantity is above
            // 1. If there is none, it falls back to a unit whose quantity is 1, and then to 1. For
            // example, units of 1 and 12 give 12, a single unit of 1 gives 1, and no units give 1,
            // because FirstOrDefault yields 0.
            return u => new OutputModel
            {
                ItemName = u.Item.Name,
                SizingBoxQuantity = u.SizingBoxQuantity,
                SizingPieceQuantity = u.SizingPieceQuantity,
                InventoryName = u.Inventory.Name,
                OldQuantity = u.OldQuantity,
                SizingBoxMeasureUnitQuantity = u.Item.ItemMeasureUnits.Where(c => c.Quantity > 1).Select(c => c.Quantity)
                  .FirstOrDefault() != 0 ? u.Item.ItemMeasureUnits.Where(c => c.Quantity > 1).Select(c => c.Quantity)
                  .FirstOrDefault() : u.Item.ItemMeasureUnits.Where(c => c.Quantity == 1).Select(c => c.Quantity)
                  .FirstOrDefault() != 0 ? u.Item.ItemMeasureUnits.Where(c => c.Quantity == 1).Select(c => c.Quantity)
                  .FirstOrDefault() : 1
            };
        }
    }

    public static OutputModel ToOutputModel(this ItemDamageDetail itemDamageDetail)
    {
        return OutputModel.Compile()(itemDamageDetail);
    }
    public static IEnumerable<OutputModel> ToOutputModel(this IEnumerable<ItemDamageDetail> itemDamageDetails)
    {
        return itemDamageDetails.Select(i => ToOutputModel(i)).ToList();
    }

}
