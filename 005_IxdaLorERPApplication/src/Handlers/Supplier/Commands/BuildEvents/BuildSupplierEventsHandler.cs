/*
 * Backfills event-store history for suppliers that have none. It loads every supplier with its
 * account, drops those whose Id is already among the stored aggregate ids of type Supplier, and
 * writes a Created event for each one left. Soft-deleted suppliers also get a Deleted event. Each
 * supplier is saved by its own CompleteAsync, so suppliers handled earlier stay saved when a later
 * one throws.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Commands.BuildEvents;

public class BuildSupplierEventsHandler : IRequestHandler<BuildSupplierEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildSupplierEventsHandler> _logger;

    public BuildSupplierEventsHandler(IUnitOfWork unitOfWork, ILogger<BuildSupplierEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }
    public async Task<bool> Handle(BuildSupplierEventsModel request, CancellationToken cancellationToken)
    {
        var allSuppliers = await _unitOfWork.Suppliers.GetAllWithAccountAsync();

        // Ids that already have events are skipped, so running the backfill again adds nothing for
        // suppliers it already handled.
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Supplier");

        var suppliersWithoutEvents = allSuppliers
            .Where(s => !existingIds.Contains(s.Id))
            .ToList();

        if (suppliersWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد موردين بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation(
            "تم العثور على {Count} مورد بدون أحداث، جاري البناء...",
            suppliersWithoutEvents.Count);

        int successCount = 0;
        foreach (var supplier in suppliersWithoutEvents)
        {
            try
            {
                // Created is always sequence 1 here. SetSequence(1) puts the entity's counter in
                // step with that event before NextSequence numbers any Deleted event.
                var createEvent = supplier.ToCreatedDto().ToBackfillStoredEvent(supplier.Id, 1);
                supplier.SetSequence(1);

                await _unitOfWork.EventStore.AddAsync(createEvent);

                // A supplier that is already soft-deleted gets two events, Created then Deleted,
                // so its history ends in the deleted state.
                if (supplier.IsDeleted)
                {
                    var deleteEvent = supplier.ToDeletedDto().ToBackfillStoredEvent(supplier.Id, supplier.NextSequence());
                    await _unitOfWork.EventStore.AddAsync(deleteEvent);
                }

                // Saving inside the loop keeps each supplier's events in their own save, so one
                // failure does not discard the others.
                await _unitOfWork.CompleteAsync();
                successCount++;

                var status = supplier.IsDeleted ? "محذوف (Created+Deleted)" : "نشط (Created)";
                _logger.LogInformation(
                    "تم بناء أحداث للمورد {SupplierId} - {Status} ({Index}/{Total})",
                    supplier.Id, status, successCount, suppliersWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                // A failing supplier is logged and skipped and is not counted. If one of five
                // fails, the final log reads 4/5.
                _logger.LogError(ex, "فشل بناء أحداث للمورد {SupplierId}", supplier.Id);
            }
        }

        _logger.LogInformation("اكتمل البناء: {Success}/{Total} مورد", successCount, suppliersWithoutEvents.Count);
        // The handler returns true even when some or all suppliers failed; only the log shows the
        // failures.
        return true;
    }
}
