/*
 * Carries a header with number, date, totals, accounts, inventory, user and session, plus a list
 * of detail lines.
 */
namespace IxdaLor.ERP.Core.Models.ManualRecoveredPurchases
{
    public class InputModel
    {
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public decimal Total { get; set; }
        public decimal PaidValue { get; set; }
        public Guid TargetAccountId { get; set; }
        /// <summary>
        /// PaymentAccountId is nullable, unlike TargetAccountId, so a record may carry no payment
        /// account.
        /// </summary>
        public Guid? PaymentAccountId { get; set; }
        public Guid InventoryId { get; set; }
        public Guid UserId { get; set; }
        public Guid SessionId { get; set; }
        /// <summary>
        /// Details starts as an empty list rather than null.
        /// </summary>
        public List<DetailInputModel> Details { get; set; } = [];
    }
}
