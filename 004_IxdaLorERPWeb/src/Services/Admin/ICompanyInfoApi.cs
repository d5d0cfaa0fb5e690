/*
 * Loads and saves one CompanyInfoModel without any identifier; both calls return the model inside
 * an ApiResult.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public interface ICompanyInfoApi
{
    Task<ApiResult<CompanyInfoModel>> LoadAsync(CancellationToken ct = default);
    Task<ApiResult<CompanyInfoModel>> SaveAsync(CompanyInfoModel model, CancellationToken ct = default);
}
