/*
 * Asks for a filtered list of suppliers, answered with an index model.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Supplier;


namespace IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSuppliers
{
    public record GetSuppliersQuery(FilterModel Filter) : IQuery<IndexModel>;
}
