/*
 * Validates a login request: the username must be non-empty and at most 100 characters, and the
 * password only non-empty, with no length limit.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Requests.Login;

namespace IxdaLor.ERP.Application.Validators.Login
{
    public class LoginRequestValidator : AbstractValidator<LoginRequest>
    {
        public LoginRequestValidator()
        {
            RuleFor(x => x.Username)
                .NotEmpty().WithMessage("اسم المستخدم مطلوب")
                .MaximumLength(100).WithMessage("اسم المستخدم يجب ألا يتجاوز 100 حرف");

            RuleFor(x => x.Password)
                .NotEmpty().WithMessage("كلمة المرور مطلوبة");
        }
    }
}
