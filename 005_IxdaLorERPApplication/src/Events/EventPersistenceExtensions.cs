using System.Text.Json;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.Events;
using IxdaLor.ERP.Core.Entities.UserLogs;

namespace IxdaLor.ERP.Application.Events
{
    /// <summary>
    /// Turns event DTOs into event store rows. The payload is a JSON envelope carrying tenant, user
    /// and schema version around the DTO, since the stored row has no columns for them.
    /// </summary>
    public static class EventPersistenceExtensions
    {
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

        public static StoredEvent ToStoredEvent<TDto>(this TDto dto, Guid aggregateId, long sequence, string userId,
            string tenantId = BackfillConstants.TenantId, Guid? departmentId = null)
            where TDto : class, IEventPayload
        {
            var payload = JsonSerializer.Serialize(new
            {
                tenantId,
                userId,
                version = dto.Version,
                data = dto
            }, JsonOptions);

            return new StoredEvent(aggregateId, dto.AggregateType, dto.EventType, payload, sequence, departmentId);
        }

        /// <summary>
        /// Topic "tenant.aggregate.event": the broker's exchange is "tenant.aggregate" and the
        /// routing key the event type.
        /// </summary>
        public static string BuildTopic(this IEventPayload dto, string tenantId = BackfillConstants.TenantId)
            => $"{tenantId}.{dto.AggregateType}.{dto.EventType}".ToLowerInvariant();

        /// <summary>
        /// An event for data that existed before the event store, recorded as the backfill user.
        /// </summary>
        public static StoredEvent ToBackfillStoredEvent<TDto>(this TDto dto, Guid aggregateId, long sequence = 1)
            where TDto : class, IEventPayload
            => dto.ToStoredEvent(aggregateId, sequence, BackfillConstants.UserId);

        /// <summary>
        /// Adds the event to the event store, with its outbox message when event sourcing is on,
        /// and the audit line of an auditable event. Saved by the caller's CompleteAsync.
        /// </summary>
        public static async Task<StoredEvent> PersistAsync<TDto>(this TDto dto, Guid aggregateId, long sequence,
            ICurrentUser currentUser, IUnitOfWork unitOfWork, Guid? departmentId = null)
            where TDto : class, IEventPayload
        {
            var tenantId = string.IsNullOrWhiteSpace(currentUser.TenantId) ? BackfillConstants.TenantId : currentUser.TenantId;
            var storedEvent = dto.ToStoredEvent(aggregateId, sequence, currentUser.Id.ToString(), tenantId,
                departmentId ?? currentUser.CurrentBranchId);

            if (unitOfWork.IsEventSourcingEnabled)
                storedEvent.WithOutbox(dto.BuildTopic(tenantId));

            await unitOfWork.EventStore.AddAsync(storedEvent);

            if (dto is IAuditableEvent auditable && currentUser.Id != Guid.Empty)
                await unitOfWork.UserLogs.AddAsync(new UserLog(currentUser.Id, auditable.AuditProcessType,
                    auditable.BuildAuditDescription(), storedEvent.Id, currentUser.IpAddress, currentUser.UserAgent, aggregateId));

            return storedEvent;
        }
    }
}
