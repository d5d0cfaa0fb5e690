/*
 * Rejects an account update when the id is empty or the new name is empty or over 200 characters.
 * The name rules match those of the create command.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Update;

namespace IxdaLor.ERP.Application.Validators.AccountsTree;

public class UpdateAccountsTreeCommandValidator : AbstractValidator<UpdateAccountsTreeCommand>
{
    public UpdateAccountsTreeCommandValidator()
    {
        RuleFor(x => x.Id).NotEmpty().WithMessage("معرف الحساب مطلوب");
        RuleFor(x => x.Input.Name).NotEmpty().WithMessage("اسم الحساب مطلوب").MaximumLength(200).WithMessage("اسم الحساب يجب ألا يتجاوز 200 حرف");
    }
}
