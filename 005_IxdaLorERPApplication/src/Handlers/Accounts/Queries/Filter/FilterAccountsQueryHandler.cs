/*
 * Answers a paged account search. The query's search term, page and page size become a
 * FilterModel. The repository filters by account tree and projects each matching account into an
 * AccountDto.
 */
using Microsoft.EntityFrameworkCore;
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.Filter;

public class FilterAccountsQueryHandler(IUnitOfWork unitOfWork) : IQueryHandler<FilterAccountsQuery,PaginationModel<AccountDto>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;

    public async Task<Response<PaginationModel<AccountDto>>> Handle(FilterAccountsQuery request, CancellationToken cancellationToken)
    {
        var filterModel = new FilterModel
        {
            NameOrNumber = request.SearchTerm,
            CurrentPage = request.CurrentPage,
            PageSize = request.PageSize
        };

        // A null tree id is passed to the repository as Guid.Empty.
        var accountTreeId = request.AccountTreeId ?? Guid.Empty;

        // Null names and numbers become empty strings. Balance is the sum of Debtor minus Creditor
        // over the account's details, so entries of (100, 0) and (0, 30) give 70.
        var result = await _unitOfWork.Accounts.SearchAsync(accountTreeId,filterModel, a => new AccountDto
        {
            Id = a.Id,
            Name = a.Name ?? string.Empty,
            Number = a.Number ?? string.Empty,
            Type = a.Type,
            IsActive = a.IsActive,
            Balance = a.AccountDetails
                .Sum(ad => ad.Debtor - ad.Creditor)
        });

        return Response.Success(result);

    }
}
