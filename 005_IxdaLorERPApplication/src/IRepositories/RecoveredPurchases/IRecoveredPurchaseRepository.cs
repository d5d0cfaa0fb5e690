/*
 * Declares data access for RecoveredPurchase records: last and next invoice numbers, a detailed
 * read model by number, the full entity or an edit model by id, a number-existence check, and
 * filtered search with a caller-chosen projection.
 */
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.RecoveredPurchases;

public interface IRecoveredPurchaseRepository : IRepository<RecoveredPurchase>
{
    Task<int> GetLastInvoiceumberAsync();

    Task<int> GetNextInvoiceNumberAsync();

    Task<ExtendOutputModel> GetRecoveredPurchaseWithDetailsByNumber(int number);

    Task<RecoveredPurchase?> GetCompleteRecoveredPurchaseAsync(Guid id);

    Task<OutputEditModel> GetRecoveredPurchaseForEditAsync(Guid id);

    Task<bool> IsExistAsync(int number);

    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<RecoveredPurchase, TResult>> target);
}
