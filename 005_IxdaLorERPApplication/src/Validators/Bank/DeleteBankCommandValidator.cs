/*
 * Rejects a delete-bank request whose Id is null or the default value of its type.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Bank.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Bank
{
    public class DeleteBankCommandValidator : AbstractValidator<DeleteBankCommand>
    {
        public DeleteBankCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty()
                    .WithMessage("معرف البنك مطلوب");
        }
    }
}
