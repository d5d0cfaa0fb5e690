using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind RecoveredSaleReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class RecoveredSaleReport : DataSet
    {
        public RecoveredSaleReport() : base(nameof(RecoveredSaleReport))
        {
            var table = Tables.Add("RecoveredSaleReport");
            table.Columns.Add("ItemName", typeof(string));
            table.Columns.Add("MeasureUnitName", typeof(string));
            table.Columns.Add("Quantity", typeof(decimal));
            table.Columns.Add("Price", typeof(decimal));
            table.Columns.Add("TotalPrice", typeof(decimal));
            table.Columns.Add("Number", typeof(int));
            table.Columns.Add("Total", typeof(decimal));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("SalesInvoiceNumber", typeof(int));
            table.Columns.Add("UserName", typeof(string));
        }
    }
}
