/*
 * Builds a LINQ expression that maps an item entity to its output model. Most fields are copied
 * directly. The category name is read through the Category navigation. Two stock totals are
 * computed by summing available inventory quantities reached through each measure unit's purchase
 * invoice details.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions
{
    public static partial class AsItem
    {
        /// <summary>
        /// Typed as an Expression rather than a Func, so it can be passed to Queryable.Select, or
        /// compiled for in-memory use.
        /// </summary>
        public static Expression<Func<Entities.ItemComponent.Item, Models.ItemComponent.Item.OutputModel>> Model
        {
            get
            {
                // PurchasePrice covers only measure units whose Quantity equals 1, and PurchaseBox
                // covers units above 1, so a unit with Quantity 0 counts toward neither. The
                // Count() checks make empty detail lists add 0. For example, one Quantity-1 unit
                // whose two invoice details carry inventory of 3 and 4 gives a PurchasePrice of 7.
                return u => new Models.ItemComponent.Item.OutputModel()
                {
                    Id = u.Id,
                    Name = u.Name,
                    BoxesBalaita = u.BoxesBalaita,
                    Boxescontainer20 = u.Boxescontainer20,
                    Boxescontainer40 = u.Boxescontainer40,
                    Country = u.Country,
                    Image = u.Image,
                    MinimumQuantity = u.MinimumQuantity,
                    Sizelevel = u.Sizelevel,
                    Tariff = u.Tariff,
                    Weightbox = u.Weightbox,
                    ItemNumber = u.ItemNumber,
                    ItemMeagerUnit = u.ItemMeasureUnits.ToModel(),
                    CategoryId = u.CategoryId,
                    CategoryName = u.Category.Name,
                    AlertInPurchase = u.AlertInPurchase,
                    AlertInSales = u.AlertInSales,
                    NumberAlarmDays = u.NumberAlarmDays,
                    IsSizing = u.IsSizing,
                    PurchasePrice = u.ItemMeasureUnits.Where(x => x.Quantity == 1).Sum(x => x.PurchaseInvoicedetail.Count() > 0 ? x.PurchaseInvoicedetail.Sum(i => i.InventoryDetails.Count() > 0 ? i.InventoryDetails.Sum(z => z.AvailableQuantity) : 0) : 0),
                    
                    PurchaseBox = u.ItemMeasureUnits.Where(x => x.Quantity > 1).Sum(x =>  x.PurchaseInvoicedetail.Count() > 0 ? x.PurchaseInvoicedetail.Sum(i => i.InventoryDetails.Count() > 0 ? i.InventoryDetails.Sum(z => z.AvailableQuantity) : 0) : 0   
                    ),
                   
                };
            }
        }
    }
}
