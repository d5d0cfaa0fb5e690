/*
 * Builds Item projections and filters: a fast-menu shape with one default barcode per unit, a
 * conversion that combines an item's piece and box units with the purchase values of an import
 * row, and predicates on the deleted flag. The expression properties are rebuilt on each read,
 * while the Model delegate is compiled once for the type.
 */
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using OutputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel;


namespace IxdaLor.ERP.Core.Extensions
{
    public static partial class AsItem
    {

        /// <summary>
        /// Barcodes gets one entry per measure unit, in unit order. A unit with no default barcode
        /// adds null, so the list length equals the unit count.
        /// </summary>
        public static Expression<Func<Item, FastMenuItemModel>> FastMenuItemModel =>
            u => new FastMenuItemModel
            {
                Item      = u.ToKeyValuePair(),
                Barcodes  = u.ItemMeasureUnits
                    .Select(i => i.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value)
                        .FirstOrDefault()).ToList(),
                IsSizing  = u.IsSizing
            };

        /// <summary>
        /// Compiling once when the type initializes avoids compiling the Model expression on every
        /// conversion.
        /// </summary>
        private static readonly Func<Item, OutputModel> _modelCompiled = Model.Compile();


        public static ImportAlShelPurshaseInvoice ImportAlShel(this Item model, ImportAlShelPurshaseInvoice im)
        {
            // The piece unit is the first one with Quantity 1 and the box unit the first with
            // Quantity above 1; if either is missing, its fields below keep their default values.
            var pice = model.ItemMeasureUnits.Where(i => i.Quantity == 1).FirstOrDefault();
            var boxx = model.ItemMeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault();

            // Sales prices and box size come from the item's units, while quantities, purchase
            // prices, expiry and index are copied unchanged from im. IsExsist starts false on
            // every result.
            return new ImportAlShelPurshaseInvoice
            {
                ItemName          = model.Name,
                ItemNumber        = model.ItemNumber,
                Barcode           = pice?.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
                SalesPicePrice    = pice?.Price ?? default,
                SalesBoxPrice     = boxx?.Price ?? default,
                QuantityOfBox     = boxx?.Quantity ?? default,
                Id                = model.Id,
                IsExsist          = false,
                BoxQuantity       = im.BoxQuantity,
                ExpiryDate        = im.ExpiryDate,
                Index             = im.Index,
                PiceQuantity      = im.PiceQuantity,
                PurshaseBoxPrice  = im.PurshaseBoxPrice,
                PurshasePicePrice = im.PurshasePicePrice
            };
        }


        /// <summary>
        /// Every item receives the same im values, so the rows differ only in their item-derived
        /// fields.
        /// </summary>
        public static List<ImportAlShelPurshaseInvoice> ToImportAlShel(
            this ICollection<Item> items, ImportAlShelPurshaseInvoice im)
        {
            return items.Select(i => i.ImportAlShel(im)).ToList();
        }

        public static Expression<Func<Item, bool>> IgnoreDeleted =>
            s => !s.IsDeleted;

        public static Expression<Func<Item, bool>> OnlyDeleted =>
            s => s.IsDeleted;

        /// <summary>
        /// Matches every item, deleted or not, for callers that need a filter argument but no
        /// filtering.
        /// </summary>
        public static Expression<Func<Item, bool>> GetAll =>
            s => s.IsDeleted || !s.IsDeleted;
    }
}
