using IxdaLor.ERP.Core.Entities.Outbox;

namespace IxdaLor.ERP.Core.Entities.Events
{
    /// <summary>
    /// Represents a domain event that has been stored in the event store.
    /// Stored in MsSql no-tracking schema for event sourcing.
    /// </summary>
    public class StoredEvent
    {
        /// <summary>
        /// Gets or sets the aggregate type name (e.g., "User", "Bank").
        /// </summary>
        public string AggregateType { get; private set; } = string.Empty;

        /// <summary>
        /// Gets or sets the event type name.
        /// </summary>
        public string EventType { get; private set; } = string.Empty;

        /// <summary>
        /// Gets or sets the serialized event payload as JSON.
        /// </summary>
        public string Payload { get; private set; } = string.Empty;

        /// <summary>
        /// Private constructor for the persistence layer; new events go through the public
        /// constructor so Id and CreatedAt are always assigned.
        /// </summary>
        private StoredEvent() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="StoredEvent"/> class.
        /// </summary>
        /// <param name="aggregateId">The unique identifier of the aggregate that raised the event.</param>
        /// <param name="aggregateType">The aggregate type name.</param>
        /// <param name="eventType">The event type name.</param>
        /// <param name="payload">The serialized event payload.</param>
        /// <param name="sequenceNumber">The sequence number for ordering events per aggregate.</param>
        public StoredEvent(Guid aggregateId, string aggregateType, string eventType, string payload, long sequenceNumber, Guid? departmentId = null)
        {
            Id = Guid.NewGuid();
            AggregateId = aggregateId;
            AggregateType = aggregateType;
            EventType = eventType;
            Payload = payload;
            // SequenceNumber is taken as given and never checked here; the caller must supply the
            // next number in this aggregate's stream so ordering stays correct.
            SequenceNumber = sequenceNumber;
            // DepartmentId defaults to null for events that belong to no department.
            DepartmentId = departmentId;
            // Local time, like OutboxMessage.CreatedAt.
            CreatedAt = DateTime.Now;
        }

        /// <summary>
        /// Gets or sets the unique identifier of this stored event.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets or sets the unique identifier of the aggregate that raised this event.
        /// </summary>
        public Guid AggregateId { get; private set; }

        /// <summary>
        /// Gets or sets the sequence number of the event within its aggregate stream.
        /// Used for ordering events when reconstructing aggregate state.
        /// </summary>
        public long SequenceNumber { get; private set; }

        /// <summary>
        /// Gets or sets the timestamp when the event was stored.
        /// </summary>
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// Gets or sets the department this event belongs to, used for auto Kafka topic routing.
        /// Null for non-scoped events.
        /// </summary>
        public Guid? DepartmentId { get; private set; }

        // Navigation properties

        /// <summary>
        /// Gets or sets the associated outbox message entry for transactional outbox pattern.
        /// </summary>
        public OutboxMessage? OutboxMessage { get; private set; }
        /// <summary>
        ///attach with outbox message entry
        /// </summary>
        public StoredEvent WithOutbox(string topicName)
        {
            // Must run after the constructor has set Id, since the outbox row copies Id as its
            // EventId. Calling it again replaces the earlier outbox message instead of adding a
            // second one.
            OutboxMessage = new(Id, topicName);
            // Returns this so it can be chained straight after construction.
            return this;
        }
}
}
