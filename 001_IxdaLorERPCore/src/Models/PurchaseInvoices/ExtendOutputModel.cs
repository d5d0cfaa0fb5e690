/*
 * Flattens one purchase invoice for read-only display. Accounts, currency, user and store all
 * arrive as name strings. The model adds the invoice status, the shipping dates and policy number,
 * the totals and paid value, and the lines as PurchaseInvoicedetails.OutputModel items.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// Full view of one purchase invoice with its lines; the currency is given by name.
    /// </summary>
    public class ExtendOutputModel
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public DateTime SupplierInvoiceDate { get; set; }
        public string TargetAccountName { get; set; }
        public string PaymentAccountName { get; set; }
        public string CurrencyName { get; set; }
        /// <summary>
        /// A single rate named ExchangeRate here, where the input and edit models carry
        /// NewExchangeRate.
        /// </summary>
        public decimal ExchangeRate { get; set; }
        public decimal TotelPrice { get; set; }
        public decimal TotelExpenses { get; set; }
        public decimal TotelReduction { get; set; }
        public decimal PaidValue { get; set; }
        public PaymentType Type { get; set; }
        /// <summary>
        /// Status appears in this view and the list row, but the edit model has no status field.
        /// </summary>
        public InvoiceStatus InvoiceStatus { get; set; }
        public InvoiceClassification Classification { get; set; }
        public DateTime ExpectedArravalDate { get; set; }
        public DateTime ExpectedExitDate { get; set; }
        public int PolicyNumber { get; set; }
        public string UserName { get; set; }
        public string InventoryName { get; set; }
        public string? ImagePath { get; set; }
        public string? Note { get; set; }
        public bool IsCertified { get; set; }
        /// <summary>
        /// Declared as IEnumerable, defaulting to an empty list so a view with no lines still
        /// enumerates safely.
        /// </summary>
        public IEnumerable<PurchaseInvoicedetails.OutputModel> PurchaseInvoicedetails { get; set; } = new List<PurchaseInvoicedetails.OutputModel>();
    }
}
