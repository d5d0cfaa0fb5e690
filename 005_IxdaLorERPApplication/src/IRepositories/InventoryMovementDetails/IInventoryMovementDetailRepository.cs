/*
 * Adds one detail lookup to the generic InventoryMovementDetail repository.
 */
using IxdaLor.ERP.Core.Entities.InventoryMovementDetails;

namespace IxdaLor.ERP.Application.IRepositories.InventoryMovementDetails
{
    public interface IInventoryMovementDetailRepository : IRepository<InventoryMovementDetail>
    {
        /// <summary>
        /// Returns detail entities, not a projection, for the given Guid.
        /// </summary>
        Task<IEnumerable<InventoryMovementDetail>> GetInventoryMovementDetailsById(Guid id);
    }
}
