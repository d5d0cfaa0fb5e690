/*
 * Fetches the account tree as a list of AccountTreeNode and takes no parameters.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface IAccountsTreeApi
{
    Task<ApiResult<List<AccountTreeNode>>> ListAsync(CancellationToken ct = default);
}
