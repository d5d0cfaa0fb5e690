/*
 * Parameterless request record whose answer is a PreloadModel; it carries no input, so every
 * request is identical.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Shared;
namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Queries.Preload;

public record PreloadPurchaseInvoiceQuery() : IQuery<PreloadModel>;
