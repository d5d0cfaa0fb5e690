/*
 * Validates a user update command with the same field rules as creation except the password, plus
 * a non-empty Id. The name and number lookups each pass the Id along to the repository, and they
 * run only when the name is non-blank or the number is positive.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.User.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.User
{
    public class UpdateUserCommandValidator : AbstractValidator<UpdateUserCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateUserCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف المستخدم مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم المستخدم مطلوب")
                .MaximumLength(100).WithMessage("اسم المستخدم يجب ألا يتجاوز 100 حرف");

            // For example, a Number of -3 fails here with one message, and the lookup below is
            // skipped because its guard needs a Number above 0.
            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم المستخدم يجب أن يكون أكبر من صفر");

            RuleFor(x => x.Input.GroupId)
                .NotEmpty().WithMessage("المجموعة مطلوبة");

            // تحقق من عدم تكرار الاسم لمستخدم آخر
            When(x => !string.IsNullOrWhiteSpace(x.Input.Name), () =>
            {
                // Targeting the whole command gives the predicate both Id and Name, and a true
                // result from IsExistAsync fails validation.
                RuleFor(x => x)
                    .MustAsync(async (cmd, _) => !await _unitOfWork.Users.IsExistAsync(cmd.Id, cmd.Input.Name))
                    .WithMessage("اسم المستخدم موجود مسبقاً");
            });

            // تحقق من عدم تكرار الرقم لمستخدم آخر
            When(x => x.Input.Number > 0, () =>
            {
                RuleFor(x => x)
                    .MustAsync(async (cmd, _) => !await _unitOfWork.Users.IsExistAsync(cmd.Id, cmd.Input.Number))
                    .WithMessage("رقم المستخدم موجود مسبقاً");
            });
        }
    }
}
