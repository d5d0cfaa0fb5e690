/*
 * Carries an account id, an optional wallet id, an account nature named ProcessType, and a decimal
 * value.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels
{
    public class CalculateBalanceModel
    {
        public Guid AccountId { get; set; }
        public Guid? WalletId { get; set; }
        public AccountNature ProcessType { get; set; }
        public decimal Value { get; set; }
    }
}
