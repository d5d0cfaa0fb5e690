/*
 * Rejects a fast-menu delete command whose Id is null or the default value of its type, with no
 * store lookup.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.FastMenu
{
    public class DeleteFastMenuCommandValidator : AbstractValidator<DeleteFastMenuCommand>
    {
        public DeleteFastMenuCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف القائمة السريعة مطلوب");
        }
    }
}
