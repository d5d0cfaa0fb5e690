using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Admin;

/// <summary>
/// Read-only browse of the event-sourced log. Stats is a small set of
/// counters.
/// </summary>
public interface IEventStoreApi
{
    /// <summary>
    /// Paging and filters come from the filter's query string.
    /// </summary>
    Task<ApiResult<EventStoreBrowseResult>> BrowseAsync(EventStoreFilter filter, CancellationToken ct = default);
    /// <summary>
    /// Counters only, independent of any filter.
    /// </summary>
    Task<ApiResult<EventStoreStats>> StatsAsync(CancellationToken ct = default);
}
