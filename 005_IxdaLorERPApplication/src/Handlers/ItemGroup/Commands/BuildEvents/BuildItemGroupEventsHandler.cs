/*
 * Backfills a first created event for each item group that has none in the event store, so older
 * groups gain an event history. The handler loads all groups and the aggregate ids that already
 * have events, keeps the groups whose id is missing from that set, then stores a sequence-1
 * backfill event for each one and sets its sequence to 1. Each group is committed on its own, so a
 * failure is logged and skipped without stopping the rest.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.ItemGroups.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.BuildEvents
{
    public class BuildItemGroupEventsHandler : IRequestHandler<BuildItemGroupEventsModel, bool>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<BuildItemGroupEventsHandler> _logger;

        public BuildItemGroupEventsHandler(
            IUnitOfWork unitOfWork,
            ILogger<BuildItemGroupEventsHandler> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<bool> Handle(BuildItemGroupEventsModel request, CancellationToken cancellationToken)
        {
            var allItemGroups = await _unitOfWork.ItemGroups.GetAllAsync();
            // The store is queried with the ItemGroup type name as the aggregate kind, so ids
            // stored under a different name would not count as existing.
            var itemGroupIdsWithEvents = await _unitOfWork.EventStore.GetAggregateIdsAsync(nameof(Core.Entities.ItemGroups.ItemGroup));

            var existingIds = itemGroupIdsWithEvents;
            var itemGroupsWithoutEvents = allItemGroups
                .Where(g => !existingIds.Contains(g.Id))
                .ToList();

            if (itemGroupsWithoutEvents.Count == 0)
            {
                _logger.LogInformation("لا يوجد مجموعات أصناف بدون أحداث - لا حاجة للبناء");
                return true;
            }

            _logger.LogInformation("تم العثور على {Count} مجموعة أصناف بدون أحداث، جاري البناء...", itemGroupsWithoutEvents.Count);

            var successCount = 0;
            foreach (var itemGroup in itemGroupsWithoutEvents)
            {
                try
                {
                    // Both the event and the entity get sequence 1, the same value the create
                    // handler uses, so later NextSequence calls continue from it.
                    var createdEvent = itemGroup.ToCreatedDto().ToBackfillStoredEvent(itemGroup.Id, sequence: 1);
                    itemGroup.SetSequence(1);

                    await _unitOfWork.EventStore.AddAsync(createdEvent);
                    // Committing inside the loop saves each group separately, so if a later group
                    // fails, the groups before it stay saved.
                    await _unitOfWork.CompleteAsync();

                    successCount++;
                    _logger.LogInformation("تم بناء حدث Created لمجموعة الأصناف {Id} ({Index}/{Total})",
                        itemGroup.Id, successCount, itemGroupsWithoutEvents.Count);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "فشل بناء أحداث لمجموعة الأصناف {Id}", itemGroup.Id);
                }
            }

            _logger.LogInformation("اكتمل البناء: {Success}/{Total} مجموعة أصناف", successCount, itemGroupsWithoutEvents.Count);
            // Returns true even when some or all groups failed; only the logged counts show how
            // many succeeded.
            return true;
        }
    }

    public record BuildItemGroupEventsModel : IRequest<bool>;
}
