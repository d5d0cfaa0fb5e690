/*
 * Holds three category levels, from first to third, each as a KeyValuePair.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Categories
{
    public class CategoryInItemPurchaseListModle
    {
        public KeyValuePair FirstCategory { get; set; }
        public KeyValuePair ScondCategory { get; set; }
        public KeyValuePair ThirdCategory { get; set; }
    }
}
