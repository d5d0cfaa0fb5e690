/*
 * Identifies one detail line within a purchase invoice for removal.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.RemoveDetail;

public record RemovePurchaseInvoiceDetailCommand (
    Guid InvoiceId,
    Guid DetailId) : ICommand;  
