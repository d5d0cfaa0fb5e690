/*
 * Checks that restriction lines balance: Debtor values sum to debit and lines of any other nature
 * sum to credit, and only equal totals pass. For example, 100 debit against 60 plus 40 credit
 * passes. An empty set gives zero on both sides and passes.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;


namespace IxdaLor.ERP.Application.Validations.AccountAndBonodComponent.AccountDetail
{
    internal class AccountDetailValidation
    {
        public async Task<bool> IsRestrictionValidAsync(ICollection<RestrictionModel> models)
        {
            decimal debit = default, credit = default;
            foreach (var item in models)
            {
                if (item.Nature == AccountNature.Debtor)
                {
                    debit += item.Value;
                }
                else
                {
                    credit += item.Value;
                }
            }

            return await Task.FromResult(debit == credit);

        }
    }
}
