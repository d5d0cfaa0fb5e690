/*
 * Backfills a Created event for each measure unit that has none in the event store. It compares
 * all measure units against the aggregate ids stored under "MeasureUnit". For each missing unit it
 * writes a version-1 event, sets the unit's sequence to 1 and saves that unit on its own. Failures
 * are logged and skipped, and the handler returns true in every case.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.BuildEvents;

/// <summary>
/// أمر بناء أحداث وحدات القياس التاريخية
/// Build MeasureUnit Events Command
/// </summary>
public record BuildMeasureUnitEventsModel : IRequest<bool>;

/// <summary>
/// معالج بناء أحداث وحدات القياس
/// Build MeasureUnit Events Handler
/// </summary>
public class BuildMeasureUnitEventsHandler : IRequestHandler<BuildMeasureUnitEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildMeasureUnitEventsHandler> _logger;

    public BuildMeasureUnitEventsHandler(
        IUnitOfWork unitOfWork,
        ILogger<BuildMeasureUnitEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildMeasureUnitEventsModel request, CancellationToken cancellationToken)
    {
        var allMeasureUnits = await _unitOfWork.MeasureUnit.GetAllAsync();
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("MeasureUnit");
        var measureUnitsWithoutEvents = allMeasureUnits
            .Where(m => !existingIds.Contains(m.Id)).ToList();

        // With nothing to backfill, the run ends early and still returns true, so running it again
        // after a full run only logs this message.
        if (measureUnitsWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد وحدات قياس بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} وحدة قياس بدون أحداث، جاري البناء...", measureUnitsWithoutEvents.Count);

        int successCount = 0;
        foreach (var measureUnit in measureUnitsWithoutEvents)
        {
            // Each unit is saved by its own CompleteAsync, so a failing unit is logged and skipped
            // without stopping the rest. For example, with 3 units where the second throws, the
            // final log reads 2/3.
            try
            {
                var storedEvent = measureUnit.ToCreatedDto().ToBackfillStoredEvent(measureUnit.Id, 1);
                measureUnit.SetSequence(1);
                await _unitOfWork.EventStore.AddAsync(storedEvent);
                await _unitOfWork.CompleteAsync();
                successCount++;

                // The Index shown is successCount, not the loop position, so after a failure it
                // lags behind the unit's place in the list.
                _logger.LogInformation("تم بناء حدث Created لوحدة القياس {Id} ({Index}/{Total})",
                    measureUnit.Id, successCount, measureUnitsWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "فشل بناء أحداث لوحدة القياس {Id}", measureUnit.Id);
            }
        }

        _logger.LogInformation("اكتمل البناء: {Success}/{Total} وحدة قياس", successCount, measureUnitsWithoutEvents.Count);
        return true;
    }
}
