/*
 * Declares the sales-invoice operations behind ISalesInvoiceBusiness. Every member is asynchronous
 * and wraps its result in a Response or Response<T> from Core.Shared. The using aliases bind
 * InputModel, EditModel, FilterModel and OutputModel to the SalesInvoice models. The
 * SalesInvoiceDetail OutputModel gets its own alias so the two same-named types do not clash. Item
 * lookups take an inventory Guid alongside the search text or item, and invoices are addressed by
 * Guid except in ReverseAsync.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;
using SalesInvoiceDetailOutputModel = IxdaLor.ERP.Core.Models.SalesInvoiceDetail.OutputModel;
using SaleDetailExportModel = IxdaLor.ERP.Core.Models.SalesInvoiceDetail.SaleDetailExportModel;
using InputModel = IxdaLor.ERP.Core.Models.SalesInvoice.InputModel;
using EditModel = IxdaLor.ERP.Core.Models.SalesInvoice.EditModel;
using FilterModel = IxdaLor.ERP.Core.Models.SalesInvoice.FilterModel;
using OutputModel = IxdaLor.ERP.Core.Models.SalesInvoice.OutputModel;

namespace IxdaLor.ERP.Application.IBusiness.SalesInvoices;

public interface ISalesInvoiceBusiness
{
    Task<Response<PreLoadModel>> LoadAsync();

    Task<Response<IEnumerable<OutputModel>>> IndexAsync(FilterModel model);

    Task<Response<IEnumerable<SalesInvoiceDetailOutputModel>>> GetDetailsByInvoiceIdAsync(Guid invoiceId);

    /// <summary>
    /// Returns an int paired with a string; SetCertifiedAsync returns the same pair shape, while
    /// CreateUncertifiedAsync pairs the int with a Guid instead.
    /// </summary>
    Task<Response<KeyValuePair<int, string>>> CreateAsync(InputModel model);

    Task<Response<IEnumerable<CustomerAccountModel>>> SearchAccountsAsync(string accountName);

    Task<Response<IEnumerable<CustomerAccountModel>>> SearchMarketerAccountsAsync(string accountName);

    Task<Response<IEnumerable<KeyValuePair>>> GetPaymentMethodAsync();


    Task<Response<IEnumerable<KeyValuePair>>> GetPaymentMethodsOnlyAsync();
    Task<Response<IEnumerable<SalesModel>>> SearchItemAsync(string name, Guid inventoryId);

    Task<Response<IEnumerable<SalesModel>>> AdvancedSearchItemAsync(string name, Guid inventoryId);

    /// <summary>
    /// The three bool flags and the optional cancellation token match AdvancedSearchItemMAsyncV2
    /// exactly, so a caller can move between the two without changing its arguments.
    /// </summary>
    Task<Response<IEnumerable<SalesModel>>> AdvancedSearchItemMAsync(string name, Guid inventoryId,bool includeZeroQuantities,bool IncludeSpace,bool AnyWord, CancellationToken cancellationToken = default);
    Task<Response<IEnumerable<SalesModel>>> AdvancedSearchOrigenNumberAsync(string name, Guid inventoryId);
    Task<Response<IEnumerable<SalesModel>>> GetItemByBarCodeAsync(string itemBarcode, Guid inventoryId);

    Task<Response<ItemQuantityModel>> GetItemAvailableQuantityAsync(Guid inventoryId, Guid itemId);
    Task<Response<IEnumerable<IxdaLor.ERP.Core.Models.InventoryDetails.BatchInfoModel>>> GetAvailableBatchesAsync(Guid inventoryId, Guid itemId);

    /// <summary>
    /// Both group lookups take the item as a KeyValuePair rather than an item Guid, and return a
    /// List rather than an IEnumerable.
    /// </summary>
    Task<Response<List<GroupItemSalesModel>>> GetOtherItemsInGroupAsync(Guid inventoryId, KeyValuePair item);
    Task<Response<List<GroupItemSalesModel>>> GetAllItemsInGroupAsync(Guid inventoryId, KeyValuePair item);

    Task<Response<ExtendOutputModel>> GetSalesInvoiceAsync(Guid salesInvoiceId);



    Task<Response<List<SalesModel>>> GetItemsByFastMenuIdAsync(Guid id);


    Task<Response<string>> EditAsync(EditModel model);

    Task<Response<IEnumerable<SaleDetailExportModel>>> GetSalesDetailsAsync(Guid invoiceId);

    Task<Response<IEnumerable<KeyValuePair>>> FilterAccountMAsync(string accountSeacrchValue);

    Task<Response<decimal>> GetAccountBalanceAsync(Guid key);


    Task<Response<IEnumerable<SalesModel>>> AdvancedSearchItemMAsyncV2(string name, Guid inventoryId, bool includeZeroQuantities, bool IncludeSpace, bool AnyWord, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the int invoice number, not the Guid used by GetSalesInvoiceAsync and
    /// DeleteDraftAsync, and returns a Response with no payload.
    /// </summary>
    Task<Response> ReverseAsync(int invoiceNumber);

    Task<Response<string?>> GetCustomerPhoneAsync(Guid accountId);

    Task<Response<KeyValuePair<int, Guid>>> CreateUncertifiedAsync(InputModel model);

    Task<Response<Guid>> EditUncertifiedAsync(EditModel model);

    /// <summary>
    /// Takes both the input model and a Guid id, unlike CreateAsync, which takes only the model.
    /// </summary>
    Task<Response<KeyValuePair<int, string>>> SetCertifiedAsync(InputModel model, Guid id);

    Task<Response> DeleteDraftAsync(Guid id);
}
