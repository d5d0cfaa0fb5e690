using System.Data;

namespace IxdaLor.ERP.Wpf.Reports
{
    /// <summary>
    /// Report data set behind BarcodeReport.rdlc: one table per data source, named as the report names it,
    /// with the columns its report window fills.
    /// </summary>
    public class ItemDataSet : DataSet
    {
        public ItemDataSet() : base(nameof(ItemDataSet))
        {
            var table = Tables.Add("BarcodeReport");
            table.Columns.Add("c1", typeof(byte[]));
            table.Columns.Add("c2", typeof(byte[]));
            table.Columns.Add("c3", typeof(byte[]));
            table.Columns.Add("c4", typeof(byte[]));
            table.Columns.Add("c5", typeof(byte[]));
        }
    }
}
