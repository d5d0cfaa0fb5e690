/*
 * Builds missing event-store history for markets that have no stored "Market" events. Each such
 * market is reloaded with its customer and account, and events are written in order: account, then
 * customer, then market. Each aggregate gets a created event at sequence 1, plus a disabled or
 * deleted event at the next sequence when its state calls for one. Account and customer events are
 * skipped when that aggregate already has events. Changes are committed once per market, and a
 * failing market is logged and skipped. The handler returns true whenever it finishes, however
 * many markets failed.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Business.Accounts;
using IxdaLor.ERP.Application.Business.Customers;
using IxdaLor.ERP.Application.Business.Markets;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Markets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Market.Commands.BuildEvents
{
    /// <summary>
    /// Carries no data; sending it starts one backfill pass over every market.
    /// </summary>
    public record BuildMarketEventsModel : IRequest<bool>;


    public class BuildMarketEventsHandler:IRequestHandler<BuildMarketEventsModel,bool>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<BuildMarketEventsHandler> _logger;

        public BuildMarketEventsHandler(IUnitOfWork unitOfWork, ILogger<BuildMarketEventsHandler> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }


        public async Task<bool> Handle(BuildMarketEventsModel request, CancellationToken cancellationToken)
        {
            var allMarkets = await _unitOfWork.Markets.GetAllAsync();
            // Any market whose id already has events under "Market" is left out, so running the
            // pass again only fills markets still lacking history.
            var existingMarketIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Market");

            var marketsWithoutEvents = allMarkets
                .Where(m => !existingMarketIds.Contains(m.Id))
                .ToList();

            // With nothing to backfill, the handler returns before the customer and account id
            // sets are read.
            if (marketsWithoutEvents.Count == 0)
            {
                _logger.LogInformation("لا يوجد أسواق بدون أحداث");
                return true;
            }

            _logger.LogInformation("بناء أحداث لـ {Count} سوق...", marketsWithoutEvents.Count);

            // These id sets are read once, before any writes in the loop, and later checks in the
            // loop use them as they were.
            var existingCustomerIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Customer");
            var existingAccountIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("Account");
            int successCount = 0;

            foreach (var market in marketsWithoutEvents)
            {
                try
                {
                    // The list entry is reloaded by id with the second argument true. The Customer
                    // and Account navigation below is read from this reloaded entity only.
                    var full = await _unitOfWork.Markets.FindAsync(market.Id, true);

                    // A market missing its customer or account gets no events and is not counted
                    // as a success.
                    if (full?.Customer == null || full.Customer.Account == null)
                    {
                        _logger.LogWarning("Market {Id} بلا Customer/Account — تخطّي", market.Id);
                        continue;
                    }

                    // Account events
                    if (!existingAccountIds.Contains(full.Customer.Account.Id))
                    {
                        var accountCreated = full.Customer.Account.ToCreatedDto();
                        await _unitOfWork.EventStore.AddAsync(
                            accountCreated.ToBackfillStoredEvent(full.Customer.Account.Id, 1));
                        // The created event was stored at sequence 1. Recording that on the entity
                        // comes before NextSequence, which supplies the number for the disabled
                        // event that may follow.
                        full.Customer.Account.SetSequence(1);

                        // Only an inactive account gets a second, disabled event; an active one
                        // ends with just its created event.
                        if (!full.Customer.Account.IsActive)
                        {
                            var accountDisabled = full.Customer.Account.ToDisabledDto();
                            await _unitOfWork.EventStore.AddAsync(
                                accountDisabled.ToBackfillStoredEvent(
                                    full.Customer.Account.Id,
                                    full.Customer.Account.NextSequence()));
                        }
                    }

                    // Customer events
                    if (!existingCustomerIds.Contains(full.Customer.Id))
                    {
                        var customerCreated = full.Customer.ToCreatedDto();
                        await _unitOfWork.EventStore.AddAsync(
                            customerCreated.ToBackfillStoredEvent(full.Customer.Id, 1));
                        full.Customer.SetSequence(1);

                        // A soft-deleted customer gets a deleted event after its created event,
                        // numbered from the sequence set just above.
                        if (full.Customer.IsDeleted)
                        {
                            var customerDeleted = full.Customer.ToDeletedDto();
                            await _unitOfWork.EventStore.AddAsync(
                                customerDeleted.ToBackfillStoredEvent(
                                    full.Customer.Id,
                                    full.Customer.NextSequence()));
                        }
                    }

                    // Market events
                    var marketCreated = full.ToCreatedDto();
                    // Market events are written without a further check, because the market was
                    // chosen for lacking any stored events.
                    await _unitOfWork.EventStore.AddAsync(
                        marketCreated.ToBackfillStoredEvent(full.Id, 1));
                    full.SetSequence(1);

                    if (full.IsDeleted)
                    {
                        var marketDeleted = full.ToDeletedDto();
                        await _unitOfWork.EventStore.AddAsync(
                            marketDeleted.ToBackfillStoredEvent(full.Id, full.NextSequence()));
                    }

                    // Saving once per market means markets committed earlier stay saved if a later
                    // one throws.
                    await _unitOfWork.CompleteAsync();
                    successCount++;
                }
                catch (Exception ex)
                {
                    // The error is logged and the loop moves on; this market is not added to
                    // successCount.
                    _logger.LogError(ex, "فشل بناء أحداث للسوق {Id}", market.Id);
                }
            }

            // Reports successes against the number of markets that lacked events, for example 7/9
            // when two were skipped or failed.
            _logger.LogInformation("اكتمل: {Success}/{Total}", successCount, marketsWithoutEvents.Count);
            return true;
        }
    }
}
