/*
 * Rejects an account delete command whose id is empty, reporting that the account id is required.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.AccountsTree;

public class DeleteAccountsTreeCommandValidator : AbstractValidator<DeleteAccountsTreeCommand>
{
    public DeleteAccountsTreeCommandValidator()
    {
        RuleFor(x => x.Id).NotEmpty().WithMessage("معرف الحساب مطلوب");
    }
}
