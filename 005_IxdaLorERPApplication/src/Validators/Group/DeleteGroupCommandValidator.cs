/*
 * Rejects a group delete command whose Id is null or the default value of its type; nothing is
 * looked up.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Group.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Group
{
    public class DeleteGroupCommandValidator : AbstractValidator<DeleteGroupCommand>
    {
        public DeleteGroupCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف المجموعة مطلوب");
        }
    }
}
