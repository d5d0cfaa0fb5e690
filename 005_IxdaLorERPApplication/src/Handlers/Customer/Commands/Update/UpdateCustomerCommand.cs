/*
 * Pairs the id of the customer to edit with the new input values to apply.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Customer.Commands.Update
{
    public record UpdateCustomerCommand(
     Guid Id,
     InputModel Input)
     : ICommand<OutputModel>;
}
