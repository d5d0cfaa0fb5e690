/*
 * Expense reference data calls: a list of ExpenseRow items, create from an ExpenseForm, and update
 * and delete by Guid id, each result wrapped in an ApiResult.
 */
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Reference;

public interface IExpenseApi
{
    Task<ApiResult<List<ExpenseRow>>> ListAsync(CancellationToken ct = default);
    Task<ApiResult<object>> CreateAsync(ExpenseForm form, CancellationToken ct = default);
    Task<ApiResult<object>> UpdateAsync(Guid id, ExpenseForm form, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default);
}
