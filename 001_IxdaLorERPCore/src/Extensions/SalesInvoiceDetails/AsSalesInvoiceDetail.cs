/*
 * Maps sales invoice detail lines to two models: a plain output row, and a recovered model
 * carrying the line's ids, item, unit and every measure unit the item offers. Model is an
 * expression tree for query projection, and ToModel and ToModels compile it and run it in memory,
 * so there the ItemMeasureUnit, Item and MeasureUnit navigations must be non-null or the call
 * throws.
 */
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.SalesInvoiceDetails;

public static class AsSalesInvoiceDetail
{
    #region  Model
    public static Expression<Func<SalesInvoiceDetail, OutputModel>> Model
    {
        get
        {
            return (salesDetail) => new OutputModel
            {
                Id = salesDetail.Id,
                ItemName = salesDetail.ItemMeasureUnit.Item.Name,
                MeasureUnitName = salesDetail.ItemMeasureUnit.MeasureUnit.Name,
                Quantity = salesDetail.Quantity,
                Price = salesDetail.Price,
                TotalPrice = salesDetail.TotalPrice,
                Reduction = salesDetail.Reduction,
                InvoicePercentageReduction = salesDetail.InvoicePercentageReduction,
                NetValue = salesDetail.NetValue
            };
        }
    }
    public static OutputModel ToModel(this SalesInvoiceDetail invoiceDetail)
    {
        // Compiles Model again on every call, then invokes the resulting delegate on this single
        // entity.
        return Model.Compile().Invoke(invoiceDetail);
    }
    public static ICollection<OutputModel> ToModels(this ICollection<SalesInvoiceDetail> invoiceDetails)
    {
        // Runs each line through ToModel and returns a new List; an empty collection gives an
        // empty list.
        return invoiceDetails.Select(id => id.ToModel()).ToList();
    }
    #endregion
    #region  RecoveredModel
    public static Expression<Func<SalesInvoiceDetail, RecoveredModel>> RecoveredModel
    {
        get
        {
            // Price is the per-unit net value rounded to three decimals, for example NetValue 10
            // and Quantity 3 give 3.333, while TotalPrice keeps the unrounded NetValue.
            // InventoryId falls back to Guid.Empty when either the invoice or its InventoryId is
            // null. MeasureUnites lists each unit of the item with the value of its IsDefault
            // barcode, or the default when none is flagged, plus all its barcode values.
            return (salesDetail) => new RecoveredModel
            {
               
                SalesInvoiceId = salesDetail.SalesInvoiceId,
                InventoryId = salesDetail.SalesInvoice == null ? Guid.Empty : salesDetail.SalesInvoice.InventoryId ?? Guid.Empty,
                SalesDetailId = salesDetail.Id,
                Item = new Shared.KeyValuePair()
                {
                    Key = salesDetail.ItemMeasureUnit.Item.Id,
                    Value = salesDetail.ItemMeasureUnit.Item.Name
                },
                MeasureUnit = new Shared.KeyValuePair()
                {
                    Key = salesDetail.ItemMeasureUnit.MeasureUnit.Id,
                    Value = salesDetail.ItemMeasureUnit.MeasureUnit.Name
                },
                Quantity = salesDetail.Quantity,
                Price = Math.Round(salesDetail.NetValue / salesDetail.Quantity, 3),
                TotalPrice = salesDetail.NetValue,
                MeasureUnites = salesDetail.ItemMeasureUnit.Item.ItemMeasureUnits.Select(mu=>new Models.ItemComponent.Item.ItemUnitsModel
                {
                    Id = mu.MeasureUnit.Id,
                    Name = mu.MeasureUnit.Name,
                    Barcode = mu.BarcodesV2.Where(C=>C.IsDefault).Select(C=>C.Value).FirstOrDefault(),
                    Barcodes = mu.BarcodesV2.Select(C => C.Value).ToList(),
                    PiceQuantity = mu.Quantity,
                    Price = mu.Price
                }).ToList()
            };
        }
    }
    #endregion
}
