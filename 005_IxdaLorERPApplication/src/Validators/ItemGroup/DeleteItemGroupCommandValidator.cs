/*
 * Validates an item group delete command by requiring a non-empty id, with no repository lookup.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.ItemGroup
{
    public class DeleteItemGroupCommandValidator : AbstractValidator<DeleteItemGroupCommand>
    {
        public DeleteItemGroupCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف مجموعة الأصناف مطلوب");
        }
    }
}
