/*
 * Pairs an item name with a supplier name, both plain strings.
 */
namespace IxdaLor.ERP.Core.Models.Shortcomings
{
    public class ItemWithSupplierModel
    {
        public string ItemName { get; set; }
        public string SupplierName { get; set; }
    }
}
