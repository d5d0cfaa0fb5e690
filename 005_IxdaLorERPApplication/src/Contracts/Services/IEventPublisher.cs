/*
 * Publishes an auditable event payload for an aggregate id at a given sequence number.
 */
using IxdaLor.ERP.Application.Events;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IEventPublisher
    {
        Task PublishAsync<TDto>(TDto payload, Guid aggregateId, long sequence, CancellationToken cancellationToken = default)
            where TDto : class, IAuditableEvent;
    }
}
