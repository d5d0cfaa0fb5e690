/*
 * Builds projections for item damages. One is a header summary of a damage record. Two others turn
 * an inventory stock row into a damage-entry model holding the item, the inventory, the measure
 * units and the available quantity. The second of these also adds barcodes, the origin name and a
 * related damage number. Each expression has matching extension methods that compile it and apply
 * it to one entity, or to a sequence to produce a list that is built immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Models.ItemDamages;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using OutputModel = IxdaLor.ERP.Core.Models.ItemDamages.OutputModel;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Extensions.ItemDamages;

public static class AsItemDamage
{
    public static Expression<Func<ItemDamage, OutputModel>> Model
    {
        get
        {
            // Only the header fields are copied, and the user is reduced to its name. When this
            // runs as a compiled delegate, the user navigation must be loaded, or reading its name
            // throws.
            return u => new OutputModel
            {
                Id = u.Id,
                UserName = u.User.Name,
                Date = u.Date,
                Note = u.Note,
                Number = u.Number,
                TotalPrice = u.TotalPrice,
            };
        }
    }

    public static OutputModel ToModel(this ItemDamage itemDamage)
    {
        // The expression is compiled again on every call before the resulting delegate is invoked
        // on the entity.
        return Model.Compile()(itemDamage);
    }
    public static ICollection<OutputModel> ToModels(this IEnumerable<ItemDamage> itemDamages)
    {
        return itemDamages.Select(i => ToModel(i)).ToList();
    }



    public static Expression<Func<Entities.InventoryDetails.InventoryDetail, CustomDamageModel>> DamageModel
    {
        get
        {
            // The item and the inventory each become id/name pairs, and the available quantity
            // passes through TrimDecimal before it is exposed as the quantity.
            return u => new CustomDamageModel
            {
                Item = new KeyValuePair
                {
                    Key = u.Item.Id,
                    Value = u.Item.Name
                },
                MeasureUnits = u.Item.ItemMeasureUnits
               .ToMeasureUnitQuantityModels(),
                Quantity = u.AvailableQuantity.TrimDecimal(),
                InventoryDetailId = u.Id,
                ExpirationDate = u.ItemExpiryDate == null ? null : u.ItemExpiryDate
                ,
                Inventory = new KeyValuePair
                {
                    Key = u.InventoryId,
                    Value = u.Inventory.Name
                },
            };
        }
    }

    public static CustomDamageModel ToDamageModel(this Entities.InventoryDetails.InventoryDetail inventoryDetail)
    {
        return DamageModel.Compile()(inventoryDetail);
    }
    public static IEnumerable<CustomDamageModel> ToDamageModels(this IEnumerable<Entities.InventoryDetails.InventoryDetail> inventoryDetails)
    {
        return inventoryDetails.Select(i => ToDamageModel(i)).ToList();
    }




    public static Expression<Func<Entities.InventoryDetails.InventoryDetail, CustomDamageModelV2>> DamageModelV2
    {
        get
        {
            // Barcodes holds one entry per measure unit: that unit's first default barcode value,
            // or null when it has none. For example, two units with only one default barcode
            // between them give a list of two entries, one of them null. ItemAdjustment is the
            // number of the damage record that owns the item's first damage detail, or 0 when the
            // item has no damage details.
            return u => new CustomDamageModelV2
            {
               
                Item = new Core.Models.ItemDamageModel
                {
                    Item = new KeyValuePair
                    {
                        Key = u.Item.Id,
                        Value = u.Item.Name,
                    },
                    Barcodes = u.Item.ItemMeasureUnits.Select(it => it.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()).ToList(),
                    OrigenNumber = u.Item.OrigenNumber.Name
                },
                MeasureUnits = u.Item.ItemMeasureUnits
               .ToMeasureUnitQuantityModels(),
                Quantity = u.AvailableQuantity.TrimDecimal(),
                InventoryDetailId = u.Id,
                ExpirationDate = u.ItemExpiryDate == null ? null : u.ItemExpiryDate
                ,
                Inventory = new KeyValuePair
                {
                    Key = u.InventoryId,
                    Value = u.Inventory.Name
                },
                ItemAdjustment = (u.Item.ItemDamageDetails.Any() == true ? u.Item.ItemDamageDetails.First().ItemDamage.Number : 0),
            };
        }
    }

    public static CustomDamageModelV2 ToDamageModelV2(this Entities.InventoryDetails.InventoryDetail inventoryDetail)
    {
        return DamageModelV2.Compile()(inventoryDetail);
    }
    public static IEnumerable<CustomDamageModelV2> ToDamageModelsV2(this IEnumerable<Entities.InventoryDetails.InventoryDetail> inventoryDetails)
    {
        // ToList runs every conversion immediately, so each entity's navigations must already be
        // available when this is called.
        return inventoryDetails.Select(i => ToDamageModelV2(i)).ToList();
    }



}
