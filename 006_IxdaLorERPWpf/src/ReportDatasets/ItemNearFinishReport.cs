/*
 * Plain row of name, decimal quantity and expiry date held as text.
 */
namespace IxdaLor.ERP.Wpf.ReportDatasets
{
    public class ItemNearFinishReport
    {
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public string ExpiryDate { get; set; }
    }
}
