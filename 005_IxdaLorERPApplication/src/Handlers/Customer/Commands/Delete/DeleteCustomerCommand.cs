/*
 * Carries only the id of the customer to remove.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Customer.Commands.Delete
{
    public record DeleteCustomerCommand(
    Guid Id)
    : ICommand;
}
