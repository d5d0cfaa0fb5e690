/*
 * Fills in event-store history for banks that have none. It loads every bank and the aggregate ids
 * already stored under "Bank". Each bank missing from that set gets a Created event at sequence 1,
 * plus a Deleted event when the bank is marked deleted. Each bank is committed on its own, so a
 * failure is logged and the loop goes on.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Banks.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Handlers.Bank.Commands.BuildEvents;

/// <summary>
/// معالج أمر بناء أحداث البنوك الموجودة بدون EventStore
/// </summary>
public class BuildBankEventsHandler : IRequestHandler<BuildBankEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildBankEventsHandler> _logger;

    public BuildBankEventsHandler(IUnitOfWork unitOfWork, ILogger<BuildBankEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildBankEventsModel request, CancellationToken cancellationToken)
    {
      
        // 1️⃣ جلب جميع البنوك من الجدول الرئيسي
        var allBanks = await _unitOfWork.Banks.GetAllAsync();

        // 2️⃣ جلب جميع AggregateIds الموجودة في EventStore
        var existingAggregateIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Bank");

        // 3️⃣ تحديد البنوك التي ليس لها أحداث
        var banksWithoutEvents = allBanks
            .Where(b => !existingAggregateIds.Contains(b.Id))
            .ToList();

        // If every bank already has events, the handler returns success early and writes nothing.
        if (banksWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد بنوك بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} بنك بدون أحداث، جاري البناء...", banksWithoutEvents.Count);

        // 4️⃣ بناء حدث Created لكل بنك
        var successCount = 0;
        foreach (var bank in banksWithoutEvents)
        {
            // The try wraps a single bank, so an exception is logged for that bank and the loop
            // moves on to the next one.
            try
            {
                // إنشاء حدث Created
                var createdEvent = bank.ToCreatedDto().ToBackfillStoredEvent(bank.Id, sequence: 1);
                // The entity's sequence must be set to 1 before NextSequence is called below, so
                // the Deleted event is numbered after the Created one.
                bank.SetSequence(1); // تحديث التسلسل في الكيان

                // حفظ الحدث في EventStore
                await _unitOfWork.EventStore.AddAsync(createdEvent);

                // إذا كان المحذوف، بناء Deleted أيضاً
                if (bank.IsDeleted)
                {
                    var deletedEvent = bank.ToDeletedDto().ToBackfillStoredEvent(bank.Id, sequence: bank.NextSequence());
                    await _unitOfWork.EventStore.AddAsync(deletedEvent);
                }

                // Committing inside the loop saves each bank's events separately, and earlier
                // banks stay saved if a later one throws.
                await _unitOfWork.CompleteAsync();

                successCount++;
                var status = bank.IsDeleted ? "محذوف (Created+Deleted)" : "نشط (Created)";
                // Index is the running success count, so it lags after a failure: if the second of
                // three banks fails, the third logs 2/3.
                _logger.LogInformation(
                    "تم بناء أحداث للبنك {BankId} - {Status} ({Index}/{Total})",
                    bank.Id, status, successCount, banksWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "فشل بناء أحداث للبنك {BankId}", bank.Id);
                // نستمر في المعالجة للبنوك الأخرى
            }
        }

        _logger.LogInformation(
            "اكتمل البناء: {Success}/{Total} بنك",
            successCount, banksWithoutEvents.Count);

        // True is returned whatever the number of failures, which show only in the error log.
        return true;
    }
}
