/*
 * Generic Entity Framework Core access to the context's set for TDomain: adds and removals only
 * mark entities in the shared context's change tracker, where they stay pending, while reads query
 * the set directly.
 */
using Microsoft.EntityFrameworkCore;

using IxdaLor.ERP.Application.IRepositories;

using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    /// <summary>
    /// Base of the repositories: the <see cref="IRepository{TDomain}"/> members over the entity's set.
    /// Writes are saved through IUnitOfWork.CompleteAsync.
    /// </summary>
    public class Repository<TDomain> : IRepository<TDomain> where TDomain : class
    {
        private readonly ERPDbContext _context;

        public Repository(ERPDbContext context)
        {
            _context = context;
        }

        public virtual async Task AddAsync(TDomain entity)
        {
            await _context.Set<TDomain>().AddAsync(entity);
        }

        public virtual async Task AddRangeAsync(IList<TDomain> entities)
        {
            await _context.Set<TDomain>().AddRangeAsync(entities);
        }

        public virtual Task RemoveAsync(TDomain entity)
        {
            // Remove and RemoveRange are synchronous, so these methods return a completed task to
            // fit the async interface.
            _context.Set<TDomain>().Remove(entity);
            return Task.CompletedTask;
        }

        public virtual Task RemoveRangeAsync(IList<TDomain> entities)
        {
            _context.Set<TDomain>().RemoveRange(entities);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The base loads the entity alone; subclasses load related data when includeRelated is true.
        /// </summary>
        public virtual async Task<TDomain> FindAsync(Guid id, bool includeRelated = false)
        {
            // FindAsync looks among already tracked entities first and queries by primary key only
            // if none matches; an unknown id yields null.
            return await _context.Set<TDomain>().FindAsync(id);
        }

        public virtual async Task<IEnumerable<TDomain>> GetAllAsync()
        {
            return await _context.Set<TDomain>().ToListAsync();
        }

        public virtual async Task<List<TResult>> GetAllAsync<TResult>(Expression<Func<TDomain, TResult>> target)
        {
            // The projection is translated into the query, so only what target reads is fetched.
            return await _context.Set<TDomain>().Select(target).ToListAsync();
        }
    }
}
