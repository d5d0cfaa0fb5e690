/*
 * Projects purchase invoice detail entities into three output shapes, each written once as an
 * expression tree so it can serve as a query projection or be compiled and run on entities already
 * in memory. The single-entity helpers compile the matching expression on every call and invoke
 * it. The list helpers apply that per item and materialize the results with ToList. The three
 * shapes share no state and need no call order.
 */
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using OutputModel = IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.OutputModel;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.PurchaseInvoiceDetails
{
    public static class AsPurchaseInvoicedetail
    {

        /// <summary>
        /// Price is the Liby price net of per-unit expenses: LibyPrice 12, TotalExpenses 20 and
        /// Quantity 10 give 12 - 20/10 = 10, and TotelPriceLiby gives 10 * 10 = 100. MeasureUnits
        /// lists every measure unit of the line's item, not only the one on this line.
        /// </summary>
        public static Expression<Func<Entities.PurchaseInvoices.PurchaseInvoicedetail, CustomOutputModel>> Model
        {
            get
            {
                return u => new CustomOutputModel
                { 

                    Item = new KeyValuePair
                    {
                        Key = u.ItemMeasureUnit.Item.Id,
                        Value = u.ItemMeasureUnit.Item.Name
                    },

                    MeasureUnit = u.ItemMeasureUnit.ToMeasureUnitModel(),
                    MeasureUnits = u.ItemMeasureUnit.Item.ItemMeasureUnits.ToMeasureUnitModels(),
                    Price = u.LibyPrice - (u.TotalExpenses / u.Quantity),
                    Quantity = u.Quantity,
                    PurchaseInvoiceId = u.PurchaseInvoiceId,
                    Id = u.Id,
                    TotelPriceLiby= (u.LibyPrice - (u.TotalExpenses / u.Quantity))* u.Quantity,
                    TargetAccountNumber = u.PurchaseInvoice.TargetAccount.Name,

                };
            }
        }

        /// <summary>
        /// Compiles Model anew on each call. Run in memory, the delegate dereferences
        /// ItemMeasureUnit, its Item and PurchaseInvoice.TargetAccount, so these must be loaded.
        /// </summary>
        public static CustomOutputModel ToModel(this Entities.PurchaseInvoices.PurchaseInvoicedetail purchaseInvoices) => Model.Compile().Invoke(purchaseInvoices);

        /// <summary>
        /// ToList runs the mapping right away rather than deferring it to enumeration.
        /// </summary>
        public static IEnumerable<CustomOutputModel> ToModels(this IEnumerable<Entities.PurchaseInvoices.PurchaseInvoicedetail> purchaseInvoices) => purchaseInvoices.Select(i => ToModel(i)).ToList();

        public static Expression<Func<Entities.PurchaseInvoices.PurchaseInvoicedetail, OutputModel>> OutputModel
        {
            get
            {
                // TotallItemPriceLiby is LibyPrice * Quantity with no expense deduction, unlike
                // the price in Model: 12 * 10 gives 120.
                return u => new OutputModel
                {
                    ItemName= u.ItemMeasureUnit.Item.Name,
                    MeasureUnitName= u.ItemMeasureUnit.MeasureUnit.Name,
                    ExpiryDate=u.ExpiryDate== default(DateTime) ? null : u.ExpiryDate,
                    Price= u.Price,
                    Quantity = u.Quantity,
                    TotalExpenses=u.TotalExpenses,
                    TotelReduction= u.TotelReduction,
                   Reduction = u.Reduction,
                   PriceLiby=u.LibyPrice,
                   TotallItemPriceLiby=u.LibyPrice* u.Quantity,
                   Barcode = u.ItemMeasureUnit.BarcodesV2.Where(b => b.IsDefault == true).Select(b => b.Value).FirstOrDefault()
                   ?? u.ItemMeasureUnit.BarcodesV2.Select(b => b.Value).FirstOrDefault(),
                   MeasureUnitSalsePrice=u.ItemMeasureUnit.Price,
                   IsSizing = u.ItemMeasureUnit.Item.IsSizing

                };
            }
        }

        public static OutputModel ToOutputModel(this Entities.PurchaseInvoices.PurchaseInvoicedetail purchaseInvoices) => OutputModel.Compile().Invoke(purchaseInvoices);

        /// <summary>
        /// Overloads ToOutputModel by parameter type, so one name serves both a single entity and a
        /// sequence.
        /// </summary>
        public static IEnumerable<OutputModel> ToOutputModel(this IEnumerable<Entities.PurchaseInvoices.PurchaseInvoicedetail> purchaseInvoices) => purchaseInvoices.Select(i => ToOutputModel(i)).ToList();


        public static Expression<Func<Entities.PurchaseInvoices.PurchaseInvoicedetail, CustemExtendOutputModel>> ExtendOutputModel
        {
            get
            {
                // Unlike the other shapes, it keeps ExpiryDate as stored, with no default-to-null
                // step. It takes keys from the ItemId and MeasureUnitId foreign keys, and only the
                // names from navigations.
                return u => new CustemExtendOutputModel
                {
                   
                    Item = new KeyValuePair
                    {
                        Key=u.ItemMeasureUnit.ItemId,
                        Value= u.ItemMeasureUnit.Item.Name
                    },
                    MeasureUnit =new KeyValuePair 
                    {
                        Key=u.ItemMeasureUnit.MeasureUnitId,
                        Value= u.ItemMeasureUnit.MeasureUnit.Name
                    },
                    ExpiryDate = u.ExpiryDate,
                    Price = u.Price,
                    Quantity = u.Quantity,
                    TotelReduction=u.TotelReduction,
                   Reduction = u.Reduction,
                   Expenses=u.TotalExpenses,
                    LibyPrice=u.LibyPrice,
                     TotallItemPriceLiby= u.LibyPrice * u.Quantity,
                    Id=u.Id,
                    IsSizing = u.ItemMeasureUnit.Item.IsSizing
                   
                };
            }
        }

        public static CustemExtendOutputModel ToExtendOutputModel(this Entities.PurchaseInvoices.PurchaseInvoicedetail purchaseInvoices) => ExtendOutputModel.Compile().Invoke(purchaseInvoices);

        /// <summary>
        /// Returns the materialized list as an ICollection rather than an IEnumerable.
        /// </summary>
        public static ICollection<CustemExtendOutputModel> ToExtendOutputModels(this IEnumerable<Entities.PurchaseInvoices.PurchaseInvoicedetail> purchaseInvoices) => purchaseInvoices.Select(i => ToExtendOutputModel(i)).ToList();


    }
}
