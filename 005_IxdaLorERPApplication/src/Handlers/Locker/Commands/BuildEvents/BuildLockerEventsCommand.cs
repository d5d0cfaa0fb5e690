using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Lockers.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Handlers.Locker.Commands.BuildEvents;

/// <summary>
/// أمر بناء أحداث الخزنة للبيانات التاريخية التي لا تملك أحداثاً مسجلة في EventStore
/// </summary>
public record BuildLockerEventsModel : IRequest<bool>;

/// <summary>
/// معالج بناء الأحداث المتأخرة للخزنة
/// </summary>
public class BuildLockerEventsHandler : IRequestHandler<BuildLockerEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildLockerEventsHandler> _logger;

    public BuildLockerEventsHandler(
        IUnitOfWork unitOfWork,
        ILogger<BuildLockerEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    /// <summary>
    /// بناء الأحداث المتأخرة للخزنات
    /// - البحث عن الخزنات التي لا تملك أحداثاً في EventStore
    /// - إرسال حدث Created لكل خزنة بدون أحداث
    /// - استخدام SetSequence(1L) للبيانات التاريخية لضمان تسلسل الحدث الأول
    /// </summary>
    public async Task<bool> Handle(BuildLockerEventsModel request, CancellationToken cancellationToken)
    {
        // All lockers are loaded into memory and compared with the aggregate ids already in the
        // event store.
        var allLockers = await _unitOfWork.Lockers.GetAllAsync();

        // "Locker" is the aggregate type key; only lockers with no stored event under it are
        // backfilled.
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Locker");

        var lockersWithoutEvents = allLockers
            .Where(l => !existingIds.Contains(l.Id))
            .ToList();

        // Nothing to do still counts as success, so the job returns true.
        if (lockersWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد خزنات بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} خزنة بدون أحداث، جاري البناء...", lockersWithoutEvents.Count);

        var successCount = 0;
        // Each locker is saved on its own, so a failure rolls back only that locker and the loop
        // goes on; the method returns true even if every locker fails, and only the final log
        // shows the success count, for example 7/10.
        foreach (var locker in lockersWithoutEvents)
        {
            try
            {
                var dto = locker.ToCreatedDto();
                // Backfilled events take sequence 1, the same as a newly created locker, so
                // history and new data follow one numbering.
                var storedEvent = dto.ToBackfillStoredEvent(locker.Id, 1L);
                // ✅ استخدام SetSequence(1L) للبيانات التاريخية لضمان أن الحدث الأول في الخزنة له التسلسل 1
                locker.SetSequence(1L);

                await _unitOfWork.EventStore.AddAsync(storedEvent);
                await _unitOfWork.CompleteAsync();

                successCount++;

                _logger.LogInformation("تم بناء حدث Created للخزنة {Id} ({Index}/{Total})",
                    locker.Id, successCount, lockersWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "فشل بناء أحداث للخزنة {Id}", locker.Id);
                // لا نقطع الدورة - نتابع مع الخزنات الأخرى
            }
        }

        _logger.LogInformation("اكتمل البناء: {Success}/{Total} خزنة",
            successCount, lockersWithoutEvents.Count);

        return true;
    }
}
