/*
 * Carries a sales invoice input; its handler fills a blank user id and cash session, then creates
 * the invoice.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;

public record CreateSalesInvoiceCommand(InputModel Input) : ICommand<KeyValuePair<int, string>>;
