/*
 * Turns trial-balance models into grid rows, splitting each signed balance into a debtor or a
 * creditor column.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Wpf.ViewModel.AccountingReports;

namespace IxdaLor.ERP.Wpf.Extentions.AccountingReports{
    public static class TrialBalanceExtention
    {
        static readonly ICollection<AccountingReportGrid> _gridRows = new HashSet<AccountingReportGrid>();
        /// <summary>
        /// A balance of zero or more fills Debtor, and a negative one fills Creditor as its
        /// absolute value, so -150 gives Debtor 0 and Creditor 150.
        /// </summary>
        public static AccountingReportGrid ToGrid(this TrialBalanceModel model) =>
            new()
            {
                Name = model.Name,
                Number = model.Number,
                Debtor = model.Balance >= 0 ? model.Balance : 0.000M,
                Creditor = model.Balance < 0 ? Math.Abs(model.Balance) : 0.000M
            };
        public static IEnumerable<AccountingReportGrid> ToGrids(this IEnumerable<TrialBalanceModel> models) {
            // Because the shared set is cleared first, every call returns the same instance, now
            // holding only this call's rows.
            _gridRows.Clear();
            foreach (var model in models)
                _gridRows.Add(model.ToGrid());
            return _gridRows;
        }
    }      
}
