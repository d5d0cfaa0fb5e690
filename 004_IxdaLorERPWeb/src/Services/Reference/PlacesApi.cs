/*
 * Manages places at four levels, whose ids and names appear in the form as country, city, location
 * and street. Places of one type are fetched by a type number in the query. The children of a
 * given place are fetched by its id in the path. Create and update send the same form as JSON, and
 * delete addresses one place by id.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Web.Services.Reference;

public sealed class PlaceForm
{
    /// <summary>
    /// The form carries both an id and a name for each of the four levels. This type does not
    /// decide which of them the server reads for a given PlaceType.
    /// </summary>
    public int PlaceType { get; set; }
    public Guid CountryId { get; set; }
    public Guid CityId { get; set; }
    public Guid LocationId { get; set; }
    public Guid StreetId { get; set; }
    public string CountryName { get; set; } = null!;
    public string CityName { get; set; } = null!;
    public string LocationyName { get; set; } = null!;
    public string StreetName { get; set; } = null!;
}


public sealed class PlacesApi : ApiClientBase, IPlacesApi
{
    public PlacesApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    /// <summary>
    /// placeType is sent as a plain integer in the type query parameter, with no range check here.
    /// </summary>
    public Task<ApiResult<List<PlaceRow>>> GetByTypeAsync(int placeType, CancellationToken ct = default)
        => SendAsync<List<PlaceRow>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/Place?type={placeType}"),
            ct, auth: true);

    /// <summary>
    /// Returns KeyValueOption entries rather than PlaceRow. The children call therefore yields a
    /// key and value per child instead of the full row shape that GetByTypeAsync returns.
    /// </summary>
    public Task<ApiResult<List<KeyValueOption>>> GetChildrenAsync(Guid parentId, CancellationToken ct = default)
        => SendAsync<List<KeyValueOption>>(
            new HttpRequestMessage(HttpMethod.Get, $"api/Place/{parentId}/children"),
            ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(PlaceForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/Place") { Content = JsonBody(form) },
            ct, auth: true);

    public Task<ApiResult<object>> UpdateAsync(Guid id, PlaceForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Put, $"api/Place/{id}") { Content = JsonBody(form) },
            ct, auth: true);

    public Task<ApiResult<object>> DeleteAsync(Guid id, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Delete, $"api/Place/{id}"),
            ct, auth: true);
}
