/*
 * Declares Treasury data access: search with a caller-supplied projection and filter predicate,
 * and name-existence checks with or without an id.
 */
using IxdaLor.ERP.Core.Entities.Treasuries;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.TreasuryRepository;

public interface ITreasuryRepository : IRepository<Treasury>
{
    Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<Treasury, TResult>> target, Expression<Func<Treasury, bool>> predicate);

    Task<bool> IsExistAsync(string name);
    
    Task<bool> IsExistAsync(Guid id, string name);
}
