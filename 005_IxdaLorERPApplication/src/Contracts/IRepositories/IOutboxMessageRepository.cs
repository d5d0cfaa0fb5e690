/*
 * Reads and updates outbox messages as they move through processing. It fetches pending,
 * failed-for-retry and stuck batches, then marks each message as processing, processed with
 * deletion, or failed.
 */
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.Outbox;

namespace IxdaLor.ERP.Application.Contracts.IRepositories
{
    public interface IOutboxMessageRepository : IRepository<OutboxMessage>
    {
        Task<List<OutboxMessage>> GetPendingAsync(int batchSize = 100);
        Task<List<OutboxMessage>> GetFailedForRetryAsync(int maxRetryCount, int batchSize = 100);
        Task<List<OutboxMessage>> GetStuckInProcessingAsync(TimeSpan timeout);
        Task MarkAsProcessingAsync(Guid messageId, string processedBy);
        Task MarkAsProcessedAndDeleteAsync(Guid messageId);
        Task MarkAsFailedAsync(Guid messageId, string errorMessage);
        /// <summary>
        /// Both bulk operations report their outcome as an int.
        /// </summary>
        Task<int> ResetForRetryAsync(List<Guid> messageIds);
        Task<int> DeleteProcessedOlderThanAsync(DateTime olderThan);
    }
}
