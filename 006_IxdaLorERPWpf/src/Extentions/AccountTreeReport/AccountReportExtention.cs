/*
 * Turns account tree report models into creditor grid rows, copying their fields and adding a
 * derived creditor percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Wpf.ViewModel.AccountTreeReport;

namespace IxdaLor.ERP.Wpf.Extentions.AccountTreeReport
{
    public static class AccountReportExtention
    {
        public static OtherCreditorGridRow ToGrid(this Core.Models.AccountingModels.AccountTreeReport.AccountOutputModel model)
        {
            // Percentage is Creditor divided by the absolute Balance, times 100; for example,
            // Creditor 300 and Balance -150 give 200, and a zero Balance yields 0 rather than
            // dividing by zero.
            return new OtherCreditorGridRow
            {
                Id = model.Id,
                Number = model.Number,
                Name = model.Name,
                Debtor = model.Debtor,
                Creditor = model.Creditor,
                Balance = model.Balance,
                Type = model.Type,
                LastPaymentDate = model.LastPaymentDate,
                LastInvoiceDate = model.LastInvoiceDate,
                Percentage = model.Balance == 0 ? 0 : (model.Creditor / Math.Abs(model.Balance)) * 100
            };
        }

        public static ICollection<OtherCreditorGridRow> ToGrids(this IEnumerable<Core.Models.AccountingModels.AccountTreeReport.AccountOutputModel> models)
        {
            // ToList maps every model immediately and returns a materialized collection.
            return models.Select(m => m.ToGrid()).ToList();
        }
    }
}
