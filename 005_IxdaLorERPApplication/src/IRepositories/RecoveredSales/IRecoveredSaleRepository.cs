/*
 * Declares data access for RecoveredSale records: the highest number, filtered search with a
 * caller-chosen projection, a detailed model by number, an edit model or the full entity by id,
 * and a number-existence check.
 */
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.RecoveredSales;

public interface IRecoveredSaleRepository : IRepository<RecoveredSale>
{
    Task<int> GetMaxNumber();

    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<RecoveredSale, TResult>> target);

    Task<ExtendOutputModel> GetRecoveredSalesWithDetailsByNumber(int number);

    Task<OutputEditModel> GetRecoveredSalesWithDetailsAsync(Guid id);

    Task<bool> IsExistAsync(int number);

    Task<RecoveredSale?> GetCompleteRecoveredSalesInvoiceAsync(Guid id);
}
