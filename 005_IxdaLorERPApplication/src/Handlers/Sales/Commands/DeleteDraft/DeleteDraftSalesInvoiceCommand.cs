/*
 * Names, by id, the draft sales invoice to remove; answers with a bare response.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.DeleteDraft;

public record DeleteDraftSalesInvoiceCommand(Guid Id) : ICommand;
