/*
 * Backfills a "Created" event with sequence 1 for each department that has no events stored under
 * the "Department" aggregate type. It loads every department, drops those whose Id the event store
 * already lists, and saves each remaining one with its own CompleteAsync call. A failure is
 * therefore logged and skipped without undoing departments already saved. The handler returns true
 * whether or not some departments failed.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Departments.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Handlers.Department.Commands.BuildEvents;

public record BuildDepartmentEventsModel : IRequest<bool>;

public class BuildDepartmentEventsHandler : IRequestHandler<BuildDepartmentEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildDepartmentEventsHandler> _logger;

    public BuildDepartmentEventsHandler(IUnitOfWork unitOfWork, ILogger<BuildDepartmentEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildDepartmentEventsModel request, CancellationToken cancellationToken)
    {
        var allDepartments = await _unitOfWork.Departments.GetAllAsync();

        // Departments whose Id appears here already have history and are left alone, so running
        // the handler again only picks up departments that are still missing events.
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Department");
        var departmentsWithoutEvents = allDepartments
            .Where(d => !existingIds.Contains(d.Id))
            .ToList();

        if (departmentsWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد أقسام بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} قسم بدون أحداث، جاري البناء...", departmentsWithoutEvents.Count);

        var successCount = 0;
        foreach (var department in departmentsWithoutEvents)
        {
            try
            {
                // The stored event and the department's own sequence are both set to 1, so the
                // aggregate's counter agrees with the single event written for it.
                var storedEvent = department.ToCreatedDto().ToBackfillStoredEvent(department.Id, 1);
                department.SetSequence(1);
                await _unitOfWork.EventStore.AddAsync(storedEvent);

                // Committing inside the loop makes each department its own save. If AddAsync or
                // the commit throws, the catch logs the error and the loop moves on, and
                // successCount is not incremented for that department.
                await _unitOfWork.CompleteAsync();
                successCount++;
                _logger.LogInformation("تم بناء حدث Created للقسم {Id} ({Index}/{Total})", department.Id, successCount, departmentsWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "فشل بناء أحداث للقسم {Id}", department.Id);
            }
        }

        _logger.LogInformation("اكتمل البناء: {Success}/{Total} قسم", successCount, departmentsWithoutEvents.Count);
        return true;
    }
}
