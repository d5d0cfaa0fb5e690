/*
 * Adds one company-info lookup to the generic repository, and its result may be null.
 */
using IxdaLor.ERP.Core.Models.CompanyInfos;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.IRepositories.CompanyInfos
{
    public interface ICompanyInfoRepository : IRepository<CompanyInfo>
    {
        Task<CompanyInfo?> GetInfoAsync();
    }
}
