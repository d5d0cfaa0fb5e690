/*
 * A parameterless query message whose result is a PreLoadModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.Preload;

public record PreloadSalesInvoiceQuery : IQuery<PreLoadModel>;
