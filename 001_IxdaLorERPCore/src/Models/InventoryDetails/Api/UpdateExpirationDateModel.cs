/*
 * Carries an inventory detail Guid and its new, nullable expiration date.
 */
namespace IxdaLor.ERP.Core.Models.InventoryDetails.Api
{
    public class UpdateExpirationDateModel
    {
        public Guid InventoryDetailId { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
