/*
 * Extends the generic Customer repository with numbering per customer type, paged projected
 * search, existence checks, and lookup by account id.
 */
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.Customers
{
    public interface ICustomerRepository : IRepository<Customer>
    {
        /// <summary>
        /// Numbering is read per CustomerType, which matches the type-scoped IsExist overloads
        /// below.
        /// </summary>
        Task<int> GetMaxNumberAsync(CustomerType type);
        /// <summary>
        /// The predicate is optional and includeInternalBranches defaults to false, so callers that
        /// omit both rely on the filter model alone.
        /// </summary>
        Task<PaginationModel<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Customer, TResult>> target, Expression<Func<Customer, bool>>? predicate = null, bool includeInternalBranches = false);
        Task<bool> IsExist(string name);
        Task<bool> IsExist(int number, CustomerType type);
        Task<bool> IsExist(Guid id, string name, CustomerType type);
        Task<bool> IsExist(Guid id, int number, CustomerType type);
        Task<TResult?> GetByAccountIdAsync<TResult>(Guid accountId, Expression<Func<Customer, TResult>> target);
    }
}
