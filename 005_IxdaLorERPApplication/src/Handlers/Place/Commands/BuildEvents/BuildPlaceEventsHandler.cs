/*
 * Backfills the event store for places that have no stored events yet. It loads every place and
 * the aggregate ids already recorded under the "Place" type, keeps the places missing from that
 * set, and writes one Created event with sequence 1 for each. Each place is saved with its own
 * CompleteAsync inside a try block, so a failure is logged and the loop moves on to the next
 * place.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Places.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Handlers.Place.Commands.BuildEvents
{
    public class BuildPlaceEventsHandler : IRequestHandler<BuildPlaceEventsModel, bool>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<BuildPlaceEventsHandler> _logger;

        public BuildPlaceEventsHandler(
            IUnitOfWork unitOfWork,
            ILogger<BuildPlaceEventsHandler> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<bool> Handle(BuildPlaceEventsModel request, CancellationToken cancellationToken)
        {
            // 1. جلب كل الأماكن
            var allPlaces = await _unitOfWork.Places.GetAllAsync();

            // 2. جلب كل الـ AggregateId الموجودة في جدول StoredEvents
            var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Place");

            // 3. تصفية: الأماكن التي لا وجود لها في StoredEvents
            var placesWithoutEvents = allPlaces
                .Where(p => !existingIds.Contains(p.Id))
                .ToList();

            // With nothing to backfill it logs and returns true without touching the store.
            if (placesWithoutEvents.Count == 0)
            {
                _logger.LogInformation("لا يوجد أماكن بدون أحداث - لا حاجة للبناء");
                return true;
            }

            _logger.LogInformation("تم العثور على {Count} مكان بدون أحداث، جاري البناء...",
                placesWithoutEvents.Count);

            var successCount = 0;
            foreach (var place in placesWithoutEvents)
            {
                try
                {
                    // Sequence 1 matches what CreatePlaceCommandHandler publishes for a new place,
                    // so backfilled places end up in the same state as freshly created ones.
                    var storedEvent = place.ToCreatedDto().ToBackfillStoredEvent(place.Id, sequence: 1);
                    // اضبط الـ sequence إلى 1 في الكائن المحمل حتى تعكس قاعدة البيانات الواقع.
                    place.SetSequence(1);

                    await _unitOfWork.EventStore.AddAsync(storedEvent);
                    await _unitOfWork.CompleteAsync();

                    successCount++;
                    _logger.LogInformation("تم بناء حدث Created للمكان {Id} ({Index}/{Total})",
                        place.Id, successCount, placesWithoutEvents.Count);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "فشل بناء أحداث للمكان {Id}", place.Id);
                }
            }

            _logger.LogInformation("اكتمل البناء: {Success}/{Total} مكان",
                successCount, placesWithoutEvents.Count);

            // Returns true even when some places failed; the success and total counts appear only
            // in the log.
            return true;
        }
    }

    /// <summary>
    /// Request record with no data; BuildPlaceEventsHandler returns a bool for it.
    /// </summary>
    public record BuildPlaceEventsModel() : IRequest<bool>;
}
