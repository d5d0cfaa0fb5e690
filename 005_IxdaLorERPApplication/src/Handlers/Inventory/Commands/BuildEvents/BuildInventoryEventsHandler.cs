/*
 * Backfills the event store for inventories that have no recorded events. All inventories are
 * loaded and compared against the aggregate ids already stored under "Inventory". Each missing
 * inventory gets a Created event at sequence 1, plus a Deleted event when the entity is flagged
 * deleted. Each inventory is committed with its own CompleteAsync call. A failure is logged and
 * the loop moves on, so the handler returns true even when some or all inventories fail.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Inventories.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Commands.BuildEvents;

public class BuildInventoryEventsHandler : IRequestHandler<BuildInventoryEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildInventoryEventsHandler> _logger;

    public BuildInventoryEventsHandler(
        IUnitOfWork unitOfWork,
        ILogger<BuildInventoryEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildInventoryEventsModel request, CancellationToken cancellationToken)
    {
        // 1. Get all inventories
        var allInventories = await _unitOfWork.Inventory.GetAllAsync();
        
        // 2. Get existing event aggregate IDs
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Inventory");
        
        // 3. Find inventories without events
        var inventoriesWithoutEvents = allInventories.Where(i => !existingIds.Contains(i.Id)).ToList();
        
        // When every inventory already has events, nothing is written.
        if (inventoriesWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد مخازن بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} مخزن بدون أحداث، جاري البناء...", inventoriesWithoutEvents.Count);

        int successCount = 0;
        
        // Inventories committed before a failing one stay saved, because each iteration calls
        // CompleteAsync on its own.
        foreach (var inventory in inventoriesWithoutEvents)
        {
            try
            {
                // 4. Build complete event history for each inventory
                var createdDto = inventory.ToCreatedDto();
                
                // Build event data using the extension method
                var createdEvent = createdDto.ToBackfillStoredEvent(inventory.Id, 1);
                
                // Set the initial sequence
                inventory.SetSequence(1);
                
                // The entity's sequence is set to 1 before a possible Deleted event, so that event
                // is numbered from the Created event's sequence.
                await _unitOfWork.EventStore.AddAsync(createdEvent);

                // Add InventoryDeletedDto if inventory is deleted
                if (inventory.IsDeleted)
                {
                    var deletedDto = inventory.ToDeletedDto();
                    // The Deleted event takes the entity's next sequence, counted from the 1 just
                    // set, and comes after the Created event in the history.
                    var deletedEvent = deletedDto.ToBackfillStoredEvent(inventory.Id, inventory.NextSequence());
                    
                    await _unitOfWork.EventStore.AddAsync(deletedEvent);
                }

                await _unitOfWork.CompleteAsync();
                // successCount feeds the Index in the log below, so Index counts successes so far,
                // not the inventory's position in the list.
                successCount++;
                
                string status = inventory.IsDeleted ? "محذوف (Created+Deleted)" : "نشط (Created)";
                _logger.LogInformation("تم بناء أحداث للمخزن {InventoryId} - {Status} ({Index}/{Total})", 
                    inventory.Id, status, successCount, inventoriesWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                // Errors are swallowed here and the loop continues, so the final log line shows
                // how many of the total succeeded.
                _logger.LogError(ex, "فشل بناء أحداث للمخزن {InventoryId}", inventory.Id);
            }
        }

        _logger.LogInformation("اكتمل البناء: {Success}/{Total} مخزن", successCount, inventoriesWithoutEvents.Count);
        
        return true;
    }
}
