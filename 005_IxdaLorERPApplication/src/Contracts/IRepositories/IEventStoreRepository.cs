using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.Events;

namespace IxdaLor.ERP.Application.Contracts.IRepositories
{
    public interface IEventStoreRepository : IRepository<StoredEvent>
    {
        Task<StoredEvent?> GetByIdAsync(Guid id);
        /// <summary>
        /// Returns every stored event of one aggregate instance.
        /// </summary>
        Task<List<StoredEvent>> GetByAggregateAsync(string aggregateType, Guid aggregateId);
        /// <summary>
        /// Reads only events with a sequence greater than afterSequence, at most batchSize of them,
        /// so a caller can page by passing the last sequence it saw.
        /// </summary>
        Task<List<StoredEvent>> GetAfterSequenceAsync(string aggregateType, Guid aggregateId, long afterSequence, int batchSize = 100);
        Task<List<StoredEvent>> GetAfterSequenceByTypeAsync(string aggregateType, long afterSequence, int batchSize = 1000);
        /// <summary>
        /// Null when the aggregate has no stored events yet.
        /// </summary>
        Task<long?> GetLastSequenceAsync(string aggregateType, Guid aggregateId);
        Task<long?> GetLastSequenceByTypeAsync(string aggregateType);
        /// <summary>
        /// Distinct ids of all aggregates of the given type.
        /// </summary>
        Task<HashSet<Guid>> GetAggregateIdsAsync(string aggregateType);
        /// <summary>
        /// Server-side paged browse. Returns the page rows alongside
        /// the total number of matching events (filters applied).
        /// </summary>
        Task<(List<StoredEvent> Rows, int TotalCount)> BrowseAsync(
            string? search, string? aggregateType, string? eventType,
            DateTime? from, DateTime? to, int page, int pageSize);

        /// <summary>
        /// Aggregate statistics of the event store.
        /// </summary>
        Task<EventStoreStatsData> GetStatsAsync();
    }
}
