/*
 * Backfills the event store with a Created event for every origen number that has no events stored
 * under the "OrigenNumber" aggregate type. It loads all origen numbers and the aggregate ids that
 * already have events, then keeps only the origen numbers whose id is missing from that set. For
 * each one it builds a stored event at sequence 1, sets the entity's sequence to 1, adds the event
 * and commits. A failure on one origen number is logged and skipped, and the handler returns true
 * once the loop ends.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1;
using IxdaLor.ERP.Application.Events;
using System.Threading;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.BuildEvents;

/// <summary>
/// معالج أمر بناء الأحداث للأرقام الأصلية
/// </summary>
public class BuildOrigenNumberEventsHandler : IRequestHandler<BuildOrigenNumberEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildOrigenNumberEventsHandler> _logger;

    public BuildOrigenNumberEventsHandler(IUnitOfWork unitOfWork, ILogger<BuildOrigenNumberEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildOrigenNumberEventsModel request, CancellationToken cancellationToken)
    {
        // الحصول على جميع الأرقام الأصلية
        var allOrigenNumbers = await _unitOfWork.OrigenNumbers.GetAllAsync();
        
        // الحصول على IDs التي لديها أحداث مسبقاً
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("OrigenNumber");

        // العثور على الأرقام الأصلية التي ليس لديها أحداث
        var origenNumbersWithoutEvents = allOrigenNumbers.Where(o => !existingIds.Contains(o.Id)).ToList();

        // Every origen number already has events, so nothing is written and the run still counts
        // as successful.
        if (origenNumbersWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد أرقام أصلية بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} رقم أصلي بدون أحداث، جاري البناء...", origenNumbersWithoutEvents.Count);

        int successCount = 0;

        foreach (var origenNumber in origenNumbersWithoutEvents)
        {
            // Each origen number gets its own try, so one failure does not stop the rest;
            // successCount counts only the ones that reached the commit.
            try
            {
                // إنشاء الحدث من البيانات الحالية
                var storedEvent = origenNumber.ToCreatedDto().ToBackfillStoredEvent(origenNumber.Id, 1);
                
                // تعيين التسسلل للجذر
                origenNumber.SetSequence(1);

                await _unitOfWork.EventStore.AddAsync(storedEvent);
                // The commit runs inside the loop, so each event is saved on its own and events
                // saved earlier stay saved if a later one throws.
                await _unitOfWork.CompleteAsync();

                successCount++;
                // The index shown is the success count, not the loop position: with 3 items where
                // the second fails, the log lines read 1/3 and then 2/3.
                _logger.LogInformation("تم بناء حدث Created للرقم الأصلي {Id} ({Index}/{Total})", 
                    origenNumber.Id, successCount, origenNumbersWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "فشل بناء أحداث للرقم الأصلي {Id}", origenNumber.Id);
            }
        }

        // For example, 5 origen numbers with one failure end as 4/5.
        _logger.LogInformation("اكتمل البناء: {Success}/{Total} رقم أصلي", successCount, origenNumbersWithoutEvents.Count);

        return true;
    }
}

/// <summary>
/// نموذج طلب بناء الأحداث للأرقام الأصلية
/// </summary>
public record BuildOrigenNumberEventsModel : IRequest<bool>;
