/*
 * Requests an uncertified draft invoice from an input; the reply pairs invoice number with id.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.CreateDraft;

public record CreateDraftSalesInvoiceCommand(InputModel Input) : ICommand<KeyValuePair<int, Guid>>;
