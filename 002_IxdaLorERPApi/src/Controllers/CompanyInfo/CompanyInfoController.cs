using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.IBusiness.CompanyInfo;
using IxdaLor.ERP.Core.Models.CompanyInfos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.CompanyInfo;

/// <summary>
/// The company's own details, one record loaded and saved whole (api/client/v1/CompanyInfo).
/// </summary>
[Route(RouteConstants.ClientVersionV1)]
[ApiExplorerSettings(GroupName = RouteConstants.ClientVersionV1Group)]
public class CompanyInfoController(ICompanyInfoBusiness business) : ApiController
{
    private readonly ICompanyInfoBusiness _business = business;

    [HttpGet("Load")]
    public async Task<ActionResult<Response<Model>>> Load()
    {
        var response = await _business.LoadAsync();
        // The business response is returned with 200 OK whatever its state, so callers must check
        // the Response, not the HTTP status.
        return Ok(response);
    }

    /// <summary>
    /// Save takes the whole record. Fields left out of the body bind to their defaults.
    /// </summary>
    [HttpPost("Save")]
    public async Task<ActionResult<Response<Model>>> Save([FromBody] Model model)
    {
        var response = await _business.SaveAsync(model);
        return Ok(response);
    }
}
