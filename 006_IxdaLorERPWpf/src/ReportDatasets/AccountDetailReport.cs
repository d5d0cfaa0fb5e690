using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind AccountDetailReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class AccountDetailReport : DataSet
    {
        public AccountDetailReport() : base(nameof(AccountDetailReport))
        {
            var table = Tables.Add("AccountDetailReport");
            table.Columns.Add("Debtor", typeof(string));
            table.Columns.Add("Creditor", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("Note", typeof(string));
            table.Columns.Add("Balance", typeof(decimal));
            table.Columns.Add("OperationType", typeof(string));
            table.Columns.Add("OperationNumber", typeof(string));
            table.Columns.Add("AccountName", typeof(string));
            table.Columns.Add("DateFrom", typeof(string));
            table.Columns.Add("DateTo", typeof(string));
        }
    }
}
