/*
 * Adds a nullable lookup by id and a filtered, projected search for customer commissions to the
 * generic repository.
 */
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.IRepositories.CustomerCommissions
{
    public interface ICustomerCommissionRepository : IRepository<CustomerCommission>
    {
        Task<CustomerCommission?> GetByIdAsync(Guid id);
        /// <summary>
        /// Both expressions come from the caller: predicate filters the rows and target maps each
        /// match into TResult.
        /// </summary>
        Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<CustomerCommission, TResult>> target, Expression<Func<CustomerCommission, bool>> predicate);
    }
}
