/*
 * Validates a locker-creation command with FluentValidation: the name must be non-empty and at
 * most 100 characters, and a second async rule asks the unit of work's locker repository whether
 * that name already exists.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Locker.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Locker
{
    public class CreateLockerCommandValidator : AbstractValidator<CreateLockerCommand>
    {
        /// <summary>
        /// The When condition skips the repository lookup for blank names, which the first rule
        /// already rejects, so no query runs for them.
        /// </summary>
        public CreateLockerCommandValidator(IUnitOfWork unitOfWork)
        {
            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم المخزن مطلوب")
                .MaximumLength(100).WithMessage("اسم المخزن يجب ألا يتجاوز 100 حرف");

            // فحص عدم وجود مخزن بنفس الاسم
            RuleFor(x => x.Input.Name)
                .MustAsync(async (name, _) => !await unitOfWork.Lockers.IsExistAsync(name))
                .WithMessage("اسم المخزن موجود مسبقاً")
                .When(x => !string.IsNullOrWhiteSpace(x.Input.Name));
        }
    }
}
