/*
 * Backfills event-store history for categories that have no stored events yet. It loads every
 * category, asks the event store which aggregate ids are already recorded under "Category", and
 * keeps only the categories missing from that set. Each of those gets a Created event at sequence
 * 1 and, if the category is flagged deleted, a Deleted event at the entity's next sequence. Each
 * category is committed with its own CompleteAsync call, so a failure is logged and skipped
 * without stopping the loop. The request record BuildCategoryEventsModel carries no data.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Categories.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Category.Commands.BuildEvents;

/// <summary>
/// Handler لبناء الأحداث للفئات الموجودة بدون توثيق
/// </summary>
public class BuildCategoryEventsHandler : IRequestHandler<BuildCategoryEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildCategoryEventsHandler> _logger;

    public BuildCategoryEventsHandler(
        IUnitOfWork unitOfWork,
        ILogger<BuildCategoryEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildCategoryEventsModel request, CancellationToken cancellationToken)
    {
        // 1. جلب كل الفئات المحذوفة والنشطة
        var allCategories = await _unitOfWork.Category.GetAllAsync();
        
        // 2. جلب معرفات الفئات التي لديها أحداث بالفعل
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Category");
        
        // 3. تحديد الفئات التي تحتاج إلى أحداث
        var categoriesWithoutEvents = allCategories
            .Where(c => !existingIds.Contains(c.Id))
            .ToList();

        // When no category is missing events, the handler returns early with the same true result
        // as a full run.
        if (categoriesWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد فئات بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} فئة بدون أحداث، جاري البناء...", 
            categoriesWithoutEvents.Count);

        int successCount = 0;

        foreach (var category in categoriesWithoutEvents)
        {
            // Any exception from mapping, adding or saving is caught below and logged, and the
            // loop moves on, so successCount counts only categories whose commit completed.
            try
            {
                // إنشاء حدث Created
                var createdDto = category.ToCreatedDto();
                var createdEvent = createdDto.ToBackfillStoredEvent(category.Id, 1);
                // The sequence is set to 1 before the Deleted branch, so NextSequence() there is
                // computed after the Created event's sequence is on the entity.
                category.SetSequence(1);
                
                // حفظ الحدث
                await _unitOfWork.EventStore.AddAsync(createdEvent);
                
                // إذا كانت الفئة محذوفة، إنشاء حدث Deleted أيضاً
                if (category.IsDeleted)
                {
                    var deletedDto = category.ToDeletedDto();
                    var deletedEvent = deletedDto.ToBackfillStoredEvent(category.Id, category.NextSequence());
                    await _unitOfWork.EventStore.AddAsync(deletedEvent);
                }

                // The commit happens inside the loop, one category at a time, not once for the
                // whole batch.
                await _unitOfWork.CompleteAsync();
                successCount++;

                var status = category.IsDeleted ? "محذوفة (Created+Deleted)" : "نشطة (Created)";
                _logger.LogInformation(
                    "تم بناء أحداث للفئة {CategoryId} - {Status} ({Index}/{Total})", 
                    category.Id, status, successCount, categoriesWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, 
                    "فشل بناء أحداث للفئة {CategoryId}", 
                    category.Id);
            }
        }

        // Shows successes against the total; the failed ids appear only in the error logs above.
        _logger.LogInformation(
            "اكتمل البناء: {Success}/{Total} فئة", 
            successCount, categoriesWithoutEvents.Count);

        // Returns true even when some or all categories failed.
        return true;
    }
}

/// <summary>
/// Model للأمر الذي يبني أحداث الفئات
/// </summary>
public record BuildCategoryEventsModel : IRequest<bool>;
