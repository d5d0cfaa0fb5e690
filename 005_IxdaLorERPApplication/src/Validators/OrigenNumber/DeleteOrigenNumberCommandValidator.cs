/*
 * Rejects a delete-origin command whose Id is empty, meaning the default value for its type;
 * nothing is looked up.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.OrigenNumber;

public class DeleteOrigenNumberCommandValidator : AbstractValidator<DeleteOrigenNumberCommand>
{

    public DeleteOrigenNumberCommandValidator()
    {
        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرف بلد المنشأ مطلوب");

    }
}
