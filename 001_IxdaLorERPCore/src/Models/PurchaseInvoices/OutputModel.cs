/*
 * Gives one row per purchase invoice on the list page. Accounts, currency, user and store are
 * names rather than ids, with the Totel and TotelLiby totals, expenses, reduction, paid value and
 * rate. The row also holds the payment type, status and classification, and the shipping fields.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// One row of the purchase invoices list, with account, currency, user and store as names.
    /// </summary>
    public class OutputModel
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public DateTime SupplierInvoiceDate { get; set; }
        public string TargetAccountName { get; set; }
        public string PaymentAccountName { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// Totel and TotelLiby are both kept so the list can show the invoice in either total
        /// without reloading it.
        /// </summary>
        public decimal Totel { get; set; }
        public decimal TotelLiby { get; set; }
        public decimal TotelExpenses { get; set; }
        public decimal TotelReduction { get; set; }
        public decimal PaidValue { get; set; }
        public decimal NewExchangeRata { get; set; }
        public PaymentType Type { get; set; }
        /// <summary>
        /// Shown beside ExpectedArravalDate, ExpectedExitDate and PolicyNumber, the same fields
        /// that ShippedEditModel and ProcedureEditModel carry.
        /// </summary>
        public InvoiceStatus InvoiceStatus { get; set; }
        public InvoiceClassification Classification { get; set; }
        public DateTime ExpectedArravalDate { get; set; }
        public DateTime ExpectedExitDate { get; set; }
        public int PolicyNumber { get; set; }
        public string UserName { get; set; }
        public string InventoryName { get; set; }
        public string? Note { get; set; }
        public bool IsCertified { get; set; }
    }
}
