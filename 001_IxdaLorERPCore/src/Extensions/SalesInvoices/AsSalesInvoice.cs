/*
 * Projects a sales invoice into its output model, copying ids, totals and status flags and
 * resolving related names through navigation properties. HasRecovered is true when the invoice's
 * RecoveredSales collection has any entry.
 */
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.SalesInvoices;

public static class AsSalesInvoice
{
    #region  Model
    public static Expression<Func<SalesInvoice, OutputModel>> Model
    {
        get
        {
            // Ship, Port and Currency are tested for null and give a null name when absent, while
            // their ids are copied as stored; TargetAccount, PaymentAccount, User and Inventory
            // are dereferenced directly.
            return (salesInvoice) => new OutputModel
            {
                Id = salesInvoice.Id,
                Number = salesInvoice.Number,
                Type = salesInvoice.Type,
                Status = salesInvoice.Status,
                IsCertified = salesInvoice.IsCertified,
                HasRecovered = salesInvoice.RecoveredSales.Any(),
                TotalValue = salesInvoice.TotalValue,
                TotalReduction = salesInvoice.TotalReduction,
                NetValue = salesInvoice.NetValue,
                PaidValue = salesInvoice.PaidValue,
                Date = salesInvoice.Date,
                Note = salesInvoice.Note,
                TargetAccountName = salesInvoice.TargetAccount.Name,
                PaymentAccountName = salesInvoice.PaymentAccount.Name,
                UserName = salesInvoice.User.Name,
                InventoryId = salesInvoice.InventoryId,
                InventoryName = salesInvoice.Inventory.Name,
                ShipId = salesInvoice.ShipId,
                ShipName = salesInvoice.Ship != null ?salesInvoice.Ship.Name : null,
                PortId = salesInvoice.PortId,
                PortName  = salesInvoice.Port != null? salesInvoice.Port.Name : null,
                CurrencyId= salesInvoice.CurrencyId,
                CurrencyName = salesInvoice.Currency != null? salesInvoice.Currency.Name : null
            };
        }
    }
    #endregion
}
