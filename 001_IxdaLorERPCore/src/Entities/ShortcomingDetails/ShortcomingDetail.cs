/*
 * Holds one missing item name for a shortcoming record; the constructor sets only the name and
 * leaves the link to its Shortcoming unset.
 */
using IxdaLor.ERP.Core.Entities.Shortcomings;

namespace IxdaLor.ERP.Core.Entities.ShortcomingDetails
{
    public class ShortcomingDetail
    {
        private ShortcomingDetail() { }
        public ShortcomingDetail(string itemName)
        {
            ItemName = itemName;
        }
        public Guid Id { get; private set; }
        public string ItemName { get; private set; }
        public Guid ShortcomingId { get; private set; }
        public Shortcoming Shortcoming { get; private set; }
    }
}
