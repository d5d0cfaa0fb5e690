/*
 * Reads the event store through two authenticated GET calls, one for a filtered browse page and
 * one for overall statistics. Neither call sends a body.
 */
using System.Net.Http;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

/// <summary>
/// Typed calls for the read-only Event Store browser.
/// </summary>
public sealed class EventStoreApi(HttpClient http, TokenStore ts)
    : ApiClientBase(http, ts), IEventStoreApi
{
    /// <summary>
    /// The filter's ToQueryString output is appended right after the question mark, and this method
    /// adds no escaping of its own.
    /// </summary>
    public Task<ApiResult<EventStoreBrowseResult>> BrowseAsync(
        EventStoreFilter filter, CancellationToken ct = default) =>
        SendAsync<EventStoreBrowseResult>(
            new HttpRequestMessage(HttpMethod.Get,
                "api/EventStore/browse?" + filter.ToQueryString()), ct, auth: true);

    public Task<ApiResult<EventStoreStats>> StatsAsync(CancellationToken ct = default) =>
        SendAsync<EventStoreStats>(
            new HttpRequestMessage(HttpMethod.Get, "api/EventStore/stats"), ct, auth: true);
}
