/*
 * Carries the invoice id, the detail id and the new detail input model for an update.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.UpdateDetail;

public record UpdatePurchaseInvoiceDetailCommand (Guid InvoiceId, Guid DetailId, InputModel Detail)
    : ICommand;   
