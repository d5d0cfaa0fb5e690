/*
 * Validates an update-expense command: the Id is required, the name is required and at most 100
 * characters, and a duplicate-name check runs through the injected unit of work's expense
 * repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Expense.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Expense
{
    public class UpdateExpenseCommandValidator : AbstractValidator<UpdateExpenseCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public UpdateExpenseCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
            .NotEmpty()
            .WithMessage("معرف المصروف مطلوب");

            RuleFor(x => x.Input.Name)
            .NotEmpty()
            .WithMessage("اسم المصروف مطلوب")
            .MaximumLength(100)
            .WithMessage("اسم المصروف يجب ألا يتجاوز 100 حرف");

            // Targets the whole command so the lambda can pass both Id and name to the lookup; a
            // true result fails the rule. The lookup is skipped for null or empty names.
            RuleFor(x => x)
            .MustAsync(async (req, ct) =>
            {
                return !await _unitOfWork.Expenses.IsExistAsync(req.Id, req.Input.Name);
            }).WithMessage("اسم المصروف موجود مسبقاً")
            .When(x => !string.IsNullOrEmpty(x.Input.Name));
        }
    }
}
