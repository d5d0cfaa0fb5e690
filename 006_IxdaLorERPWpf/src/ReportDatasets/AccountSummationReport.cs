using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind AccountSummationReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class AccountSummationReport : DataSet
    {
        public AccountSummationReport() : base(nameof(AccountSummationReport))
        {
            var table = Tables.Add("AccountSummationReport");
            table.Columns.Add("Debtor", typeof(string));
            table.Columns.Add("Creditor", typeof(string));
            table.Columns.Add("Balance", typeof(string));
            table.Columns.Add("Percentage", typeof(string));
            table.Columns.Add("DateFrom", typeof(string));
            table.Columns.Add("DateTo", typeof(string));
            table.Columns.Add("AccountTreeName", typeof(string));
            table.Columns.Add("Name", typeof(string));
        }
    }
}
