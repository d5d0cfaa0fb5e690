/*
 * Plain settable holder for queue size, enabled flag, processing interval in seconds, per-minute
 * rate limit and retry cap.
 */
namespace IxdaLor.ERP.Application.Contracts
{
    public class QueueStatistics
    {
        public int QueueSize { get; set; }
        public bool IsQueueEnabled { get; set; }
        public int ProcessingIntervalSeconds { get; set; }
        public int RateLimitPerMinute { get; set; }
        public int MaxRetryAttempts { get; set; }
    }
}
