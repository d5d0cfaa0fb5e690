/*
 * Rejects account creation when the parent id is empty or the name is empty or over 200
 * characters, and gives each failure its own message.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Create;

namespace IxdaLor.ERP.Application.Validators.AccountsTree;

public class CreateAccountsTreeCommandValidator : AbstractValidator<CreateAccountsTreeCommand>
{
    public CreateAccountsTreeCommandValidator()
    {
        RuleFor(x => x.ParentId).NotEmpty().WithMessage("معرف الحساب الأب مطلوب");
        RuleFor(x => x.Input.Name).NotEmpty().WithMessage("اسم الحساب مطلوب").MaximumLength(200).WithMessage("اسم الحساب يجب ألا يتجاوز 200 حرف");
    }
}
