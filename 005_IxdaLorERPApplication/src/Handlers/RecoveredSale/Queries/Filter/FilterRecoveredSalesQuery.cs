/*
 * Query record wrapping a filter model for listing recovered sales as output models.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.RecoveredSales;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.Filter;

public record FilterRecoveredSalesQuery(FilterModel Filter) : IQuery<IEnumerable<OutputModel>>;
