using IxdaLor.ERP.Core.Entities.ShortcomingDetails;

namespace IxdaLor.ERP.Core.Entities.Shortcomings
{
    /// <summary>
    /// Represents a shortage record listing the items that are missing from inventory.
    /// </summary>
    public class Shortcoming
    {
        /// <summary>
        /// Details associated with this shortcoming.
        /// </summary>
        public ICollection<ShortcomingDetail> ShortcomingDetails { get; private set; } = new HashSet<ShortcomingDetail>();
        private Shortcoming() { }
        public Shortcoming(DateTime date, ICollection<ShortcomingDetail> shortcomingDetails)
        {
            Date = date;
            // The passed collection replaces the default empty set, so a null argument leaves
            // ShortcomingDetails null.
            ShortcomingDetails = shortcomingDetails;
        }
        /// <summary>
        /// Date is not set by this overload and keeps the default DateTime value.
        /// </summary>
        public Shortcoming(ICollection<ShortcomingDetail> shortcomingDetails)
        {
            ShortcomingDetails = shortcomingDetails;
        }
        public Guid Id { get; private set; }
        public DateTime Date { get; private set; }
        public DateTime? CreatedAt { get; private set; }
    }
}
