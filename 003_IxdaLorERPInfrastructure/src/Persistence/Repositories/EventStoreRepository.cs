/*
 * Reads and summarizes persisted events through the EF Core context. Per-aggregate and per-type
 * reads return events in ascending SequenceNumber order, and the "after sequence" variants let a
 * caller fetch them in batches by passing back the last sequence it received. BrowseAsync builds
 * one no-tracking query from optional filters, counts it, then returns one page, newest first.
 * GetStatsAsync runs several aggregate queries over the whole table for a summary.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Core.Entities.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class EventStoreRepository : Repository<StoredEvent>, IEventStoreRepository
    {
        private readonly ERPDbContext _context;

        public EventStoreRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// FindAsync checks entities the context already tracks before querying, and yields null
        /// when no event has this id.
        /// </summary>
        public async Task<StoredEvent> GetByIdAsync(Guid id)
        {
            return await _context.EventStore.FindAsync(id);
        }

        public async Task<List<StoredEvent>> GetByAggregateAsync(string aggregateType, Guid aggregateId)
        {
            return await _context.EventStore
                .Where(e => e.AggregateType == aggregateType && e.AggregateId == aggregateId)
                .OrderBy(e => e.SequenceNumber)
                .ToListAsync();
        }

        /// <summary>
        /// afterSequence is exclusive. With afterSequence 5 and batchSize 100, this returns at most
        /// 100 events starting above 5. Passing the last returned SequenceNumber as the next
        /// afterSequence walks through the stream.
        /// </summary>
        public async Task<List<StoredEvent>> GetAfterSequenceAsync(
            string aggregateType, Guid aggregateId, long afterSequence, int batchSize = 100)
        {
            return await _context.EventStore
                .Where(e => e.AggregateType == aggregateType
                         && e.AggregateId == aggregateId
                         && e.SequenceNumber > afterSequence)
                .OrderBy(e => e.SequenceNumber)
                .Take(batchSize)
                .ToListAsync();
        }

        /// <summary>
        /// Spans every aggregate of the type, so a batch can mix aggregates, still ordered only by
        /// SequenceNumber.
        /// </summary>
        public async Task<List<StoredEvent>> GetAfterSequenceByTypeAsync(
            string aggregateType, long afterSequence, int batchSize = 1000)
        {
            return await _context.EventStore
                .Where(e => e.AggregateType == aggregateType
                         && e.SequenceNumber > afterSequence)
                .OrderBy(e => e.SequenceNumber)
                .Take(batchSize)
                .ToListAsync();
        }

        public async Task<long?> GetLastSequenceAsync(string aggregateType, Guid aggregateId)
        {
            // The cast to long? makes MaxAsync return null for an aggregate with no events instead
            // of throwing, so callers must handle null as "no events yet".
            return await _context.EventStore
                .Where(e => e.AggregateType == aggregateType && e.AggregateId == aggregateId)
                .MaxAsync(e => (long?)e.SequenceNumber);
        }

        public async Task<long?> GetLastSequenceByTypeAsync(string aggregateType)
        {
            return await _context.EventStore
                .Where(e => e.AggregateType == aggregateType)
                .MaxAsync(e => (long?)e.SequenceNumber);
        }

        public async Task<HashSet<Guid>> GetAggregateIdsAsync(string aggregateType)
        {
            // Distinct runs in the database, so only unique ids are transferred before the
            // in-memory set is built.
            var ids = await _context.EventStore
                .Where(e => e.AggregateType == aggregateType)
                .Select(e => e.AggregateId)
                .Distinct()
                .ToListAsync();

            return ids.ToHashSet();
        }

        #region Event Browser

        /// <summary>
        /// Filters combine with AND. TotalCount counts every matching row, not just the returned
        /// page.
        /// </summary>
        public async Task<(List<StoredEvent> Rows, int TotalCount)> BrowseAsync(
            string? search, string? aggregateType, string? eventType,
            DateTime? from, DateTime? to, int page, int pageSize)
        {
            // Validate defensively.
            if (page < 1) page = 1;
            // A pageSize below 1 falls back to 25, and anything above 200 is capped at 200, so a
            // request for 1000 returns at most 200 rows.
            if (pageSize < 1) pageSize = 25;
            if (pageSize > 200) pageSize = 200;

            // No tracking, because the rows are only read for display.
            IQueryable<StoredEvent> query = _context.EventStore.AsNoTracking().AsQueryable();

            // ---- Filters ----

            if (!string.IsNullOrWhiteSpace(aggregateType))
                query = query.Where(e => e.AggregateType == aggregateType);

            if (!string.IsNullOrWhiteSpace(eventType))
                query = query.Where(e => e.EventType == eventType);

            if (from.HasValue)
                query = query.Where(e => e.CreatedAt >= from.Value);

            if (to.HasValue)
                query = query.Where(e => e.CreatedAt <= to.Value);

            if (!string.IsNullOrWhiteSpace(search))
            {
                var term = search.Trim();
                // A search that parses as a GUID matches either the aggregate id or the event id
                // exactly. Any other text is a substring match on event type, aggregate type or
                // payload.
                if (Guid.TryParse(term, out var guidSearch))
                {
                    query = query.Where(e => e.AggregateId == guidSearch || e.Id == guidSearch);
                }
                else
                {
                    query = query.Where(e =>
                        e.EventType.Contains(term) ||
                        e.AggregateType.Contains(term) ||
                        e.Payload.Contains(term));
                }
            }

            // ---- Count + page ----

            var totalCount = await query.CountAsync();

            // Newest first, with SequenceNumber breaking ties on equal timestamps. With page 3 and
            // pageSize 25, the first 50 rows are skipped.
            var items = await query
                .OrderByDescending(e => e.CreatedAt)
                .ThenByDescending(e => e.SequenceNumber)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            return (items, totalCount);
        }

        /// <summary>
        /// Produces the total count, first/last timestamps, per-aggregate-type counts and distinct event types.
        /// </summary>
        public async Task<EventStoreStatsData> GetStatsAsync()
        {
            // All queries share the same no-tracking base query.
            var baseQuery = _context.EventStore.AsNoTracking().AsQueryable();

            var total = await baseQuery.CountAsync();

            // Returning early on an empty store skips the min, max and grouping queries, and
            // yields a default-constructed result.
            if (total == 0)
            {
                return new EventStoreStatsData();
            }

            var firstAt = await baseQuery.MinAsync(e => (DateTime?)e.CreatedAt);
            var lastAt = await baseQuery.MaxAsync(e => (DateTime?)e.CreatedAt);

            // Group-by on AggregateType with counts.
            var aggregateTypes = await baseQuery
                .GroupBy(e => e.AggregateType)
                .Select(g => new AggregateTypeCount { AggregateType = g.Key, Count = g.Count() })
                .OrderByDescending(x => x.Count)
                .ToListAsync();

            // Event type names come back distinct and alphabetically sorted, while aggregate types
            // are sorted by descending count.
            var eventTypes = await baseQuery
                .Select(e => e.EventType)
                .Distinct()
                .OrderBy(t => t)
                .ToListAsync();

            return new EventStoreStatsData
            {
                Total = total,
                FirstAt = firstAt,
                LastAt = lastAt,
                AggregateTypes = aggregateTypes,
                EventTypes = eventTypes,
            };
        }

        #endregion
    }
}
