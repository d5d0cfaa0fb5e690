/*
 * Backfills event-store history for items that have none yet. It loads all items, asks the event
 * store which aggregate ids already have events under the item aggregate name, and keeps only the
 * items missing from that set. Each such item gets a Created event at sequence 1, plus a Deleted
 * event if it is soft-deleted. Each item is committed on its own inside a try block, so one
 * failure is logged and the loop moves on to the next item.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Items.V2;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Extensions;


#nullable enable
namespace IxdaLor.ERP.Application.Handlers.Item.Commands.BuildEvents ;

/// <summary>
/// Carries no data; sending it runs the backfill over all items.
/// </summary>
public record BuildItemEventsModel : IRequest<bool>; 
    

    public class BuildItemEventsHandler : IRequestHandler<BuildItemEventsModel, bool>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<BuildItemEventsHandler> _logger;

        public BuildItemEventsHandler(
            IUnitOfWork unitOfWork,
            ILogger<BuildItemEventsHandler> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<bool> Handle(BuildItemEventsModel request, CancellationToken cancellationToken)
        {
            // جلب كل الأصناف
            var allItems = await _unitOfWork.Item.GetAllItemAsync(AsItem.GetAll);

            // جلب IDs اللي عليها أحداث
            var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync(nameof(Core.Entities.ItemComponent.Item));

            // فلترة الأصناف اللي ملهاش أحداث
            var itemsWithoutEvents = allItems.Where(i => !existingIds.Contains(i.Id)).ToList();

            // Early exit when every item already has events, so nothing is written and nothing is
            // committed.
            if (itemsWithoutEvents.Count == 0)
            {
                _logger.LogInformation("لا يوجد أصناف بدون أحداث - لا حاجة للبناء");
                return true;
            }

            _logger.LogInformation("تم العثور على {Count} صنف بدون أحداث، جاري البناء...", itemsWithoutEvents.Count);

            int successCount = 0;

            foreach (var item in itemsWithoutEvents)
            {
                try
                {
                    // 1. Created Event
                    var createdEvent = item.ToCreatedDto().ToBackfillStoredEvent(item.Id, 1);
                    // Sets the sequence to 1 before NextSequence is called below, so the Deleted
                    // event takes the sequence that follows the Created event.
                    item.SetSequence(1);
                    await _unitOfWork.EventStore.AddAsync(createdEvent);

                    // 2. Deleted Event (إذا كان محذوف)
                    if (item.IsDeleted)
                    {
                        var deletedEvent = item.ToDeletedDto().ToBackfillStoredEvent(item.Id, item.NextSequence());
                        await _unitOfWork.EventStore.AddAsync(deletedEvent);
                    }

                    // Commits per item rather than once at the end, so items already saved stay
                    // saved when a later item throws.
                    await _unitOfWork.CompleteAsync();

                    successCount++;
                    var status = item.IsDeleted ? "محذوف (Created+Deleted)" : "نشط (Created)";
                    _logger.LogInformation("تم بناء أحداث للصنف {ItemId} - {Status} ({Index}/{Total})", item.Id, status, successCount, itemsWithoutEvents.Count);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "فشل بناء أحداث للصنف {ItemId}", item.Id);
                }
            }

            _logger.LogInformation("اكتمل البناء: {Success}/{Total} صنف", successCount, itemsWithoutEvents.Count);
            // Returns true even if some or all items failed; the failures show up only in the
            // error logs and in the Success/Total figure.
            return true;
        }
    }
