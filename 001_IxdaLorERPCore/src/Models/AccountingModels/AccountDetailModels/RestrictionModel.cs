/*
 * Pairs an AccountNature with a decimal value and nothing else.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels
{
    public class RestrictionModel
    {
        public AccountNature Nature { get; set; }
        public decimal Value { get; set; }
    }
}
