using IxdaLor.ERP.Core.Models.BarcodeReaders;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.IBusiness.BarcodeReader
{
    public interface IBarcodeReaderBusiness
    {
        /// <summary>
        /// Result shape is shared with GetCatalogItemAsync.
        /// </summary>
        Task<Response<BarcodeReaderModel>> GetItemByBarCodeAsync(string itemBarcode);

        /// <summary>
        /// Fetches a catalog item by its ID, same shape as <see cref="GetItemByBarCodeAsync"/>.
        /// </summary>
        Task<Response<BarcodeReaderModel>> GetCatalogItemAsync(Guid itemId);

        /// <summary>
        /// Paginated browse/search of catalog items.
        /// </summary>
        Task<Response<PaginationModel<CatalogItemModel>>> SearchCatalogAsync(
            CatalogFilterModel filter, CancellationToken cancellationToken = default);
    }
}
