/*
 * Rejects a user deletion command whose Id is null, blank or the default value of its type.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.User.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.User
{
    public class DeleteUserCommandValidator : AbstractValidator<DeleteUserCommand>
    {
        public DeleteUserCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف المستخدم مطلوب");
        }
    }
}
