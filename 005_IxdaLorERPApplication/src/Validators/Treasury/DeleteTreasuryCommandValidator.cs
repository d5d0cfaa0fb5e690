/*
 * Rejects a treasury deletion command whose Id is empty; NotEmpty treats null, blank strings and
 * the type's default value as empty.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Treasury.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Treasury
{
    public class DeleteTreasuryCommandValidator : AbstractValidator<DeleteTreasuryCommand>
    {
        public DeleteTreasuryCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف الخزينة مطلوب");
        }
    }
}
