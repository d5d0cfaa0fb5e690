/*
 * Backfills event-store history for marketers that have no stored events yet. It loads every
 * marketer and drops those whose Id is already an aggregate Id under the Marketer type name. For
 * each remaining marketer it writes a created event, and a disabled or deleted event where that
 * applies, for the customer's account, then the customer, then the marketer itself; each one
 * starts at sequence 1. Every marketer is saved by its own CompleteAsync inside a try block, so
 * one failure is logged and the loop moves on. The method always returns true.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Marketers.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Marketer.Commands.BuildEvents
{
    public record BuildMarketerEventsModel : IRequest<bool>;

    public class BuildMarketerEventsHandler : IRequestHandler<BuildMarketerEventsModel, bool>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<BuildMarketerEventsHandler> _logger;

        public BuildMarketerEventsHandler(
            IUnitOfWork unitOfWork,
            ILogger<BuildMarketerEventsHandler> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<bool> Handle(BuildMarketerEventsModel request, CancellationToken cancellationToken)
        {
            // Every marketer is loaded in one call; the set of aggregate Ids below decides which
            // of them get events.
            var allMarketers = await _unitOfWork.Marketers.GetAllAsync();

            // The aggregate type key is the entity class name, so it must match the name used when
            // events are normally stored.
            var existingMarketerIds = await _unitOfWork.EventStore.GetAggregateIdsAsync(nameof(Core.Entities.Marketers.Marketer));

            var marketersWithoutEvents = allMarketers.Where(m => !existingMarketerIds.Contains(m.Id)).ToList();

            // With nothing to backfill, the method returns early without loading the customer or
            // account Id sets.
            if (marketersWithoutEvents.Count == 0)
            {
                _logger.LogInformation("لا يوجد مسوّقون بدون أحداث");
                return true;
            }

            _logger.LogInformation("بناء أحداث لـ {Count} مسوّق...", marketersWithoutEvents.Count);


            // The customer and account Id sets are loaded once, before the loop, and are not added
            // to during it.
            var existingCustomerIds = await _unitOfWork.EventStore.GetAggregateIdsAsync(nameof(Core.Entities.Customers.Customer));
            var existingAccountIds = await _unitOfWork.EventStore.GetAggregateIdsAsync(nameof(Core.Entities.AccountingComponent.BonodAccount.Account));

            int successCount = 0;
            foreach (var marketer in marketersWithoutEvents)
            {
                try
                {
                    // Each marketer is loaded again one at a time; it must come back with Customer
                    // and Customer.Account, or it is skipped and not counted.
                    var full = await _unitOfWork.Marketers.FindAsync(marketer.Id, true);
                    if (full is null || full.Customer is null || full.Customer.Account is null)
                    {
                        _logger.LogWarning("Marketer {Id} بلا Customer/Account — تخطّي", marketer.Id);
                        continue;
                    }


                    // An account already in the store is left alone, so only accounts with no
                    // events get the created event.
                    if (!existingAccountIds.Contains(full.Customer.Account.Id))
                    {
                        var createdDto = full.Customer.Account.ToCreatedDto();
                        await _unitOfWork.EventStore.AddAsync(createdDto.ToBackfillStoredEvent(full.Customer.Account.Id, sequence: 1));
                        // SetSequence(1) runs before NextSequence, so the disabled event is
                        // numbered after the created event's sequence 1.
                        full.Customer.Account.SetSequence(1);
                        // Only an account whose IsActive equals false gets the extra disabled
                        // event.
                        if (full.Customer.Account.IsActive == false)
                        {
                            var disabledDto = full.Customer.Account.ToDisabledDto();
                            await _unitOfWork.EventStore.AddAsync(disabledDto.ToBackfillStoredEvent(full.Customer.Account.Id, sequence: full.Customer.Account.NextSequence()));
                        }
                    }

                    // A customer already in the store gets no new events, even though its marketer
                    // does.
                    if (!existingCustomerIds.Contains(full.Customer.Id))
                    {
                        var createdDto = full.Customer.ToCreatedDto();
                        await _unitOfWork.EventStore.AddAsync(createdDto.ToBackfillStoredEvent(full.Customer.Id, sequence: 1));
                        full.Customer.SetSequence(1);
                        if (full.Customer.IsDeleted)
                        {
                            var deletedDto = full.Customer.ToDeletedDto();
                            await _unitOfWork.EventStore.AddAsync(deletedDto.ToBackfillStoredEvent(full.Customer.Id, sequence: full.Customer.NextSequence()));
                        }
                    }


                    // The marketer's created event is always written, because only marketers
                    // without events reach this point.
                    var marketerCreatedDto = full.ToCreatedDto();
                    await _unitOfWork.EventStore.AddAsync(marketerCreatedDto.ToBackfillStoredEvent(full.Id, sequence: 1));
                    full.SetSequence(1);

                    if (full.IsDeleted)
                    {
                        var marketerDeletedDto = full.ToDeletedDto();
                        await _unitOfWork.EventStore.AddAsync(marketerDeletedDto.ToBackfillStoredEvent(full.Id, sequence: full.NextSequence()));
                    }

                    // Saving per marketer means that a marketer which throws does not block the
                    // ones already saved or those after it.
                    await _unitOfWork.CompleteAsync();
                    // successCount goes up only after a successful save, so the progress figure,
                    // for example 3/10, counts marketers that finished.
                    successCount++;

                    var state = full.IsDeleted ? "محذوف" : "نشط";
                    _logger.LogInformation("Marketer {Id} - {Status} ({Index}/{Total})",
                        full.Id, state, successCount, marketersWithoutEvents.Count);
                }
                catch (Exception ex)
                {
                    // The exception is logged with the marketer's Id and then swallowed, so a
                    // failed marketer is neither retried nor counted.
                    _logger.LogError(ex, "فشل بناء أحداث للمسوّق {Id}", marketer.Id);
                }
            }

            _logger.LogInformation("اكتمل البناء: {Success}/{Total} مسوّق", successCount, marketersWithoutEvents.Count);
            // True is returned even if every marketer failed, so only the summary log shows how
            // many succeeded.
            return true;
        }
    }
}
