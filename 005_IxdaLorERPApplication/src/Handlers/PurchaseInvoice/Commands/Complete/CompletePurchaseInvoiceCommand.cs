/*
 * Carries the id of the purchase invoice the handler should complete.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Complete;

public record CompletePurchaseInvoiceCommand(Guid InvoiceId) : ICommand;
