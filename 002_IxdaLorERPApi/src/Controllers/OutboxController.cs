/*
 * Gives operators HTTP access to the event store and the outbox. It can read stored events page by
 * page or in full for replay, read the highest sequence number per aggregate type or per
 * aggregate, and reset chosen outbox messages so they are retried. Each action calls one
 * repository method and maps the results to the DTOs declared at the end of the file. Each action
 * also wraps its work in a try/catch that logs the exception and returns a fixed 500 text, so
 * failure details reach only the log. Paging works by cursor: a client feeds LastSequence back in
 * as afterSequence until HasMore is false.
 */
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Contracts.IRepositories;

namespace IxdaLor.ERP.Api.Controllers;

/// <summary>
/// Admin API for debugging, monitoring, and manual operations on Outbox and EventStore
/// </summary>
[Route(RouteConstants.ClientVersionV1 + "/[controller]")]
[ApiExplorerSettings(GroupName = RouteConstants.ClientVersionV1Group)]
public class OutboxController : ApiController
{

    private readonly IEventStoreRepository _eventStore;
    private readonly IOutboxMessageRepository _outboxRepo;
    private readonly ILogger<OutboxController> _logger;

    public OutboxController(
        IEventStoreRepository eventStore,
        IOutboxMessageRepository outboxRepo,
        ILogger<OutboxController> logger)
    {
        _eventStore = eventStore;
        _outboxRepo = outboxRepo;
        _logger = logger;
    }

    // ==================== Event Replay ====================

