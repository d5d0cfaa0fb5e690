/*
 * Adds account-transfer lookups to the generic repository: the highest number, a search projected
 * through a caller-supplied expression, a fetch that includes accounts, and number-existence
 * checks with an optional id.
 */
using IxdaLor.ERP.Core.Entities.AccountTransfers;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.AccountTransfers;

public interface IAccountTransferRepository : IRepository<AccountTransfer>
{
    Task<int> GetMaxNumberAsync();
    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<AccountTransfer, TResult>> target);
    Task<AccountTransfer?> GetByIdWithAccountsAsync(Guid id);
    Task<bool> IsExistAsync(int number);
    Task<bool> IsExistAsync(Guid id, int number);
}
