using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind BalanceSheetsReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class BalanceSheetsReport : DataSet
    {
        public BalanceSheetsReport() : base(nameof(BalanceSheetsReport))
        {
            var table = Tables.Add("BalanceSheetsReport");
            table.Columns.Add("AssetsName", typeof(string));
            table.Columns.Add("AssetsNumber", typeof(string));
            table.Columns.Add("AssetsBalance", typeof(string));
            table.Columns.Add("LiabilitiesName", typeof(string));
            table.Columns.Add("LiabilitiesNumber", typeof(string));
            table.Columns.Add("LiabilitiesBalance", typeof(string));
            table.Columns.Add("TotalAssets", typeof(string));
            table.Columns.Add("TotalLiabilities", typeof(string));
            table.Columns.Add("Date", typeof(string));
        }
    }
}
