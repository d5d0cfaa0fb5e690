/*
 * Validates a create-customer command: the name is required and at most 200 characters, the number
 * must be above zero, and neither may already be stored. The lambdas capture the injected unit of
 * work and query its customer repository each time validation runs, not at construction.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Customer.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Enums.Customers;


namespace IxdaLor.ERP.Application.Validators.Customer
{
    public class CreateCustomerCommandValidator : AbstractValidator<CreateCustomerCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public CreateCustomerCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Name)
               .NotEmpty()
               .WithMessage("اسم الزبون مطلوب")
               .MaximumLength(200)
               .WithMessage("اسم الزبون يجب ألا يتجاوز 200 حرف");

            RuleFor(x => x.Input.Number)
                .GreaterThan(0)
                .WithMessage("رقم الزبون يجب أن يكون أكبر من صفر");

            // Skipped for null or whitespace names, which the rule above already rejects, so no
            // lookup runs for them.
            RuleFor(x => x.Input.Name)
                .MustAsync(async (name, ct) =>
                {
                    return !await _unitOfWork.Customers.IsExist(name);
                }).WithMessage("اسم الزبون موجود مسبقاً")
                .When(x => !string.IsNullOrWhiteSpace(x.Input.Name));

            // Uniqueness is checked together with CustomerType.Customer, and zero or negative
            // numbers skip the lookup.
            RuleFor(x => x.Input.Number)
                .MustAsync(async (number, ct) =>
                {
                    return !await _unitOfWork.Customers.IsExist(number, CustomerType.Customer);
                }).WithMessage("رقم الزبون موجود مسبقاً")
                .When(x => x.Input.Number > 0);
        }

    }
}
