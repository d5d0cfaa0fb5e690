/*
 * Gathers what the purchase invoice edit form reloads. The supplier account and store arrive as
 * KeyValuePair, the payment account as an account CustomModel and the currency as a full currency
 * OutputModel. The header numbers, dates and totals sit beside nested line and expense
 * collections.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// One purchase invoice loaded for editing, with accounts, currency and store as objects and
    /// its lines and expenses.
    /// </summary>
    public class CustemExtendOutputModel
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public DateTime SupplierInvoiceDate { get; set; }
        public KeyValuePair TargetAccount { get; set; }
        public CustomModel PaymentAccount { get; set; }
        public Currencies.OutputModel Currency { get; set; }
        public KeyValuePair Inventory { get; set; }
        /// <summary>
        /// Total, TotelPrice and TotalPurchaseLiby are three separate figures, each carried as
        /// given.
        /// </summary>
        public decimal Total { get; set; }
        public decimal TotelPrice { get; set; }
        public decimal TotalPurchaseLiby { get; set; }
        public decimal TotelReduction { get; set; }
        public decimal TotelExpenses { get; set; }
        /// <summary>
        /// Only this model carries an exchange-expenses total; the input and list models have no
        /// such field.
        /// </summary>
        public decimal TotelExchangeExpenses { get; set; }
        public decimal NewExchangeRate { get; set; }
        public decimal PaidValue { get; set; }
        public PaymentType Type { get; set; }
        public InvoiceClassification Classification { get; set; }
        /// <summary>
        /// These dates share their names with the fields that ShippedEditModel and
        /// ProcedureEditModel carry. They are non-nullable DateTime, so an invoice that never got
        /// them holds DateTime's default.
        /// </summary>
        public DateTime ExpectedArravalDate { get; set; }
        public DateTime ExpectedExitDate { get; set; }
        public string? ImagePath { get; set; }
        public string? Note { get; set; }
        public bool IsCertified { get; set; }
        /// <summary>
        /// Both collections start empty, so an invoice with no lines or expenses reads as empty
        /// rather than null.
        /// </summary>
        public ICollection<PurchaseInvoicedetails.CustemExtendOutputModel> PurchaseInvoicedetails { get; set; } = new List<PurchaseInvoicedetails.CustemExtendOutputModel>();
        public ICollection<PurchaseExpenses.OutputModel> PurchaseExpenses { get; set; } = new List<PurchaseExpenses.OutputModel>();
    }
}
