/*
 * Splits each signed trial-balance amount into debtor and creditor columns: zero or positive goes
 * to debtor, and negative goes to creditor as its absolute value. For example, -150 gives debtor
 * 0.000 and creditor 150. Names and numbers pass through unchanged.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;

namespace IxdaLor.ERP.Api.Services.Reporting
{
    public static class TrialBalanceSplitter
    {
        public static List<TrialBalanceRow> Split(IEnumerable<TrialBalanceModel> models)
        {
            return models.Select(m => new TrialBalanceRow(
                m.Name,
                m.Number,
                m.Balance >= 0M ? m.Balance : 0.000M,
                m.Balance < 0M ? Math.Abs(m.Balance) : 0.000M)).ToList();
        }
    }
}
