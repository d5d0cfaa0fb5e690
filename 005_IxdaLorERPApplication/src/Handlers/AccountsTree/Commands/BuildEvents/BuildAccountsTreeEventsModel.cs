/*
 * Backfills a "Created" event for every accounts-tree node that has no events in the event store
 * yet. It loads all nodes, asks the event store which aggregate ids of type "AccountsTree" already
 * have events, and keeps the nodes whose ids are not in that set. For each remaining node it
 * builds a stored event at sequence 1, sets the node's own sequence to 1, and commits before
 * moving to the next node. A failure on one node is logged and the loop carries on.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.AccountsTrees.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.BuildEvents;

/// <summary>
/// Handler لبناء أحداث لعقد شجرة الحسابات الموجودة بدون أحداث مسجلة
/// </summary>
public class BuildAccountsTreeEventsHandler
    : IRequestHandler<BuildAccountsTreeEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildAccountsTreeEventsHandler> _logger;

    public BuildAccountsTreeEventsHandler(
        IUnitOfWork unitOfWork,
        ILogger<BuildAccountsTreeEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildAccountsTreeEventsModel request, CancellationToken cancellationToken)
    {
        // جلب جميع عقد شجرة الحسابات
        var allAccountsTrees = await _unitOfWork.AccountsTrees.GetAllAsync();
        
        // جلب معرفات العقد التي لها أحداث
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync(
            "AccountsTree");
        
        // عقد شجرة الحسابات التي ليس لها أحداث
        var accountsTreesWithoutEvents = allAccountsTrees
            .Where(at => !existingIds.Contains(at.Id))
            .ToList();

        // When every node already has events, nothing is written and the command still reports
        // success.
        if (!accountsTreesWithoutEvents.Any())
        {
            _logger.LogInformation("لا يوجد عقد شجرة حسابات بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} عقدة شجرة حسابات بدون أحداث، جاري البناء...", 
            accountsTreesWithoutEvents.Count);

        // Counts only nodes whose commit succeeded. It also serves as the Index in the progress
        // log, so if the first of three nodes fails, the second one logs 1/3.
        int successCount = 0;

        foreach (var accountsTree in accountsTreesWithoutEvents)
        {
            try
            {
                // إنشاء حدث Created
                var createdEvent = accountsTree.ToCreatedDto().ToBackfillStoredEvent(
                    accountsTree.Id,
                    sequence: 1);

                accountsTree.SetSequence(1);
                await _unitOfWork.EventStore.AddAsync(createdEvent);
                // Committing inside the loop saves each node and its event on their own, so a
                // later failure does not undo nodes already written.
                await _unitOfWork.CompleteAsync();
                successCount++;

                _logger.LogInformation(
                    "تم بناء حدث Created لعقدة شجرة الحسابات {Id} ({Index}/{Total})",
                    accountsTree.Id,
                    successCount,
                    accountsTreesWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                // The error is only logged. The handler still returns true, so partial failure
                // shows up only in the Success/Total figures of the final log.
                _logger.LogError(ex, "فشل بناء أحداث لعقدة شجرة الحسابات {Id}", 
                    accountsTree.Id);
            }
        }

        _logger.LogInformation("اكتمل البناء: {Success}/{Total} عقدة شجرة حسابات", 
            successCount, accountsTreesWithoutEvents.Count);
        
        // Reached whether or not any node failed.
        return true;
    }
}

/// <summary>
/// أمر بناء الأحداث لعقد شجرة الحسابات الموجودة بدون أحداث
/// </summary>
public record BuildAccountsTreeEventsModel : IRequest<bool>
{
}
