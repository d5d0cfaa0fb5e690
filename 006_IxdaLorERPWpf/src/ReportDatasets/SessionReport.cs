using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind SessionReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class SessionReport : DataSet
    {
        public SessionReport() : base(nameof(SessionReport))
        {
            var table = Tables.Add("SessionReport");
            table.Columns.Add("PaymentAccountName", typeof(string));
            table.Columns.Add("Value", typeof(decimal));
            table.Columns.Add("UserName", typeof(string));
            table.Columns.Add("StartDate", typeof(string));
            table.Columns.Add("EndDate", typeof(string));
            table.Columns.Add("CompanyName", typeof(string));
            table.Columns.Add("OperationType", typeof(string));
        }
    }
}
