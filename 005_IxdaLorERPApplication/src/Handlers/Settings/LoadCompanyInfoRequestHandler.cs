/*
 * Answers a company-info load request by handing it to the company-info business service's
 * LoadAsync and returning that response unchanged; neither the request's contents nor the
 * cancellation token are used.
 */
using MediatR;
using IxdaLor.ERP.Application.IBusiness.CompanyInfo;
using IxdaLor.ERP.Application.Requests.Settings;
using IxdaLor.ERP.Core.Models.CompanyInfos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Settings;

public class LoadCompanyInfoRequestHandler : IRequestHandler<LoadCompanyInfoRequest, Response<Model>>
{
    private readonly ICompanyInfoBusiness _companyInfoBusiness;

    public LoadCompanyInfoRequestHandler(ICompanyInfoBusiness companyInfoBusiness)
    {
        _companyInfoBusiness = companyInfoBusiness;
    }
    public async Task<Response<Model>> Handle
        (LoadCompanyInfoRequest request, CancellationToken cancellationToken)
        => await _companyInfoBusiness.LoadAsync();
}
