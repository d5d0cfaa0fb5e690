/*
 * Converts measure-unit entities into output and summary models, and converts imported unit rows
 * into import input models. Two styles exist side by side: plain methods that read the entity
 * directly, and expression properties that can be handed to a query provider or compiled and
 * invoked for a single object. The single-object methods backed by an expression compile it again
 * on every call, and the list methods call them once per element.
 */
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using OutputModel = IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.OutputModel;
using ImportInputModel = IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel;


namespace IxdaLor.ERP.Core.Extensions
{
    public static class AsItemMeasureUnit
    {

        #region metod two
        /// <summary>
        /// Barcode is the value of the default barcode, or null if none is marked. AllBarcodes
        /// lists the default barcode first, then the rest in ascending value order, separated by ";
        /// ".
        /// </summary>
        public static OutputModel Model(this ItemMeasureUnit u)
        {
            // LastPurchasePrice uses a fallback only when the stored value is 0. It then takes the
            // Price of the invoice detail whose invoice has the latest Date, and stays 0 if the
            // unit has no details. Example: stored 0 with details priced 5 and 7, where 7 is on
            // the later invoice, gives 7. A stored value of 4 gives 4 whatever the invoices hold.
            return new OutputModel
            {
                Id              = u.Id,
                Barcode         = u.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
                AllBarcodes     = string.Join("; ", u.BarcodesV2.OrderByDescending(b => b.IsDefault).ThenBy(b => b.Value).Select(b => b.Value)),
                Quantity        = u.Quantity,
                MeasureUnitId   = u.MeasureUnit.Id,
                MeasureUnitName = u.MeasureUnit.Name,
                Price           = u.Price,
                SecondPrice     = u.SecondPrice,
                ThirdPrice      = u.ThirdPrice,
                LastPurchasePrice  =u.LastPurchasePrice == 0 ? u.PurchaseInvoicedetail.OrderByDescending(c => c.PurchaseInvoice.Date).FirstOrDefault() == null ? u.LastPurchasePrice : u.PurchaseInvoicedetail.OrderByDescending(c => c.PurchaseInvoice.Date).FirstOrDefault().Price : u.LastPurchasePrice

            };
        }

        /// <summary>
        /// Keeps the source order and returns an empty list for an empty collection.
        /// </summary>
        public static ICollection<OutputModel> ToModel(this ICollection<ItemMeasureUnit> items)
        {
            return items.Select(i => i.Model()).ToList();
        }
        #endregion metod two

        #region metod one
        /// <summary>
        /// Carries only the unit, as a key/value pair, and its quantity, with no prices or
        /// barcodes.
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<ItemMeasureUnit, ItemMeasureUnitModel>> MeasureUnitModel =>
           u => new ItemMeasureUnitModel
           {
               MeasureUnit = u.MeasureUnit.ToKeyValuePair(),
               Quantity = u.Quantity
           };


        public static ItemMeasureUnitModel ToMeasureUnitModel(
           this ItemMeasureUnit itemMeasureUnit)
        {
            // The expression is compiled anew on each call, so converting a list compiles it once
            // per element.
            return MeasureUnitModel.Compile().Invoke(itemMeasureUnit);
        }


        public static ICollection<ItemMeasureUnitModel> ToMeasureUnitModels(this
              IEnumerable<ItemMeasureUnit> itemMeasureUnits)
        {
            return itemMeasureUnits.Select(b => b.ToMeasureUnitModel()).ToList();
        }

        /// <summary>
        /// Unlike Model, LastPurchasePrice here is the stored value with no invoice fallback, so a
        /// stored 0 stays 0.
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<ItemMeasureUnit, ItemMeasureUnitModel>> MeasureUnitQuantityModel =>
          u => new ItemMeasureUnitModel
          {
              Quantity = u.Quantity,
              Price = u.Price,
              SecondPrice = u.SecondPrice,
              ThirdPrice = u.ThirdPrice,
              Barcode = u.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
              LastPurchasePrice = u.LastPurchasePrice,

          };


        public static ItemMeasureUnitModel ToMeasureUnitQuantityModel(
          this ItemMeasureUnit itemMeasureUnit)
        {
            return MeasureUnitQuantityModel.Compile().Invoke(itemMeasureUnit);
        }


        public static ICollection<ItemMeasureUnitModel> ToMeasureUnitQuantityModels(this
              IEnumerable<ItemMeasureUnit> itemMeasureUnits)
        {
            return itemMeasureUnits.Select(b => b.ToMeasureUnitQuantityModel()).ToList();
        }

        #endregion metod one

        //ـImport models
        #region importInputModel
        public static System.Linq.Expressions.Expression<Func<ItemUnitsModel, ImportInputModel>> ImportInputModel =>
          u => new ImportInputModel
          {
              Quantity = u.PiceQuantity,
              Price = u.Price,
              SecondPrice = u.SecondPrice,
              ThirdPrice = u.ThirdPrice,
              Barcode = u.Barcode,
              MeasureUnitName = u.Name
          };

        /// <summary>
        /// The row's PiceQuantity becomes Quantity and its Name becomes MeasureUnitName. Prices and
        /// barcode pass through unchanged.
        /// </summary>
        public static ImportInputModel ToimportInputModel(
         this ItemUnitsModel itemUnitsModel)
        {
            return ImportInputModel.Compile().Invoke(itemUnitsModel);
        }


        /// <summary>
        /// Each row is converted by a fresh compilation of ImportInputModel. Empty input gives an
        /// empty list.
        /// </summary>
        public static ICollection<ImportInputModel> ToimportInputModels(this
              IEnumerable<ItemUnitsModel> importInputModels)
        {
            return importInputModels.Select(b => b.ToimportInputModel()).ToList();
        }




        #endregion

    }
}
