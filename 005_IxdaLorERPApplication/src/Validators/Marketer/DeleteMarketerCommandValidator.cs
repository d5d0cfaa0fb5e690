/*
 * Rejects a marketer-deletion command with an empty Id; this is its only rule, and no repository
 * is consulted.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Marketer.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Marketer;

public class DeleteMarketerCommandValidator : AbstractValidator<DeleteMarketerCommand>
{
    public DeleteMarketerCommandValidator()
    {
        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرّف المسوّق مطلوب");
    }
}
