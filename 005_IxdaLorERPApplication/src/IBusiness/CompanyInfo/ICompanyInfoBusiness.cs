/*
 * Loads and saves the company information model, each result wrapped in a Response.
 */
using IxdaLor.ERP.Core.Models.CompanyInfos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.IBusiness.CompanyInfo
{
    public interface ICompanyInfoBusiness
    {
        Task<Response<Model>> LoadAsync();
        Task<Response<Model>> SaveAsync(Model model);
    }
}
