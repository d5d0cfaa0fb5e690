/*
 * Validates a group create command: the name must be non-blank, at most 100 characters, and not
 * already used by a stored group.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Group.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Group
{
    public class CreateGroupCommandValidator : AbstractValidator<CreateGroupCommand>
    {
        public CreateGroupCommandValidator(IUnitOfWork unitOfWork)
        {
            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم المجموعة مطلوب")
                .MaximumLength(100).WithMessage("اسم المجموعة يجب ألا يتجاوز 100 حرف");

            // Skipped for null, empty or whitespace names, which NotEmpty already rejects, so the
            // repository sees only real names.
            RuleFor(x => x.Input.Name)
                .MustAsync(async (name, _) => !await unitOfWork.Groups.IsExistAsync(name))
                .WithMessage("اسم المجموعة موجود مسبقاً")
                .When(x => !string.IsNullOrWhiteSpace(x.Input.Name));
        }
    }
}
