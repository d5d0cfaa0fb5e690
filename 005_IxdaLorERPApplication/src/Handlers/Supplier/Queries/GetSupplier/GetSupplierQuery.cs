/*
 * Asks for one supplier by id, answered with that supplier's output model or a failure.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplier
{
    public record GetSupplierQuery(Guid Id) : IQuery<OutputModel>;
}
