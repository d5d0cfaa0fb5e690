/*
 * Adds projected search and name-existence checks for expenses to the generic repository.
 */
using IxdaLor.ERP.Core.Entities.Expenses;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.Expenses
{
    public interface IExpenseRepository : IRepository<Expense>
    {
        /// <summary>
        /// The predicate filters the rows and target projects each match into TResult.
        /// </summary>
        Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<Expense, TResult>> target, Expression<Func<Expense, bool>> predicate);
        Task<bool> IsExistAsync(string name);
        Task<bool> IsExistAsync(Guid id, string name);
    }
}
