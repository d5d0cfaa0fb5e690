/*
 * Declares data access for Market records: a paged search combining a FilterModel, a projection
 * and an extra predicate, the classification of one market, and duplicate checks by name or
 * number, each paired with an id.
 */
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Models.Enums.Market;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.Markets;

public interface IMarketRepository : IRepository<Market>
{
    Task<PaginationModel<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Market, TResult>> target, Expression<Func<Market, bool>> predicate);

    Task<MarketClassification> GetClassificationById(Guid id);

    Task<bool> IsExist(Guid id, string name);

    Task<bool> IsExist(Guid id, int number);
}
