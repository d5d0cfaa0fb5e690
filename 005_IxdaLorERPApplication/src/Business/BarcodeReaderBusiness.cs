/*
 * Reads item data for barcode scanning and catalog browsing. It passes each call straight to the
 * item repository and wraps the result in a Response.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IBusiness.BarcodeReader;
using IxdaLor.ERP.Core.Models.BarcodeReaders;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business;

public class BarcodeReaderBusiness(ApplicationParameters parameters) : Business(parameters), IBarcodeReaderBusiness
{
    public async Task<Response<BarcodeReaderModel?>> GetItemByBarCodeAsync(string itemBarcode)
    {
        // A barcode with no match still returns success, with a null model. GetCatalogItemAsync
        // reports NotFound in the same case.
        return Response.Success(await UnitOfWork.Item.GetItemByBarCodeAsync(itemBarcode));
    }

    public async Task<Response<BarcodeReaderModel?>> GetCatalogItemAsync(Guid itemId)
    {
        var item = await UnitOfWork.Item.GetCatalogItemAsync(itemId);
        if (item is null)
        {
            return Response.Fail<BarcodeReaderModel?>(ResponseState.NotFound);
        }

        return Response.Success(item);
    }

    public async Task<Response<PaginationModel<CatalogItemModel>>> SearchCatalogAsync(CatalogFilterModel filter, CancellationToken cancellationToken = default)
    {
        // The cancellation token is passed on to the repository search.
        return Response.Success(await UnitOfWork.Item.SearchCatalogAsync(filter, cancellationToken));
    }
}
