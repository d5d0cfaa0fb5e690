/*
 * Rejects a delete-customer command whose Id is null or the default value of its type; no other
 * check is made.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Customer.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Customer
{
    public class DeleteCustomerCommandValidator : AbstractValidator<DeleteCustomerCommand>
    {
        public DeleteCustomerCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف الزبون مطلوب");
        }
    }
}
