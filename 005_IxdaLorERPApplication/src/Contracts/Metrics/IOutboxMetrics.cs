/*
 * Records outbox metrics: per-event-type outcomes, timings and retries, per-status counts, and
 * batch size with its duration in milliseconds.
 */
namespace IxdaLor.ERP.Application.Contracts.Metrics
{
    public interface IOutboxMetrics
    {
        void IncrementMessagesProcessed(string eventType, bool success);
        void RecordProcessingTime(string eventType, long milliseconds);
        void UpdateMessageStatusCount(string status, int count);
        void IncrementRetryCount(string eventType);
        void RecordBatchProcessing(int batchSize, long milliseconds);
    }
}
