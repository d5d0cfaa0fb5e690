/*
 * Declares data access for ManualRecoveredSale records: number lookups, loading one sale with
 * details or with details and batches, an edit model, a number-existence check and
 * selector-projected search and detail queries.
 */
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.ManualRecoveredSales;

public interface IManualRecoveredSaleRepository : IRepository<ManualRecoveredSale>
{
    Task<int> GetMaxNumber();

    Task<ManualRecoveredSale?> GetWithDetailsAsync(Guid id);

    Task<ManualRecoveredSale?> GetWithDetailsAndBatchesAsync(Guid id);

    /// <summary>
    /// Returns the edit-form model rather than the entity, and its declared type is not nullable,
    /// unlike the two entity lookups above.
    /// </summary>
    Task<OutputEditModel> GetForEditAsync(Guid id);

    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<ManualRecoveredSale, TResult>> target);

    Task<IEnumerable<TResult>> GetDetailsAsync<TResult>(Guid manualRecoveredSaleId, Expression<Func<ManualRecoveredSaleDetail, TResult>> target);

    Task<bool> IsNumberExistAsync(int number);
}
