using System.Data;

namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    /// <summary>
    /// Report data set behind ItemDamageReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class ItemDamageReport : DataSet
    {
        public ItemDamageReport() : base(nameof(ItemDamageReport))
        {
            var table = Tables.Add("ItemDamageReport");
            table.Columns.Add("ItemName", typeof(string));
            table.Columns.Add("SizingPiece", typeof(int));
            table.Columns.Add("SizingBox", typeof(int));
            table.Columns.Add("InventoryName", typeof(string));
            table.Columns.Add("TotalPrice", typeof(decimal));
            table.Columns.Add("Note", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("UserName", typeof(string));
            table.Columns.Add("Number", typeof(int));
        }
    }
}
