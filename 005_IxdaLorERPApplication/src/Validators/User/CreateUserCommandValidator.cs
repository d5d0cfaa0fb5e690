/*
 * Validates a user creation command: name, password and group are required, the name is limited to
 * 100 characters, and the number must be positive. The name and the number are each checked for an
 * existing user through the repository, but only when the simpler rule for that value can pass.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.User.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.User
{
    public class CreateUserCommandValidator : AbstractValidator<CreateUserCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateUserCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم المستخدم مطلوب")
                .MaximumLength(100).WithMessage("اسم المستخدم يجب ألا يتجاوز 100 حرف");

            RuleFor(x => x.Input.Password)
                .NotEmpty().WithMessage("كلمة السر مطلوبة");

            // A Number of 0 or below gets only this message, since the guard further down skips
            // the lookup for it.
            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم المستخدم يجب أن يكون أكبر من صفر");

            RuleFor(x => x.Input.GroupId)
                .NotEmpty().WithMessage("المجموعة مطلوبة");

            // تحقق من عدم تكرار الاسم
            When(x => !string.IsNullOrWhiteSpace(x.Input.Name), () =>
            {
                // Fails when IsExistAsync returns true; these async rules require ValidateAsync.
                RuleFor(x => x.Input.Name)
                    .MustAsync(async (name, _) => !await _unitOfWork.Users.IsExistAsync(name))
                    .WithMessage("اسم المستخدم موجود مسبقاً");
            });

            // تحقق من عدم تكرار الرقم
            When(x => x.Input.Number > 0, () =>
            {
                RuleFor(x => x.Input.Number)
                    .MustAsync(async (number, _) => !await _unitOfWork.Users.IsExistAsync(number))
                    .WithMessage("رقم المستخدم موجود مسبقاً");
            });
        }
    }
}
