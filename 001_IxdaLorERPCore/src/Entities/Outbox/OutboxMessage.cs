namespace IxdaLor.ERP.Core.Entities.Outbox
{
    /// <summary>
    /// Represents an outbox message entry that tracks event processing state for transactional outbox pattern.
    /// Stored in MsSql no-tracking schema (same DB as EventStore) to enable transactional integrity with StoredEvent.
    /// </summary>

    public class OutboxMessage
    {
        /// <summary>
        /// Gets or sets the kafka topic name for this outbox message.
        /// </summary>

        public string TopicName { get; private set; } = string.Empty;

        /// <summary>
        /// Row version for optimistic concurrency control to prevent race conditions in multi-threaded processing.
        /// SQL Server automatically manages this value on every update.
        /// </summary>
        public byte[] RowVersion { get; private set; } = [];

        /// <summary>
        /// Parameterless constructor kept private so only the persistence layer can materialise
        /// rows; code must use the public constructor, which always starts a message as Pending
        /// with zero retries.
        /// </summary>
        private OutboxMessage() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutboxMessage"/> class.
        /// </summary>
        /// <param name="eventId">The event identifier from the event store.</param>
        /// <param name="topicName">The kafka topic name for event published.</param>
        public OutboxMessage(Guid eventId, string topicName)
        {
            Id = Guid.NewGuid();
            EventId = eventId;
            TopicName = topicName;
            // Local time, not UTC, so comparisons against ProcessingStartedAt or ProcessedAt must
            // also use local time.
            CreatedAt = DateTime.Now;
            Status = OutboxStatus.Pending;
            RetryCount = 0;
        }

        /// <summary>
        /// Gets the unique identifier of the outbox message.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets the event identifier from the event store that this outbox message represents.
        /// </summary>
        public Guid EventId { get; private set; }

        /// <summary>
        /// Gets the timestamp when the outbox message was created (same transaction as event store insert).
        /// </summary>
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// Gets the timestamp when the message was successfully published to Kafka (null if not processed).
        /// </summary>
        public DateTime? ProcessedAt { get; private set; }
        /// <summary>
        /// Gets the timestamp when the lambda claim this message.
        /// </summary>
        public DateTime? ProcessingStartedAt { get; private set; }
        /// <summary>
        /// Gets the current processing status of the message.
        /// </summary>
        public OutboxStatus Status { get; private set; }

        /// <summary>
        /// Gets the number of retry attempts made to publish this message.
        /// </summary>
        public int RetryCount { get; private set; }

        /// <summary>
        /// Gets the error message from the last failed publish attempt (null if successful or not yet attempted).
        /// </summary>
        public string? ErrorMessage { get; private set; }
        /// <summary>
        /// identifier of the lambda that lock the process.
        /// </summary>
        public string? ProcessedBy { get; private set; }

        /// <summary>
        /// Marks the outbox message as processing to prevent concurrent processing.
        /// </summary>
        public void MarkAsProcessing(string processedBy)
        {
            // Status, claim time and claimer are set together; ProcessingStartedAt tells how long
            // a claim has been held.
            Status = OutboxStatus.Processing;
            ProcessingStartedAt = DateTime.Now;
            ProcessedBy = processedBy;
        }

        /// <summary>
        /// Marks the outbox message as successfully processed.
        /// </summary>
        public void MarkAsProcessed()
        {
            Status = OutboxStatus.Processed;
            // ProcessedBy and ProcessingStartedAt are left as they were, so a processed row still
            // shows who published it.
            ProcessedAt = DateTime.Now;
        }

        /// <summary>
        /// Marks the outbox message as failed with an error message.
        /// </summary>
        /// <param name="errorMessage">The error message describing why the publish failed.</param>
        public void MarkAsFailed(string errorMessage)
        {
            Status = OutboxStatus.Failed;
            ErrorMessage = errorMessage;
            // RetryCount only grows here; ResetForRetry never clears it, so it counts every
            // failure across resets.
            RetryCount++;
            // Clear lock so another Lambda can retry
            ProcessedBy = null;
            ProcessingStartedAt = null;
        }

        /// <summary>
        /// Resets the outbox message to pending status for retry.
        /// </summary>
        public void ResetForRetry()
        {
            // ErrorMessage is cleared but RetryCount is kept, so a message that fails, is reset
            // and fails again reaches a RetryCount of 2.
            Status = OutboxStatus.Pending;
            ErrorMessage = null;
            // Clear processing lock
            ProcessedBy = null;
            ProcessingStartedAt = null;
        }
    }
}
