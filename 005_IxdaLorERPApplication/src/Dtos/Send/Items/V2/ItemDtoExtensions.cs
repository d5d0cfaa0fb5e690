/*
 * Maps an Item entity, with its category, measure units and barcodes, into the created, updated
 * and deleted event objects. The created and updated builders copy the same field set and share
 * MapItemMeasureUnit for the nested units, and the update builder adds the name captured before
 * the change. ItemMeasureUnits and each unit's BarcodesV2 are enumerated without a null check, so
 * a null collection makes the builder throw. The category and measure unit names are read
 * null-conditionally and come out null when not loaded.
 */
using System.Linq;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Dtos.Send.Items.V2
{
    public static class ItemDtoExtensions
    {
        public static ItemCreatedDto ToCreatedDto(this Item item)
        {
            return new ItemCreatedDto
            {
                ItemId = item.Id,
                Name = item.Name,
                ProductName = item.ProductName,
                EnglishName = item.EnglishName,
                Country = item.Country,
                Weightbox = item.Weightbox,
                Boxescontainer20 = item.Boxescontainer20,
                Boxescontainer40 = item.Boxescontainer40,
                Tariff = item.Tariff,
                MinimumQuantity = item.MinimumQuantity,
                BoxesBalaita = item.BoxesBalaita,
                ItemNumber = item.ItemNumber,
                CategoryId = item.CategoryId,
                CategoryName = item.Category?.Name,
                NumberAlarmDays = item.NumberAlarmDays,
                AlertInPurchase = item.AlertInPurchase,
                AlertInSales = item.AlertInSales,
                IsSizing = item.IsSizing,
                Sizelevel = (int)item.Sizelevel,
                ItemStatus = (int)item.ItemStatus,
                ItemMeasureUnits = item.ItemMeasureUnits.Select(MapItemMeasureUnit).ToList()
            };
        }

        public static ItemUpdatedDto ToUpdatedDto(this Item item, string oldName)
        {
            return new ItemUpdatedDto
            {
                ItemId = item.Id,
                Name = item.Name,
                ProductName = item.ProductName,
                EnglishName = item.EnglishName,
                Country = item.Country,
                Weightbox = item.Weightbox,
                Boxescontainer20 = item.Boxescontainer20,
                Boxescontainer40 = item.Boxescontainer40,
                Tariff = item.Tariff,
                MinimumQuantity = item.MinimumQuantity,
                BoxesBalaita = item.BoxesBalaita,
                ItemNumber = item.ItemNumber,
                CategoryId = item.CategoryId,
                CategoryName = item.Category?.Name,
                NumberAlarmDays = item.NumberAlarmDays,
                AlertInPurchase = item.AlertInPurchase,
                AlertInSales = item.AlertInSales,
                IsSizing = item.IsSizing,
                Sizelevel = (int)item.Sizelevel,
                ItemStatus = (int)item.ItemStatus,
                OldName = oldName,
                ItemMeasureUnits = item.ItemMeasureUnits.Select(MapItemMeasureUnit).ToList()
            };
        }

        /// <summary>
        /// Copies one measure unit with its four prices and converts every entry of BarcodesV2 into
        /// a BarcodeDto; an empty barcode collection gives an empty list.
        /// </summary>
        private static ItemMeasureUnitDto MapItemMeasureUnit(ItemMeasureUnit imu)
        {
            return new ItemMeasureUnitDto
            {
                Id = imu.Id,
                MeasureUnitId = imu.MeasureUnitId,
                MeasureUnitName = imu.MeasureUnit?.Name,
                Quantity = imu.Quantity,
                Price = imu.Price,
                SecondPrice = imu.SecondPrice,
                ThirdPrice = imu.ThirdPrice,
                LastPurchasePrice = imu.LastPurchasePrice,
                Barcodes = imu.BarcodesV2.Select(b => new BarcodeDto
                {
                    Id = b.Id,
                    Value = b.Value,
                    IsDefault = b.IsDefault,
                }).ToList()
            };
        }

        /// <summary>
        /// Copies only the id, name and item number and never touches the measure units, so they
        /// need not be loaded for a delete.
        /// </summary>
        public static ItemDeletedDto ToDeletedDto(this Item item)
        {
            return new ItemDeletedDto
            {
                ItemId = item.Id,
                Name = item.Name,
                ItemNumber = item.ItemNumber
            };
        }
    }
}
