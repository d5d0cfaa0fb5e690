/*
 * Answers the preload request by checking that the current user holds the add-purchase-invoice
 * permission. It then builds a PurchaseInvoiceBusiness over the injected ApplicationParameters and
 * returns whatever PreloadAsync produces.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Queries.Preload;

public class PreloadPurchaseInvoiceQueryHandler(ApplicationParameters _parameters) : IQueryHandler<PreloadPurchaseInvoiceQuery, PreloadModel>
{
    public async Task<Response<PreloadModel>> Handle(PreloadPurchaseInvoiceQuery request, CancellationToken cancellationToken)
    {
        // The permission test comes first, so a caller without it gets a Forbidden failure before
        // any business object is created or anything is loaded.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.AddPurchaseInvoice)) return Response.Fail(ResponseState.Forbidden);
        
        var business = new PurchaseInvoiceBusiness(_parameters);
        return await business.PreloadAsync();
    }
}
