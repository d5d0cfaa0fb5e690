/*
 * Loads and saves the company profile through two authenticated calls that share one route prefix.
 * Each call builds a new HttpRequestMessage and passes it to the base SendAsync along with the
 * caller's cancellation token and auth: true.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

public sealed class CompanyInfoModel
{
    public string Name { get; set; }
    public string CompanyNote { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public string Image { get; set; }
    public string Address { get; set; }
}

public sealed class CompanyInfoApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), ICompanyInfoApi
{
    private const string Base = "api/client/v1/CompanyInfo";

    public Task<ApiResult<CompanyInfoModel>> LoadAsync(CancellationToken ct = default) =>
        SendAsync<CompanyInfoModel>(
            new HttpRequestMessage(HttpMethod.Get, $"{Base}/Load"), ct, auth: true);

    /// <summary>
    /// Save posts the whole model as a JSON body and reads a CompanyInfoModel back from the reply,
    /// not a bare status.
    /// </summary>
    public Task<ApiResult<CompanyInfoModel>> SaveAsync(CompanyInfoModel model, CancellationToken ct = default) =>
        SendAsync<CompanyInfoModel>(
            new HttpRequestMessage(HttpMethod.Post, $"{Base}/Save")
            { Content = JsonBody(model) }, ct, auth: true);
}
