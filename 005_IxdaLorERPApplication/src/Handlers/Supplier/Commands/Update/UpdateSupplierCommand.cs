/*
 * Wraps a supplier id and its new input values as a command whose result is the supplier's output
 * model.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Commands.Update
{
    public record UpdateSupplierCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;
}
