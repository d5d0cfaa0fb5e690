using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind IncomeStatementReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class IncomeStatementReport : DataSet
    {
        public IncomeStatementReport() : base(nameof(IncomeStatementReport))
        {
            var table = Tables.Add("IncomeStatementReport");
            table.Columns.Add("IncomeName", typeof(string));
            table.Columns.Add("IncomeNumber", typeof(string));
            table.Columns.Add("IncomeBalance", typeof(string));
            table.Columns.Add("ExpenseName", typeof(string));
            table.Columns.Add("ExpenseNumber", typeof(string));
            table.Columns.Add("ExpenseBalance", typeof(string));
            table.Columns.Add("TotalIncome", typeof(string));
            table.Columns.Add("TotalExpens", typeof(string));
            table.Columns.Add("Profit", typeof(string));
            table.Columns.Add("Date", typeof(string));
        }
    }
}
