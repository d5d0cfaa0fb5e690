/*
 * Runs a filtered purchase invoice search for users who hold the ViewPurchaseInvoice permission.
 * The permission check comes first. A user without it gets a Forbidden failure, and no business
 * object is built. Otherwise PurchaseInvoiceBusiness.IndexAsync applies the filter as given and
 * its response is returned.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Queries.Filter;

public class FilterPurchaseInvoicesQueryHandler : IQueryHandler<FilterPurchaseInvoicesQuery, ICollection<OutputModel>>
{
    private readonly ApplicationParameters _parameters;
    public FilterPurchaseInvoicesQueryHandler(ApplicationParameters parameters) => _parameters = parameters;

    public async Task<Response<ICollection<OutputModel>>> Handle(FilterPurchaseInvoicesQuery request, CancellationToken cancellationToken)
    {
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewPurchaseInvoice))
            return Response.Fail(ResponseState.Forbidden); 

        var business = new PurchaseInvoiceBusiness(_parameters);
        return await business.IndexAsync(request.Filter);
    }
}
