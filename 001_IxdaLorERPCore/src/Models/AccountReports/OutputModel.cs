/*
 * Groups nine AccountModel debit and credit pairs, one per report category, covering sales profit,
 * expenses, discounts, recoveries, wages and other income.
 */
namespace IxdaLor.ERP.Core.Models.AccountReports
{
    public class OutputModel
    {
        /// <summary>
        /// The null! initialiser only silences nullable warnings, so every category stays null
        /// until a caller assigns it.
        /// </summary>
        public AccountModel SalesInvoiceProfit { get; set; } = null!;
        public AccountModel PurchaseExpenses { get; set; } = null!;
        public AccountModel EarnedDiscount { get; set; } = null!;
        public AccountModel AllowedDiscount { get; set; } = null!;
        public AccountModel RecoveredPurchase { get; set; } = null!;
        public AccountModel RecoveredSales { get; set; } = null!;
        public AccountModel GeneralExpenses { get; set; } = null!;
        public AccountModel WagesAndSalaries { get; set; } = null!;
        public AccountModel OtherIncome { get; set; } = null!;
    }
}
