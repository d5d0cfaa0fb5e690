/*
 * Validates a locker-deletion command by requiring its Id; FluentValidation's NotEmpty fails when
 * the Id is null or equals its type's default value.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Locker.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Locker
{
    public class DeleteLockerCommandValidator : AbstractValidator<DeleteLockerCommand>
    {
        public DeleteLockerCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف المخزن مطلوب");
        }
    }
}
