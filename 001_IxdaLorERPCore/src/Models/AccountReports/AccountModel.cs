/*
 * Holds the debit and credit amounts, as decimals, for one account report line.
 */
namespace IxdaLor.ERP.Core.Models.AccountReports
{
    public class AccountModel
    {
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
    }
}
