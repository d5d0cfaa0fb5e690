/*
 * Validates a group update command: Id and name required, name at most 100 characters and free of
 * a clash in the Groups repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Group.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Group
{
    public class UpdateGroupCommandValidator : AbstractValidator<UpdateGroupCommand>
    {
        public UpdateGroupCommandValidator(IUnitOfWork unitOfWork)
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف المجموعة مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم المجموعة مطلوب")
                .MaximumLength(100).WithMessage("اسم المجموعة يجب ألا يتجاوز 100 حرف");

            // Uses the whole command so the lookup gets both Id and name; the error is reported on
            // the command, not Input.Name.
            RuleFor(x => x)
                .MustAsync(async (cmd, _) => !await unitOfWork.Groups.IsExistAsync(cmd.Id, cmd.Input.Name))
                .WithMessage("اسم المجموعة موجود مسبقاً")
                .When(x => !string.IsNullOrWhiteSpace(x.Input.Name));
        }
    }
}
