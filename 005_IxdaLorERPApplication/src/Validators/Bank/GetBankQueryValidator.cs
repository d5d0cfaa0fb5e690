/*
 * Rejects a get-bank query whose Id is null or the default value of its type.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.GetBank;

namespace IxdaLor.ERP.Application.Validators.Bank
{
    public class GetBankQueryValidator : AbstractValidator<GetBankQuery>
    {
        public GetBankQueryValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty()
                    .WithMessage("معرف البنك مطلوب");
        }
    }
}
