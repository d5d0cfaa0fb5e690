using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind RecoveredPurchaseReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class RecoveredPurchaseReport : DataSet
    {
        public RecoveredPurchaseReport() : base(nameof(RecoveredPurchaseReport))
        {
            var table = Tables.Add("RecoveredPurchaseReport");
            table.Columns.Add("ItemName", typeof(string));
            table.Columns.Add("Quantity", typeof(decimal));
            table.Columns.Add("MeasureUnitName", typeof(string));
            table.Columns.Add("Price", typeof(decimal));
            table.Columns.Add("TotelPriceLiby", typeof(decimal));
            table.Columns.Add("TotelPrice", typeof(decimal));
            table.Columns.Add("PurchaseNumber", typeof(int));
            table.Columns.Add("recoveredNumber", typeof(int));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("TotalPrice", typeof(decimal));
            table.Columns.Add("SupplierName", typeof(string));
        }
    }
}
