/*
 * Searches customer accounts by name for sales invoices: the handler requires the
 * add-sales-invoice permission, failing with Forbidden, then hands the search to the sales-invoice
 * business service and returns its response as is.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.SearchAccounts;

public record SearchSalesAccountsQuery(string Name) : IQuery<IEnumerable<CustomerAccountModel>>;

public class SearchSalesAccountsQueryHandler(ISalesInvoiceBusiness _business, ICurrentUser _currentUser)
: IQueryHandler<SearchSalesAccountsQuery, IEnumerable<CustomerAccountModel>>
{
    public async Task<Response<IEnumerable<CustomerAccountModel>>> Handle(SearchSalesAccountsQuery request
        , CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddSalesInvoice))
            return Response.Fail(ResponseState.Forbidden);

        // A null name becomes an empty string, so the service always receives a non-null search
        // term.
        return await _business.SearchAccountsAsync(request.Name ?? string.Empty);
    }
}
