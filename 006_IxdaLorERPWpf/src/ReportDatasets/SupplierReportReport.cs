using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind SupplierReportReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class SupplierReportReport : DataSet
    {
        public SupplierReportReport() : base(nameof(SupplierReportReport))
        {
            var table = Tables.Add("SupplierReportReport");
            table.Columns.Add("Debtor", typeof(string));
            table.Columns.Add("Creditor", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("Note", typeof(string));
            table.Columns.Add("Balance", typeof(string));
            table.Columns.Add("DateFrom", typeof(string));
            table.Columns.Add("DateTo", typeof(string));
        }
    }
}
