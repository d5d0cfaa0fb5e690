using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Services
{
    /// <summary>
    /// Stores published events in the request's unit of work (event store, outbox when event
    /// sourcing is on, audit line); they are saved with the caller's CompleteAsync.
    /// </summary>
    public sealed class EventPublisher : IEventPublisher
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public EventPublisher(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public Task PublishAsync<TDto>(TDto payload, Guid aggregateId, long sequence, CancellationToken cancellationToken = default)
            where TDto : class, IAuditableEvent
            => payload.PersistAsync(aggregateId, sequence, _currentUser, _unitOfWork);
    }
}
