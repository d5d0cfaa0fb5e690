using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Core.Entities.Events;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.EventStore;

/// <summary>
/// Read-only browse of the stored events (api/EventStore): one filtered page, and the store's
/// counters.
/// </summary>
[Route("api/[controller]")]
public class EventStoreController(IEventStoreRepository eventStore) : ApiController
{
    private readonly IEventStoreRepository _eventStore = eventStore;

    [HttpGet("browse")]
    public async Task<ActionResult<Response<EventStoreBrowseResult>>> Browse(
        [FromQuery] string? search,
        [FromQuery] string? aggregateType,
        [FromQuery] string? eventType,
        [FromQuery] DateTime? from,
        [FromQuery] DateTime? to,
        [FromQuery] int page = 1,
        [FromQuery] int pageSize = 25)
    {
        var (rows, total) = await _eventStore.BrowseAsync(search, aggregateType, eventType, from, to, page, pageSize);
        return Ok(Core.Shared.Response.Success(new EventStoreBrowseResult(total, rows)));
    }

    [HttpGet("stats")]
    public async Task<ActionResult<Response<EventStoreStatsData>>> Stats()
    {
        var stats = await _eventStore.GetStatsAsync();
        return Ok(Core.Shared.Response.Success(stats));
    }
}

/// <summary>
/// One page of events with the number of all events the filters match.
/// </summary>
public sealed record EventStoreBrowseResult(int Total, List<StoredEvent> Items);