    /// <summary>
    /// Get events for replay by aggregate type and ID
    /// </summary>
    [HttpGet("replay/{aggregateType}/{aggregateId}")]
    public async Task<IActionResult> GetEventsForReplay(
        string aggregateType,
        Guid aggregateId,
        [FromQuery] long afterSequence = 0,
        [FromQuery] int batchSize = 100)
    {
        try
        {
            _logger.LogInformation(
                "Replay requested for {AggregateType}/{AggregateId} after sequence {Sequence}",
                aggregateType, aggregateId, afterSequence);

            var events = await _eventStore.GetAfterSequenceAsync(
                aggregateType,
                aggregateId,
                afterSequence,
                batchSize);

            // Copies each stored event field by field; SequenceNumber becomes Sequence, and
            // Payload passes through as the stored string without being parsed.
            var result = events.Select(e => new ReplayEventDto
            {
                EventId = e.Id,
                AggregateId = e.AggregateId,
                AggregateType = e.AggregateType,
                EventType = e.EventType,
                Sequence = e.SequenceNumber,
                Payload = e.Payload,
                CreatedAt = e.CreatedAt
            }).ToList();

            // HasMore is inferred from a full page. With 250 events and batchSize 100, the pages
            // hold 100, 100 and 50, and only the last reports false. With exactly 200 events, the
            // second page still reports true and the third comes back empty. An empty page keeps
            // LastSequence at afterSequence, so resuming from it asks for the same position again.
            return Ok(new ReplayResponse
            {
                Events = result,
                HasMore = result.Count == batchSize,
                LastSequence = result.Any() ? result.Max(e => e.Sequence) : afterSequence
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error during replay for {AggregateType}/{AggregateId}", aggregateType, aggregateId);
            return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred during replay");
        }
    }

    /// <summary>
    /// Get all events for an aggregate (full replay from beginning)
    /// </summary>
    [HttpGet("replay/{aggregateType}/{aggregateId}/all")]
    public async Task<IActionResult> GetAllEventsForAggregate(
        string aggregateType,
        Guid aggregateId)
    {
        try
        {
            _logger.LogInformation(
                "Full replay requested for {AggregateType}/{AggregateId}",
                aggregateType, aggregateId);

            // Loads every event of the aggregate in one call with no page limit, and ToList holds
            // the whole stream in memory for a single response.
            var events = await _eventStore.GetByAggregateAsync(aggregateType, aggregateId);

            var result = events.Select(e => new ReplayEventDto
            {
                EventId = e.Id,
                AggregateId = e.AggregateId,
                AggregateType = e.AggregateType,
                EventType = e.EventType,
                Sequence = e.SequenceNumber,
                Payload = e.Payload,
                CreatedAt = e.CreatedAt
            }).ToList();

            // HasMore is fixed at false because nothing was paged; an aggregate with no events
            // reports LastSequence 0.
            return Ok(new ReplayResponse
            {
                Events = result,
                HasMore = false,
                LastSequence = result.Any() ? result.Max(e => e.Sequence) : 0
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error during full replay for {AggregateType}/{AggregateId}", aggregateType, aggregateId);
            return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred during replay");
        }
    }

    /// <summary>
    /// Get events by type for bulk replay (e.g., replay all sale events)
    /// </summary>
    [HttpGet("replay/{aggregateType}")]
    public async Task<IActionResult> GetEventsByType(
        string aggregateType,
        [FromQuery] long afterSequence = 0,
        [FromQuery] int batchSize = 1000)
    {
        try
        {
            _logger.LogInformation(
                "Bulk replay requested for {AggregateType} after sequence {Sequence}",
                aggregateType, afterSequence);

            // No aggregate id is passed, so one page can hold events of several aggregates of this
            // type; the default page of 1000 is ten times the per-aggregate default.
            var events = await _eventStore.GetAfterSequenceByTypeAsync(
                aggregateType,
                afterSequence,
                batchSize);

            var result = events.Select(e => new ReplayEventDto
            {
                EventId = e.Id,
                AggregateId = e.AggregateId,
                AggregateType = e.AggregateType,
                EventType = e.EventType,
                Sequence = e.SequenceNumber,
                Payload = e.Payload,
                CreatedAt = e.CreatedAt
            }).ToList();

            // Uses the same full-page rule and cursor fallback as the per-aggregate replay, so the
            // same resume loop works here.
            return Ok(new ReplayResponse
            {
                Events = result,
                HasMore = result.Count == batchSize,
                LastSequence = result.Any() ? result.Max(e => e.Sequence) : afterSequence
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error during bulk replay for {AggregateType}", aggregateType);
            return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred during replay");
        }
    }

    // ==================== Sequence Info ====================

    /// <summary>
    /// Get last sequence number for an aggregate type
    /// </summary>
    [HttpGet("sequence/{aggregateType}")]
    public async Task<IActionResult> GetLastSequence(string aggregateType)
    {
        try
        {
            // A null sequence from the repository is reported as 0; AggregateId stays null in this
            // type-wide answer.
            var sequence = await _eventStore.GetLastSequenceByTypeAsync(aggregateType);
            return Ok(new SequenceInfoResponse
            {
                AggregateType = aggregateType,
                LastSequence = sequence ?? 0
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting last sequence for {AggregateType}", aggregateType);
            return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred");
        }
    }

    /// <summary>
    /// Get last sequence number for a specific aggregate
    /// </summary>
    [HttpGet("sequence/{aggregateType}/{aggregateId}")]
    public async Task<IActionResult> GetLastSequenceForAggregate(
        string aggregateType,
        Guid aggregateId)
    {
        try
        {
            // Uses the same null-to-0 mapping as the type-wide endpoint, with the aggregate id
            // echoed back.
            var sequence = await _eventStore.GetLastSequenceAsync(aggregateType, aggregateId);
            return Ok(new SequenceInfoResponse
            {
                AggregateType = aggregateType,
                AggregateId = aggregateId,
                LastSequence = sequence ?? 0
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting last sequence for {AggregateType}/{AggregateId}",
                aggregateType, aggregateId);
            return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred");
        }
    }

    // ==================== Retry ====================

    /// <summary>
    /// Reset failed outbox messages for retry
    /// </summary>
    /// <param name="request">IDs of messages to retry</param>
    /// <returns>Number of messages reset for retry</returns>
    [HttpPost("retry")]
    public async Task<IActionResult> RetryFailedMessages([FromBody] RetryRequest request)
    {
        try
        {
            // The null-conditional check also catches a null request or a null list, and an empty
            // list gets the same 400.
            if (request?.MessageIds == null || !request.MessageIds.Any())
            {
                return BadRequest("No message IDs provided");
            }

            _logger.LogInformation(
                "Manual retry requested for {Count} messages",
                request.MessageIds.Count);

            var resetCount = await _outboxRepo.ResetForRetryAsync(request.MessageIds);

            // ResetCount comes from the repository and RequestedCount is the raw list length,
            // duplicates included, so for ids [a, a, b] RequestedCount is 3.
            return Ok(new RetryResponse
            {
                ResetCount = resetCount,
                RequestedCount = request.MessageIds.Count
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrying failed messages");
            return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred");
        }
    }
}

// ==================== DTOs ====================

public class ReplayEventDto
{
    public Guid EventId { get; set; }
    public Guid AggregateId { get; set; }
    public string AggregateType { get; set; } = string.Empty;
    public string EventType { get; set; } = string.Empty;
    /// <summary>
    /// Carries the store's SequenceNumber, which LastSequence in ReplayResponse is computed from.
    /// </summary>
    public long Sequence { get; set; }
    public string Payload { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}

public class ReplayResponse
{
    public List<ReplayEventDto> Events { get; set; } = new();
    /// <summary>
    /// True when the page came back full, so another request may return more; always false for the
    /// full-aggregate replay.
    /// </summary>
    public bool HasMore { get; set; }
    /// <summary>
    /// Holds the highest Sequence in Events, or the requested cursor (0 for the full replay) when
    /// Events is empty; pass it back as afterSequence.
    /// </summary>
    public long LastSequence { get; set; }
}

public class SequenceInfoResponse
{
    public string AggregateType { get; set; } = string.Empty;
    /// <summary>
    /// Null for the type-wide sequence endpoint and set for the per-aggregate one.
    /// </summary>
    public Guid? AggregateId { get; set; }
    public long LastSequence { get; set; }
}

public class RetryRequest
{
    /// <summary>
    /// Defaults to an empty list, which the retry action rejects with 400; a JSON null leaves it
    /// null, which the same check catches.
    /// </summary>
    public List<Guid> MessageIds { get; set; } = new();
}

public class RetryResponse
{
    public int ResetCount { get; set; }
    public int RequestedCount { get; set; }
}
