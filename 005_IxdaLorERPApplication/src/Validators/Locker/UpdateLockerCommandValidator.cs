/*
 * Validates a locker-update command: the Id is required, the name must be non-empty and at most
 * 100 characters, and an async repository check rejects a name that IsExistAsync reports as taken.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Locker.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Locker
{
    public class UpdateLockerCommandValidator : AbstractValidator<UpdateLockerCommand>
    {
        public UpdateLockerCommandValidator(IUnitOfWork unitOfWork)
        {
            // فحص المعرف
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف المخزن مطلوب");

            // فحص الاسم
            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم المخزن مطلوب")
                .MaximumLength(100).WithMessage("اسم المخزن يجب ألا يتجاوز 100 حرف");

            // The rule targets the whole command because the lookup takes both Id and name; it is
            // skipped for blank names, which the name rule already rejects.
            RuleFor(x => x)
                .MustAsync(async (cmd, _) => !await unitOfWork.Lockers.IsExistAsync(cmd.Id, cmd.Input.Name))
                .WithMessage("اسم المخزن موجود مسبقاً")
                .When(x => !string.IsNullOrWhiteSpace(x.Input.Name));
        }
    }
}
