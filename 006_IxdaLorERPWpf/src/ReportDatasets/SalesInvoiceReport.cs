/*
 * Builds one DataSet named SalesInvoiceReport with a single empty table of twenty-five columns for
 * a sales invoice. Item lines and invoice-wide values such as TotalValue, PaidValue and Remainder
 * share the flat table, so the invoice-wide values sit on each row.
 */
using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind SalesInvoiceReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class SalesInvoiceReport : DataSet
    {
        public SalesInvoiceReport() : base(nameof(SalesInvoiceReport))
        {
            var table = Tables.Add("SalesInvoiceReport");
            table.Columns.Add("ItemName", typeof(string));
            table.Columns.Add("MeasureUnitName", typeof(string));
            table.Columns.Add("Quantity", typeof(decimal));
            table.Columns.Add("Price", typeof(decimal));
            // Amounts here are decimal, so values assigned must convert to decimal, and a string
            // that does not parse makes the row assignment throw.
            table.Columns.Add("TotalPrice", typeof(decimal));
            table.Columns.Add("Reduction", typeof(decimal));
            table.Columns.Add("NetValueWithoutInvoiceReduction", typeof(decimal));
            table.Columns.Add("Number", typeof(int));
            table.Columns.Add("SelectedTypeName", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("Note", typeof(string));
            table.Columns.Add("SelectedTargetAccountName", typeof(string));
            table.Columns.Add("InvoiceReduction", typeof(decimal));
            table.Columns.Add("TotalValue", typeof(decimal));
            table.Columns.Add("TotalReduction", typeof(decimal));
            table.Columns.Add("NetValue", typeof(decimal));
            table.Columns.Add("PaidValue", typeof(decimal));
            table.Columns.Add("Remainder", typeof(decimal));
            table.Columns.Add("UserName", typeof(string));
            table.Columns.Add("PaymentAccountName", typeof(string));
            // barcode holds a byte array rather than text, the only binary column in this table.
            table.Columns.Add("barcode", typeof(byte[]));
            table.Columns.Add("CompanyName", typeof(string));
            table.Columns.Add("CompanyNote", typeof(string));
            // PreviousBalance and NextBalance are strings although the other money columns are
            // decimal, so these two arrive already formatted.
            table.Columns.Add("PreviousBalance", typeof(string));
            table.Columns.Add("NextBalance", typeof(string));
        }
    }
}
