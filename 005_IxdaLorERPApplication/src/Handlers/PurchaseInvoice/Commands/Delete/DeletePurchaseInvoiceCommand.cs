/*
 * Carries the id of the purchase invoice passed to the delete business call.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Delete;

public record DeletePurchaseInvoiceCommand(Guid Id) : ICommand { }
