/*
 * Query parameters for a paged account search: an optional search term, an optional account tree
 * id, and the page to return.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.Filter
{
    public class FilterAccountsQuery : IQuery<PaginationModel<AccountDto>>
    {
        public string? SearchTerm { get; set; }
        public Guid? AccountTreeId { get; set; }
        /// <summary>
        /// When the caller does not set them, the request asks for page 1 with 25 items per page.
        /// </summary>
        public int CurrentPage { get; set; } = 1;
        public int PageSize { get; set; } = 25;
    }
}
