/*
 * Validates an update-customer command: the Id is required, the name is required and at most 200
 * characters, and the number must be above zero. Two asynchronous repository lookups follow, each
 * given the customer's Id and CustomerType.Customer, and they fail the command when the name or
 * the number is reported as existing.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Customer.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Enums.Customers;

namespace IxdaLor.ERP.Application.Validators.Customer
{
    public class UpdateCustomerCommandValidator : AbstractValidator<UpdateCustomerCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateCustomerCommandValidator(IUnitOfWork unitOfWork)
        {
            this._unitOfWork = unitOfWork;
            RuleFor(x => x.Id)
                .NotEmpty()
                    .WithMessage("معرف الزبون مطلوب");

            RuleFor(x => x.Input.Name)
                 .NotEmpty()
                    .WithMessage("اسم الزبون مطلوب")
                .MaximumLength(200)
                    .WithMessage("اسم الزبون يجب ألا يتجاوز 200 حرف");

            // Zero or negative numbers fail here, and the number lookup below is skipped for them,
            // so Number 0 gets only this message.
            RuleFor(x => x.Input.Number)
                .GreaterThan(0)
                    .WithMessage("رقم الزبون يجب أن يكون أكبر من صفر");

            // Whitespace-only names are also excluded from this lookup, so a blank name makes no
            // repository call and reports only the required message.
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                {
                    return !await _unitOfWork.Customers
                        .IsExist(cmd.Id,cmd.Input.Name,CustomerType.Customer);
                })
                    .When(x => !string.IsNullOrWhiteSpace(x.Input.Name))
                    .WithMessage("اسم الزبون موجود مسبقاً");

            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                {
                    return !await _unitOfWork.Customers
                        .IsExist(cmd.Id,cmd.Input.Number, CustomerType.Customer);
                })
                    .When(x => x.Input.Number > 0)
                    .WithMessage("رقم الزبون موجود مسبقاً");

        }
    }

}
