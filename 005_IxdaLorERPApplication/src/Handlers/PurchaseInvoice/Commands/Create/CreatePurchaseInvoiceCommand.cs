/*
 * Wraps the input model that the create handler fills in and passes to the business layer.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;


namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Create;

public record CreatePurchaseInvoiceCommand(InputModel Input) : ICommand { }
