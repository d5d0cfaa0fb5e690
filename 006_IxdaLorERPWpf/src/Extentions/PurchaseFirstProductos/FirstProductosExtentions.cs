/*
 * Turns first-product purchase rows into purchase-invoice-detail input models. It uses an
 * expression tree that ToModelInvoce compiles and runs for each row, and ToModelInvoces applies
 * this across an observable collection and collects the results into a List.
 */
using MahApps.Metro.Controls;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Wpf.Extentions.PurchaseFirstProductos
{
    public static class FirstProductosExtentions
    {
        public static Expression<Func<PurchaseFirstProductosRow, InputModel>> ModelInvoce
        {
            get
            {
                // Reduction, Expenses and TotelReduction are fixed at zero, and PriceLiby fills
                // both Price and LibyPrice, so the input carries a single price with no discounts
                // or expenses.
                return (model => new InputModel
                {
                    ExpiryDate = model.ExpiryDate,
                    Price = model.PriceLiby,
                    Quantity = model.Quantity,
                    Reduction = 0,
                    Expenses = 0,
                    ItemId = model.Item.Key,
                    MeasureUnitId = model.MeasureUnit.Key,
                    TotelReduction = 0,
                    ItemName = model.ItemName,
                    LibyPrice = model.PriceLiby,
                    PurchaseInvoiceDetailsId = model.Id
                });
            }
        }
        public static InputModel ToModelInvoce(this PurchaseFirstProductosRow purchaseInvoicedetails)
        {
            return ModelInvoce.Compile()(purchaseInvoicedetails);
        }

        /// <summary>
        /// Compiles the expression once per row while building the list eagerly.
        /// </summary>
        public static List<InputModel> ToModelInvoces(this ObservableCollection<PurchaseFirstProductosRow> purchaseInvoicedetails) =>
         purchaseInvoicedetails.Select(b => b.ToModelInvoce()).ToList();
    }
}
