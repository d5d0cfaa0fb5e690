/*
 * Validates a create-expense command: the name must be present, at most 100 characters, and not
 * already stored. Duplicates are checked through the injected unit of work's expense repository
 * each time validation runs.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Expense.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Expense
{
    public class CreateExpenseCommandValidator : AbstractValidator<CreateExpenseCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public CreateExpenseCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Name)
            .NotEmpty()
            .WithMessage("اسم المصروف مطلوب")
            .MaximumLength(100)
            .WithMessage("اسم المصروف يجب ألا يتجاوز 100 حرف");

            // The guard uses IsNullOrEmpty, so a whitespace-only name still reaches the lookup
            // even though NotEmpty above rejects it.
            RuleFor(x => x.Input.Name)
            .MustAsync(async (name, ct) =>
            {
                return !await _unitOfWork.Expenses.IsExistAsync(name);
            }).WithMessage("اسم المصروف موجود مسبقاً")
            .When(x => !string.IsNullOrEmpty(x.Input.Name));
        }
    }
}
