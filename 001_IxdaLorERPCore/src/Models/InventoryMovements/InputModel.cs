/*
 * Request to move stock between two inventories: user, date, number, optional note and the detail
 * lines, which start as an empty list.
 */
using IxdaLor.ERP.Core.Models.InventoryMovementDetails;

namespace IxdaLor.ERP.Core.Models.InventoryMovements
{
    public class InputModel
    {
        public Guid UserId { get; set; }
        public Guid FromInventoryId { get; set; }
        public Guid ToInventoryId { get; set; }
        public string? Note { get; set; }
        public DateTime Date { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// The namespace qualification is needed here, because a bare InputModel inside this
        /// namespace means this class itself.
        /// </summary>
        public List<InventoryMovementDetails.InputModel> InventoryMovementDetails { get; set; } = new List<InventoryMovementDetails.InputModel>();
    }
}
