/*
 * Holds an account's Guid id, debtor and creditor amounts, a string number, a name and an
 * AccountType.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountModels
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public decimal Debtor { get; set; }
        public decimal Creditor { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public AccountType Type { get; set; }
    }
}
