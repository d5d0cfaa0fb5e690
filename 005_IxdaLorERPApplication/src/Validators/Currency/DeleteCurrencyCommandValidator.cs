/*
 * Rejects a delete-currency command whose Id is empty, meaning it equals its type's default value.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Currency.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Currency
{
    public class DeleteCurrencyCommandValidator : AbstractValidator<DeleteCurrencyCommand>
    {
        public DeleteCurrencyCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف العملة مطلوب");
        }
    }

}
