/*
 * Backfills the event store for currencies that have no stored events. It reads all currencies and
 * the aggregate ids already recorded under the Currency name. For each missing currency it writes
 * a created event with sequence 1, plus a deleted event when the currency is marked deleted, and
 * then commits that currency alone. Failures are logged per currency and the loop continues, so
 * one bad row does not stop the rest.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Currencies.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Events;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Currency.Commands.BuildEvents
{
    /// <summary>
    /// Takes no input; the handler always works over every currency.
    /// </summary>
    public record BuildCurrencyEventsModel : IRequest<bool>;

    public class BuildCurrencyEventsHandler : IRequestHandler<BuildCurrencyEventsModel, bool>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<BuildCurrencyEventsHandler> _logger;

        public BuildCurrencyEventsHandler(
            IUnitOfWork unitOfWork,
            ILogger<BuildCurrencyEventsHandler> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<bool> Handle(BuildCurrencyEventsModel request, CancellationToken cancellationToken)
        {
            // الحصول على جميع العملات
            var allCurrencies = await _unitOfWork.Currencies.GetAllAsync();

            // الحصول على قائمة العملات التي لديها أحداث
            var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync(nameof(Core.Entities.Currency));

            // تحديد العملات التي ليس لها أحداث
            var currenciesWithoutEvents = allCurrencies
                .Where(c => !existingIds.Contains(c.Id))
                .ToList();

            if (currenciesWithoutEvents.Count == 0)
            {
                _logger.LogInformation("لا يوجد عملات بدون أحداث - لا حاجة للبناء");
                return true;
            }

            _logger.LogInformation("تم العثور على {Count} عملة بدون أحداث، جاري البناء...",
                currenciesWithoutEvents.Count);
            var successCount = 0;
            foreach (var currency in currenciesWithoutEvents)
            {
                try
                {
                    // 1. بناء حدث الإنشاء
                    var createdEvent = currency.ToCreatedDto()
                        .ToBackfillStoredEvent(currency.Id, 1);

                    // Keeps the entity in step with the created event numbered 1 just above.
                    currency.SetSequence(1);

                    await _unitOfWork.EventStore.AddAsync(createdEvent);
                    // 2. بناء حدث الحذف (فقط إذا كانت العملة محذوفة)
                    if (currency.IsDeleted)
                    {

                        // Only currencies marked deleted get this second event; its number comes
                        // from NextSequence, called after SetSequence(1), and active currencies
                        // end with the single created event.
                        var deletedEvent = currency.ToDeletedDto()
                            .ToBackfillStoredEvent(currency.Id, currency.NextSequence());

                        await _unitOfWork.EventStore.AddAsync(deletedEvent);
                    }
                    // Saving inside the loop commits each currency on its own. For example, with 5
                    // currencies of which 3 already have events, 2 are processed; if the second
                    // throws, the first stays saved and successCount ends at 1.
                    await _unitOfWork.CompleteAsync();
                    successCount++;
                    var status = currency.IsDeleted ? "محذوفة (Created+Deleted)" : "نشطة (Created)";
                    _logger.LogInformation("تم بناء أحداث للعملة {Id} - {Status} ({Index}/{Total})",
                        currency.Id, status, successCount, currenciesWithoutEvents.Count);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "فشل بناء أحداث للعملة {Id}", currency.Id);
                }
            }

            _logger.LogInformation("اكتمل البناء: {Success}/{Total} عملة",
                successCount, currenciesWithoutEvents.Count);

            // Returns true even when some or all currencies failed, so the counts in the log are
            // the only record of failures.
            return true;
        }
    }
}
