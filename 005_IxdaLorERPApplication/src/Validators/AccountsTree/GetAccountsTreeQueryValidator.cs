/*
 * Rejects an accounts-tree query whose id is empty, with a message that the account id is
 * required.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.AccountsTree.Queries.GetAccountsTree;

namespace IxdaLor.ERP.Application.Validators.AccountsTree;

public class GetAccountsTreeQueryValidator : AbstractValidator<GetAccountsTreeQuery>
{
    public GetAccountsTreeQueryValidator()
    {
        RuleFor(x => x.Id).NotEmpty().WithMessage("معرف الحساب مطلوب");
    }
}
