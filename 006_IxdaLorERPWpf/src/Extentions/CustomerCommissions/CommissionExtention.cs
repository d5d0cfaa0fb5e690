/*
 * Converts customer commission output models into grid rows, copying id, sales invoice number,
 * account and commission value; the sequence form is lazy.
 */
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Wpf.ViewModel.CustomerCommissions;

namespace IxdaLor.ERP.Wpf.Extentions.CustomerCommissions
{
    public static class CommissionExtention
    {
        public static CommissionGridRow ToGrid(this OutputModel model) =>
            new()
            {
                Id = model.Id,
                SalesInvoiceNumber = model.SalesInvoiceNumber,
                Account = model.Account,
                CommissionValue = model.CommissionValue
            };

        public static IEnumerable<CommissionGridRow> ToGrids(this IEnumerable<OutputModel> models) =>
            models.Select(m => m.ToGrid());

    }
}
