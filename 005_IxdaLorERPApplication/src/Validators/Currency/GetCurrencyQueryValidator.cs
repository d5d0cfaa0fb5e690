/*
 * Rejects a get-currency query whose Id is empty, meaning it equals its type's default value.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Currency.Queries.GetCurrency;

namespace IxdaLor.ERP.Application.Validators.Currency
{
    public class GetCurrencyQueryValidator : AbstractValidator<GetCurrencyQuery>
    {
        public GetCurrencyQueryValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف العملة مطلوب");
        }
    }

}
