/*
 * Backfills the event store for purchase invoices that have no stored events yet. It loads every
 * invoice with details and drops those whose ids already appear as PurchaseInvoice aggregates. For
 * each remaining invoice it writes a created event, plus a deleted event when the invoice is
 * marked deleted. Each invoice is committed on its own, so a failure is logged and skipped without
 * stopping the rest, and the handler returns true whatever the outcome.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using System.Text.Json;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.BuildEvents
{
    public class BuildPurchaseInvoiceEventsHandler : IRequestHandler<BuildPurchaseInvoiceEventsModel, bool>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<BuildPurchaseInvoiceEventsHandler> _logger;

        public BuildPurchaseInvoiceEventsHandler(IUnitOfWork unitOfWork, ILogger<BuildPurchaseInvoiceEventsHandler> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<bool> Handle(BuildPurchaseInvoiceEventsModel request, CancellationToken cancellationToken)
        {
            var allInvoices = await _unitOfWork.PurchaseInvoice.GetAllWithDetailsAsync();

            var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("PurchaseInvoice");

            // A rerun skips invoices that were already backfilled, since any id present in the
            // store is excluded here.
            var invoicesWithoutEvents = allInvoices.Where(pi => !existingIds.Contains(pi.Id)).ToList();

            if (invoicesWithoutEvents.Count == 0)
            {
                _logger.LogInformation("لا يوجد فواتير مشتريات بدون أحداث");
                return true;
            }

            _logger.LogInformation("تم العثور على {Count} فاتورة مشتريات بدون أحداث", invoicesWithoutEvents.Count);

            var successCount = 0;
            foreach (var invoice in invoicesWithoutEvents)
            {
                try
                {
                    var createdEvent = invoice.ToCreatedDto().ToBackfillStoredEvent(invoice.Id, 1);
                    // Setting the sequence to 1 first makes NextSequence below continue from the
                    // created event's number, so the deleted event comes after it.
                    invoice.SetSequence(1);
                    await _unitOfWork.EventStore.AddAsync(createdEvent);

                    if (invoice.IsDeleted)
                    {
                        var deletedEvent = invoice.ToDeletedDto().ToBackfillStoredEvent(invoice.Id, invoice.NextSequence());
                        await _unitOfWork.EventStore.AddAsync(deletedEvent);
                    }

                    // Committing per invoice keeps one invoice's failure from discarding events
                    // already saved for earlier ones.
                    await _unitOfWork.CompleteAsync();
                    successCount++;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "فشل بناء أحداث لفاتورة المشتريات {InvoiceId}", invoice.Id);
                }
            }

            _logger.LogInformation("اكتمل البناء: {Success}/{Total} فاتورة مشتريات", successCount, invoicesWithoutEvents.Count);
            return true;
        }
    }
}
