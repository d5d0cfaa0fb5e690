/*
 * Defines the create-customer request: a single input model is carried to a handler that answers
 * with the created customer's output model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Customer;

namespace IxdaLor.ERP.Application.Handlers.Customer.Commands.Create
{
    public record CreateCustomerCommand(
    InputModel Input)
    : ICommand<OutputModel>;
}
