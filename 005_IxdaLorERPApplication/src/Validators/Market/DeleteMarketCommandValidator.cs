/*
 * Rejects a market-deletion command whose Id is empty; no repository is consulted, so passing does
 * not show the market exists.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Market.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Market;

public class DeleteMarketCommandValidator : AbstractValidator<DeleteMarketCommand>
{
    public DeleteMarketCommandValidator()
    {
        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرّف السوق مطلوب");
    }
}
