/*
 * Declares data access for ManualRecoveredPurchase records on top of the generic IRepository:
 * number lookups, loading one record with its detail rows or with details and batches, a
 * number-existence check, and filtered search or per-record detail queries projected through
 * caller-supplied selector expressions.
 */
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.ManualRecoveredPurchases;

public interface IManualRecoveredPurchaseRepository : IRepository<ManualRecoveredPurchase>
{
    Task<int> GetMaxNumber();

    Task<ManualRecoveredPurchase?> GetWithDetailsAsync(Guid id);

    Task<ManualRecoveredPurchase?> GetWithDetailsAndBatchesAsync(Guid id);

    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<ManualRecoveredPurchase, TResult>> target);

    Task<IEnumerable<TResult>> GetDetailsAsync<TResult>(Guid manualRecoveredPurchaseId, Expression<Func<ManualRecoveredPurchaseDetail, TResult>> target);

    Task<bool> IsNumberExistAsync(int number);
}
