/*
 * Projects a recovered sale into its output model, pulling the invoice number and target account
 * name from the linked sales invoice and the user name through navigation properties.
 */
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using System;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.RecoveredSales;

public static class AsRecoveredSale
{
    #region  Model
    public static Expression<Func<RecoveredSale, OutputModel>> Model
    {
        get
        {
            // Date becomes a short date string in the current culture, and a missing payment
            // account yields a fixed placeholder text instead of an account name.
            return (recoveredSale) => new OutputModel
            {
                Id = recoveredSale.Id,
                Number = recoveredSale.Number,
                SalesInvoiceNumber = recoveredSale.SalesInvoice.Number,
                TargetAccount = recoveredSale.SalesInvoice.TargetAccount.Name,
                Total = recoveredSale.Total,
                PaidValue = recoveredSale.PaidValue,
                Date = recoveredSale.Date.ToShortDateString(),
                UserName = recoveredSale.User.Name,
                PaymentAccountName = recoveredSale.PaymentAccount == null ? "لايوجد" : recoveredSale.PaymentAccount.Name,
            };
        }
    }
    #endregion
}
