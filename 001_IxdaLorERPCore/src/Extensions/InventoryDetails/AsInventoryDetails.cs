/*
 * Projects inventory stock lines into several output shapes and supplies stock filters. Model and
 * CustomModel both expose the item as a Key/Value pair together with its measure units. Model adds
 * the inventory name, purchase price, purchase invoice detail id and expiry date. CloseModel
 * flattens the line to ids, quantity, expiry and price. Each expression property has a To* method
 * that compiles it for one object and a plural form that applies it to a sequence. The predicates
 * differ mainly in how they treat zero quantity and expiry.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.InventoryDetails
{
    public static class AsInventoryDetails
    {
        /// <summary>
        /// Stock batch for the batch picker. A stock line carries no batch code, so BatchCode is left
        /// empty and the picker shows its own.
        /// </summary>
        public static Func<InventoryDetail, Models.InventoryDetails.BatchInfoModel> BatchInfoModel =>
            d => new Models.InventoryDetails.BatchInfoModel
            {
                InventoryDetailId = d.Id,
                ExpiryDate = d.ItemExpiryDate,
                AvailableQuantity = d.AvailableQuantity,
                Source = d.Source
            };

        public static Expression<Func<InventoryDetail, CustomOutputModel>> CustomModel
        {
            get
            {
                // Quantity is the line's available quantity, and Id carries the same value as
                // InventoryDetailId.
                return (u => new CustomOutputModel
                {
                    Item = new KeyValuePair
                    {
                        Key = u.Item.Id,
                        Value = u.Item.Name
                    },
                    Quantity = u.AvailableQuantity,
                    InventoryDetailId = u.Id,
                    MeasureUnits = AsItemMeasureUnit.ToMeasureUnitQuantityModels(u.Item.ItemMeasureUnits),
                    Id = u.Id
                });
            }
        }

        public static CustomOutputModel ToCustomModel(this InventoryDetail  inventoryDetail)
            => CustomModel.Compile()(inventoryDetail);

        public static IEnumerable<CustomOutputModel> ToCustomModels(this IEnumerable<InventoryDetail> inventoryDetails)
            => inventoryDetails.Select(i => i.ToCustomModel()).ToList();

        public static Expression<Func<InventoryDetail, OutputModel>> Model
        {
            get
            {
                return (u => new OutputModel
                {
                    Item = new KeyValuePair
                    {
                        Key = u.Item.Id,
                        Value = u.Item.Name
                    },
                    MeasureUnits = AsItemMeasureUnit.ToMeasureUnitQuantityModels(u.Item.ItemMeasureUnits),
                    Quantity = u.AvailableQuantity,
                    InventoryName = u.Inventory.Name,
                    PurchasePrice = u.PurchasePrice,
                    PurchaseInvoiceDetailId= u.PurchaseInvoicedetailId!.Value,
                    ItemExpiryDate = u.ItemExpiryDate == null? null : u.ItemExpiryDate!.Value,
                    Id = u.Id
                });
            }
        }

        public static OutputModel ToModel(this InventoryDetail inventoryDetail)
            => Model.Compile()(inventoryDetail);

        public static IEnumerable<OutputModel> ToModels(this IEnumerable<InventoryDetail> inventoryDetails)
            => inventoryDetails.Select(i => i.ToModel()).ToList();

        public static Expression<Func<InventoryDetail, CloseOutputModel>> CloseModel
        {
            get
            {
                return (u => new CloseOutputModel
                {
                    ItemId = u.Item.Id,
                    Quantity = u.AvailableQuantity,
                    InventoryId = u.InventoryId,
                    ItemExpiryDate = u.ItemExpiryDate == null ? null : u.ItemExpiryDate,
                    PurchasePrice = u.PurchasePrice
                });
            }
        }

        public static CloseOutputModel ToCloseModel(this InventoryDetail inventoryDetail)
            => CloseModel.Compile()(inventoryDetail);

        public static IEnumerable<CloseOutputModel> ToCloseModels(this IEnumerable<InventoryDetail> inventoryDetails)
            => inventoryDetails.Select(i => i.ToCloseModel()).ToList();


        /// <summary>
        /// Keeps only strictly positive quantities, so a line at 0 or below is dropped.
        /// </summary>
        public static Expression<Func<InventoryDetail, bool>> IgnoreZeroQuantity
            => i => i.AvailableQuantity > decimal.Zero;

        /// <summary>
        /// A line is sellable when its state is Available, its quantity is above zero, and it
        /// either has no expiry or expires after today. Dates are compared without their time part,
        /// so an item expiring today is not sellable while one expiring tomorrow is.
        /// </summary>
        public static Expression<Func<InventoryDetail, bool>> Sellable
            => i =>
                    i.State == Models.Enums.InventoryDetails.ItemState.Available
                    &&
                    i.AvailableQuantity > decimal.Zero
                    &&
                    (
                        i.ItemExpiryDate == null
                        ||
                        i.ItemExpiryDate!.Value.Date > DateTime.Now.Date
                    );
        /// <summary>
        /// Unlike IgnoreZeroQuantity this also keeps lines at exactly zero; only negative
        /// quantities are dropped.
        /// </summary>
        public static Expression<Func<InventoryDetail, bool>> GetWithZeroQuantity
           => i => i.AvailableQuantity >= decimal.Zero;
    }
}
