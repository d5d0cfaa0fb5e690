/*
 * Backfills the event store for accounts that have no stored events yet. It reads the aggregate
 * ids already recorded under "Account", loads the accounts outside that set, and writes a creation
 * event for each one, plus a disable event for each inactive one. Accounts are saved through the
 * unit of work in batches of 100. A batch that throws is logged and skipped while later batches go
 * on. The handler returns true whether or not any batch failed, and the saved count appears only
 * in the log.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Commands.BuildEvents;

public record BuildAccountEventsModel() : IRequest<bool>;

public class BuildAccountEventsHandler(
    IUnitOfWork unitOfWork,
    ILogger<BuildAccountEventsHandler> logger
    ) : IRequestHandler<BuildAccountEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ILogger<BuildAccountEventsHandler> _logger = logger;

    public async Task<bool> Handle(BuildAccountEventsModel request, CancellationToken cancellationToken)
    {
        // 1. جلب معرفات الحسابات التي لديها أحداث بالفعل
        var existingEventAggregateIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Account");

        // 2. جلب الحسابات التي ليس لها أحداث
        var accountsWithoutEvents = await _unitOfWork.Accounts.GetAccountsNotInEventStoreAsync(existingEventAggregateIds);

        if (accountsWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد حسابات بدون أحداث");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} حساب بدون أحداث", accountsWithoutEvents.Count);

        // 3. معالجة على دفعات (Batch Processing)
        var successCount = 0;
        // Each account is paired with its position and grouped by integer division by 100, so
        // positions 0–99 form the first batch and 100–199 the second; 250 accounts give batches of
        // 100, 100 and 50.
        var batches = accountsWithoutEvents
            .Select((account, index) => new { account, index })
            .GroupBy(x => x.index / 100)
            .Select(g => g.Select(x => x.account).ToList());

        foreach (var batch in batches)
        {
            try
            {
                foreach (var account in batch)
                {
                    // تحويل لـ StoredEvent (Backfill) باستخدام الامتدادات المركزية
                    var createEvent = account.ToCreatedDto().ToBackfillStoredEvent(account.Id);
                    // The sequence is set to 1 to match the creation event before NextSequence is
                    // called below, so the disable event's sequence is derived from it.
                    account.SetSequence(1L);

                    // إضافة الحدث
                    await _unitOfWork.EventStore.AddAsync(createEvent);

                    // معالجة الحسابات المعطلة
                    if (!account.IsActive)
                    {
                        var disableEvent = account.ToDisabledDto().ToBackfillStoredEvent(account.Id, account.NextSequence());
                        await _unitOfWork.EventStore.AddAsync(disableEvent);
                    }
                }

                // حفظ الدفعة
                await _unitOfWork.CompleteAsync();
                // This is reached only after CompleteAsync succeeds, so accounts in a failed batch
                // are not counted.
                successCount += batch.Count;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "فشل بناء أحداث لدفعة من {Count} حساب", batch.Count);
                // لا نوقف المعالجة، نستمر مع الدفع التالي
            }
        }

        _logger.LogInformation("اكتمل البناء: {Success}/{Total} حساب", successCount, accountsWithoutEvents.Count);
        // Returns true even when some batches failed.
        return true;
    }
}
