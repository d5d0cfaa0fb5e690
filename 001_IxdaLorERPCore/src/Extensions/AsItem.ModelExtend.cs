using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemGroupItems;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions
{
    public static partial class AsItem
    {       
        #region Mapper

        /// <summary>
        /// Exposed as an expression tree rather than a compiled delegate so a LINQ provider can
        /// translate the whole projection, including the nested Any and Where calls, into a single
        /// query.
        /// </summary>
        public static Expression<Func<Item, ExtendOutputModel>> ModelExtend
        {
            get
            {
                // IsMovement is true only when no measure unit has any stock movement and the item
                // belongs to no item group; any movement or group membership makes it false. A
                // null LockerId or OrigenNumberId yields an empty KeyValuePair instead of reading
                // the navigation. Units with Quantity 1 go to FirstMeasureUnits and units above 1
                // go to SecondMeasureUnits, so a unit with Quantity 0 or below appears in neither
                // list. The category path reads Category, Parent and Parent.Parent, giving three
                // levels; a missing parent yields an empty KeyValuePair.
                return u => new ExtendOutputModel()
                {
                    Id = u.Id,
                    Name = u.Name,
                    BoxesBalaita = u.BoxesBalaita,
                    Boxescontainer20 = u.Boxescontainer20,
                    Boxescontainer40 = u.Boxescontainer40,
                    CategoryName=u.Category.Name,
                    Country = u.Country,
                    Image = u.Image,
                    MinimumQuantity = u.MinimumQuantity,
                    Sizelevel= u.Sizelevel,
                    Tariff= u.Tariff,
                    Weightbox = u.Weightbox,
                    ItemNumber = u.ItemNumber,
                    CategoryId = u.CategoryId,
                    NumberAlarmDays = u.NumberAlarmDays,
                    AlertInPurchase = u.AlertInPurchase,
                    AlertInSales = u.AlertInSales,
                    IsSizing = u.IsSizing,
                    Locker = u.LockerId == null ? new() : new KeyValuePair()
                    {
                        Key = u.Locker.Id,
                        Value = u.Locker.Name,
                    },
                    OrigenNumber = u.OrigenNumberId == null ? new() : new KeyValuePair()
                    {
                        Key = u.OrigenNumberId.Value,
                        Value = u.OrigenNumber.Name,
                    },
                    IsMovement = u.ItemMeasureUnits.Any(i => i.ItemMovements.Any()) || u.ItemGroupItems.Any() ? false : true,
                    ItemMeasureUnits = u.ItemMeasureUnits.ToModel().ToList(),
                    FirstMeasureUnits = u.ItemMeasureUnits.Where(i => i.Quantity == 1).Select(m => m.MeasureUnit).ToListKeyPair(),
                    SecondMeasureUnits = u.ItemMeasureUnits.Where(i => i.Quantity > 1).Select(m => m.MeasureUnit).ToListKeyPair(),
                    Categories = AsCategory.OutputModel(u.Category).Categories.ToList(),
                    FirstCategorys = AsCategory.ListKeyPair(u.Category),
                    SecondCategorys = u.Category.Parent == null ? new() : AsCategory.ToKeyValuePair(u.Category.Parent),
                    ThirdCategorys = u.Category.Parent == null || u.Category.Parent.Parent == null ? new() : AsCategory.ToKeyValuePair(u.Category.Parent.Parent),
                };
            }
        }
        
        #endregion
    }
}
