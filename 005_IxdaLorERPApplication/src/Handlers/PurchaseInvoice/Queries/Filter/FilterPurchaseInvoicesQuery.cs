/*
 * Carries the filter model for a purchase invoice search that returns a collection of output
 * models.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Queries.Filter;

public record FilterPurchaseInvoicesQuery(FilterModel Filter) : IQuery<ICollection<OutputModel>>;
