/*
 * Rejects a delete-expense command whose Id is null or the default value of its type.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Expense.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Expense
{
    public class DeleteExpenseCommandValidator : AbstractValidator<DeleteExpenseCommand>
    {
        public DeleteExpenseCommandValidator() {
        
             RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرف المصروف مطلوب");
        }
    }
}
