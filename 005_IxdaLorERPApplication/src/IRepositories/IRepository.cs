/*
 * Generic contract for any reference-type domain. It adds and removes entities singly or in
 * ranges, finds one by Guid with optional related data, and lists all, optionally projected
 * through an expression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.IRepositories;

public interface IRepository<TDomain> where TDomain : class
{
    Task AddAsync(TDomain entity);
    Task AddRangeAsync(IList<TDomain> entities);
    Task RemoveAsync(TDomain entity);
    Task RemoveRangeAsync(IList<TDomain> entities);
    Task<TDomain> FindAsync(Guid id, bool includeRelated = false);
    Task<IEnumerable<TDomain>> GetAllAsync();
    Task<List<TResult>> GetAllAsync<TResult>(Expression<Func<TDomain, TResult>> target);
}
