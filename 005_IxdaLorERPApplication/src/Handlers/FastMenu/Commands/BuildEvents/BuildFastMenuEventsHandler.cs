/*
 * Backfills a creation event for each fast menu that has none in the event store. It loads every
 * fast menu, loads the aggregate ids already recorded under "FastMenu", and keeps the menus whose
 * id is missing. Each remaining menu is handled in its own try block. It gets a Created event at
 * sequence 1, its own sequence set to 1, and a separate save. A menu that throws is logged and
 * skipped while the rest continue.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.FastMenus;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Commands.BuildEvents;

public record BuildFastMenuEventsModel : IRequest<bool>;

public class BuildFastMenuEventsHandler : IRequestHandler<BuildFastMenuEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildFastMenuEventsHandler> _logger;

    public BuildFastMenuEventsHandler(IUnitOfWork unitOfWork, ILogger<BuildFastMenuEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildFastMenuEventsModel request, CancellationToken cancellationToken)
    {
        var allFastMenus = await _unitOfWork.FastMenu.GetAllAsync();

        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("FastMenu");

        // E.g. menus A, B and C with stored ids for A and C leave only B to backfill.
        var fastMenusWithoutEvents = allFastMenus
            .Where(f => !existingIds.Contains(f.Id))
            .ToList();

        if (fastMenusWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد قوائم سريعة بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation(
            "تم العثور على {Count} قائمة سريعة بدون أحداث، جاري البناء...",
            fastMenusWithoutEvents.Count);

        int successCount = 0;
        foreach (var fastMenu in fastMenusWithoutEvents)
        {
            try
            {
                var dto = fastMenu.ToCreatedDto();
                var storedEvent = dto.ToBackfillStoredEvent(fastMenu.Id, 1);

                fastMenu.SetSequence(1);
                await _unitOfWork.EventStore.AddAsync(storedEvent);
                // Saving inside the loop commits each menu on its own rather than all of them at
                // the end.
                await _unitOfWork.CompleteAsync();
                successCount++;

                _logger.LogInformation("تم بناء حدث Created للقائمة السريعة {Id} ({Index}/{Total})",
                    fastMenu.Id, successCount, fastMenusWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "فشل بناء أحداث للقائمة السريعة {Id}", fastMenu.Id);
            }
        }

        _logger.LogInformation(
            "اكتمل البناء: {Success}/{Total} قائمة سريعة",
            successCount, fastMenusWithoutEvents.Count);

        // Returns true whether every, some or no menu succeeded; per-menu failures show only in
        // the error logs.
        return true;
    }
}
