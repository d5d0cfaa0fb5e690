/*
 * Returns a saved record for editing, with its header fields, each account's id next to its
 * display name, and editable detail lines.
 */
namespace IxdaLor.ERP.Core.Models.ManualRecoveredPurchases
{
    public class OutputEditModel
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public decimal Total { get; set; }
        public decimal PaidValue { get; set; }
        public Guid TargetAccountId { get; set; }
        public string TargetAccountName { get; set; } = null!;
        public Guid? PaymentAccountId { get; set; }
        /// <summary>
        /// PaymentAccountName is nullable together with PaymentAccountId, so both may be absent.
        /// </summary>
        public string? PaymentAccountName { get; set; }
        public Guid InventoryId { get; set; }
        public List<DetailEditModel> Details { get; set; } = [];
    }
}
