/*
 * Declares data access for RecoveredPurchaseDetail rows, adding one query that returns them as
 * entities for a given id.
 */
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;

namespace IxdaLor.ERP.Application.IRepositories.RecoveredPurchaseDetails;

public interface IRecoveredPurchaseDetailRepository : IRepository<RecoveredPurchaseDetail>
{
    Task<IEnumerable<RecoveredPurchaseDetail>> GetRecoveredPurchaseDetailsById(Guid id);
}
