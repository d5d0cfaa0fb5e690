/*
 * Builds one DataSet named PurchasInvoiceReport holding two empty tables, one for purchase invoice
 * lines and one for account entries. The constructor fixes only names and types. Rows are added by
 * the code that fills the report, which must use these exact names, odd spellings such as
 * TotelPrice and Remander included.
 */
using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind PurchasInvoiceReport.rdlc, AccountingReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class PurchasInvoiceReport : DataSet
    {
        public PurchasInvoiceReport() : base(nameof(PurchasInvoiceReport))
        {
            // Line fields such as ItemName, Quantity and Price share this flat table with
            // invoice-wide fields such as Number, SupplierInvoiceNumber and TotelPrice, so the
            // invoice-wide values sit on each row. Money and quantities are decimal, while dates
            // are preformatted strings.
            var purchasInvoiceReport = Tables.Add("PurchasInvoiceReport");
            purchasInvoiceReport.Columns.Add("ExpiryDate", typeof(string));
            purchasInvoiceReport.Columns.Add("Quantity", typeof(decimal));
            purchasInvoiceReport.Columns.Add("Reduction", typeof(decimal));
            purchasInvoiceReport.Columns.Add("ItemName", typeof(string));
            purchasInvoiceReport.Columns.Add("MeasureUnitName", typeof(string));
            purchasInvoiceReport.Columns.Add("Price", typeof(decimal));
            purchasInvoiceReport.Columns.Add("TotelSingelItem", typeof(decimal));
            purchasInvoiceReport.Columns.Add("TotelSingelReduction", typeof(decimal));
            purchasInvoiceReport.Columns.Add("Net", typeof(decimal));
            purchasInvoiceReport.Columns.Add("Account", typeof(string));
            purchasInvoiceReport.Columns.Add("Number", typeof(int));
            purchasInvoiceReport.Columns.Add("Classification", typeof(string));
            purchasInvoiceReport.Columns.Add("Currency", typeof(string));
            purchasInvoiceReport.Columns.Add("Date", typeof(string));
            purchasInvoiceReport.Columns.Add("Inventory", typeof(string));
            purchasInvoiceReport.Columns.Add("PaymentMethod", typeof(string));
            purchasInvoiceReport.Columns.Add("Type", typeof(string));
            purchasInvoiceReport.Columns.Add("Note", typeof(string));
            purchasInvoiceReport.Columns.Add("PaidValue", typeof(decimal));
            purchasInvoiceReport.Columns.Add("SupplierInvoiceDate", typeof(string));
            purchasInvoiceReport.Columns.Add("SupplierInvoiceNumber", typeof(string));
            purchasInvoiceReport.Columns.Add("TotelPrice", typeof(decimal));
            purchasInvoiceReport.Columns.Add("TotelReduction", typeof(decimal));
            purchasInvoiceReport.Columns.Add("User", typeof(string));
            purchasInvoiceReport.Columns.Add("ItemTotelExpenses", typeof(decimal));
            purchasInvoiceReport.Columns.Add("ItemTotelNet", typeof(decimal));
            purchasInvoiceReport.Columns.Add("ItemTotelReduction", typeof(decimal));
            purchasInvoiceReport.Columns.Add("Remander", typeof(decimal));

            // Debtor and Creditor are per-row decimals, and SumDebtor and SumCreditor are plain
            // columns with no expression. Totals are therefore carried on each row by the code
            // that fills it rather than computed by the table.
            var accountingReport = Tables.Add("AccountingReport");
            accountingReport.Columns.Add("Name", typeof(string));
            accountingReport.Columns.Add("Number", typeof(int));
            accountingReport.Columns.Add("Debtor", typeof(decimal));
            accountingReport.Columns.Add("Creditor", typeof(decimal));
            accountingReport.Columns.Add("SumCreditor", typeof(decimal));
            accountingReport.Columns.Add("SumDebtor", typeof(decimal));
            accountingReport.Columns.Add("StrDate", typeof(string));
        }
    }
}
