/*
 * Serves a purchase-invoice workflow with account and item searches, balance queries, measure
 * units, the next invoice number, status and detail reads, plus two writes that move an invoice to
 * shipped or port-procedure. Every method first checks the ViewPurchaseInvoice permission, through
 * `_validation` or `EnsurePreconditionsAsync`, and returns that failure response instead of
 * running. Reads go to `UnitOfWork` repositories, are mapped with `To...` extensions and are
 * wrapped in `Response.Success`, and lookups that find nothing return `ResponseState.NotFound`.
 * The two writes load the invoice with `FindAsync(id, true)`, check department ownership and the
 * current status, and call `Modify`. They then record an update event with the next sequence and
 * commit with `CompleteAsync`.
 */
using IxdaLor.ERP.Application.Dtos;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.Accounts;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoices;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using ExtendOutputModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.ExtendOutputModel;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{

    public partial class PurchaseInvoiceBusiness : Business
    {
        /// <summary>
        /// Searches purchase accounts by the given text, projected with
        /// `AsAccount.GetPurchaseAccount`, and returns them as balance models.
        /// </summary>
        public async Task<Response<ICollection<AccontBalanceModel>>> FilterAccountAsync(string accountSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            return Response.Success(
                (await UnitOfWork.Accounts.GetPurchaseAccounts(accountSeacrchValue, AsAccount.GetPurchaseAccount)).ToBalanceModels());
        }
        /// <summary>
        /// Runs the same account query as `FilterAccountAsync` but shapes the result as key/value
        /// pairs instead of balance models.
        /// </summary>
        public async Task<Response<ICollection<KeyValuePair>>> FilterAccountMAsync(string accountSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            return Response.Success(
                (await UnitOfWork.Accounts.GetPurchaseAccounts(accountSeacrchValue, AsAccount.GetPurchaseAccount)).ToKeyValuePairs());
        }
        /// <summary>
        /// Returns the stored balance of one account, looked up by its id.
        /// </summary>
        public async Task<Response<decimal>> GetAccountBalanceAsync(Guid key)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            return Response.Success(
                await UnitOfWork.Accounts.GetAccountBalanceAsync(key));
        }

        /// <summary>
        /// Returns a projected balance: the account id, amount and nature go into a
        /// `CalculateBalanceModel`, with the nature passed as `ProcessType`, and
        /// `AccountDetails.CalculateNewBalance` computes the figure. No `CompleteAsync` is called
        /// here.
        /// </summary>
        public async Task<Response<decimal>> GetNextAccountBalanceAsync(Guid key, decimal value, AccountNature accountNature)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            var model = new CalculateBalanceModel()
            {
                AccountId = key,
                ProcessType = accountNature,
                Value = value
            };
            return Response.Success(
                await UnitOfWork.AccountDetails.CalculateNewBalance(model));
        }

        /// <summary>
        /// Searches purchase items by name, projects them to `MeasureUnitWQuntityModel` and
        /// materializes the result into a `List`.
        /// </summary>
        public async Task<Response<List<MeasureUnitWQuntityModel>>> FilterItemoldAsync(string itemSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            return Response.Success((await UnitOfWork.Item.GetPurchaseItemByNameAsync<MeasureUnitWQuntityModel>(itemSeacrchValue, AsItem.MeasureUnitWQuntityModel)).ToList());
        }
        /// <summary>
        /// Item search by name that passes the cancellation token through; it calls
        /// `GetItemByNameAsync`, whereas `FilterItemMAsync` below calls `GetPurchaseItem`.
        /// </summary>
        public async Task<Response<ICollection<MeasureUnitWQuntityModelCostom>>> GetItemByNameAsync(string itemSeacrchValue, CancellationToken cancellationToken = default)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            return Response.Success(
                await UnitOfWork.Item.GetItemByNameAsync(itemSeacrchValue, cancellationToken));
        }
        public async Task<Response<ICollection<MeasureUnitWQuntityModelCostom>>> FilterItemMAsync(string itemSeacrchValue, CancellationToken cancellationToken = default)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            return Response.Success(
                 await UnitOfWork.Item.GetPurchaseItem(itemSeacrchValue, cancellationToken));
        }

        /// <summary>
        /// Item search by name projected to `SalesModel`, calling `GetItemsByNameAsync` rather than
        /// a purchase-item query.
        /// </summary>
        public async Task<Response<List<SalesModel>>> FilterItemInReplaceItemAsync(string itemSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            return Response.Success((await UnitOfWork.Item.GetItemsByNameAsync<SalesModel>(itemSeacrchValue, AsItem.SalesModel)).ToList());
        }
        public async Task<Response<int>> GetLastInvoiceNumberAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            // Adds one to the highest stored invoice number; if the last number is 41, the caller
            // gets 42. The number is only computed and not saved here.
            return Response.Success(await UnitOfWork.PurchaseInvoice.GetLastInvoiceNumberAsync() + 1);
        }

        public async Task<Response<InvoiceStatus>> GetInvoiceStatusAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            // Passes `false` as the second argument, where the two modify methods pass `true`
            // before changing and saving the entity.
            var result = await UnitOfWork.PurchaseInvoice.FindAsync(id, false);
            if (result is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PurchaseInvoiceNotFound);
            return Response.Success(result.Status);
        }

        public async Task<Response<IEnumerable<Core.Models.PurchaseInvoicedetails.OutputModel>>> GetPurchaseDetailsById(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            var result = await UnitOfWork.PurchaseInvoicedetail.GetPurchaseDetailsById(id);
            // An empty detail set is reported as NotFound with the same message as a missing
            // invoice, so callers cannot tell the two cases apart.
            if (result.Count() < 1)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PurchaseInvoiceNotFound);

            return Response.Success(result.ToOutputModel());
        }

        /// <summary>
        /// Applies the shipped-stage data to an invoice and records an update event. The outcome is
        /// one of NotFound, Conflict, an ownership error, or a success response with no body.
        /// </summary>
        public async Task<Response<Core.Models.PurchaseInvoices.OutputModel>> ModifyPurchaseToShipped(ShippedEditModel model)
        {
            var guardResp = await EnsurePreconditionsAsync(EnumPermission.ViewPurchaseInvoice);
            // A null guard response means every precondition passed; otherwise its wrapped
            // response is returned as is.
            if (guardResp is not null) 
                return guardResp.Value;
            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(model.Id, true);
            if (purchaseInvoice is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PurchaseInvoiceNotFound);
          
            // The invoice's `DepartmentId` must pass the ownership check; on failure the error
            // produced through the out parameter is returned unchanged.
            if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var ownershipError))
                return ownershipError;

            // Only an invoice already in `Shipped` is rejected with Conflict; any other status,
            // including `PortProcedure`, goes on to `Modify`.
            if (purchaseInvoice.Status == InvoiceStatus.Shipped)
                return Response.Fail(ResponseState.Conflict, Core.Resources.Messages.InvoiceStatusItWasChanged);
            // Receives the expected arrival date and policy number from the request.
            purchaseInvoice.Modify(model.ExpectedArravalDate, model.PolicyNumber);

            // `Number` is read after `Modify` and passed with the entity to `ToUpdatedDto`.
            var oldNumber = purchaseInvoice.Number;
            // The event is stored under the invoice id with the next sequence and the current
            // user, through the same `UnitOfWork` that the following `CompleteAsync` commits.
            await EventPersistenceExtensions.PersistAsync(PurchaseInvoiceDtoExtensions.ToUpdatedDto(purchaseInvoice, oldNumber), purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);


            await UnitOfWork.CompleteAsync();
            // Returns `SuccessCreate` rather than the mapped invoice, even though the method's
            // type names an output model.
            return Response.SuccessCreate();
        }
        /// <summary>
        /// Same flow as `ModifyPurchaseToShipped`, but for the port-procedure stage, using the
        /// expected exit date.
        /// </summary>
        public async Task<Response<Core.Models.PurchaseInvoices.OutputModel>> ModifyPurchaseToPortProcedure(ProcedureEditModel model)
        {
            var guardResp = await EnsurePreconditionsAsync(EnumPermission.ViewPurchaseInvoice);
            if (guardResp is not null) 
                return guardResp.Value;
            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(model.Id, true);
            if (purchaseInvoice is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PurchaseInvoiceNotFound);
          
            if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var ownershipError))
                return ownershipError;

            // Only an invoice already in `PortProcedure` is rejected with Conflict; every other
            // status is modified.
            if (purchaseInvoice.Status == InvoiceStatus.PortProcedure)
                return Response.Fail(ResponseState.Conflict, Core.Resources.Messages.InvoiceStatusItWasChanged);
            purchaseInvoice.Modify(model.ExpectedExitDate);

            var oldNumber = purchaseInvoice.Number;
            await EventPersistenceExtensions.PersistAsync(PurchaseInvoiceDtoExtensions.ToUpdatedDto(purchaseInvoice, oldNumber), purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);


            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate();
        }

        /// <summary>
        /// Lists the measure units of one item as key/value pairs; the `as` cast turns the
        /// materialized list into the declared collection type.
        /// </summary>
        public async Task<Response<ICollection<KeyValuePair>>> GetItemMeasureUnitAsync(Guid itemId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            return Response.Success(
                (await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnit(itemId)).ToList() as ICollection<KeyValuePair>);
        }

        /// <summary>
        /// Loads an invoice together with its details and maps it to the extended output model; a
        /// missing invoice gives NotFound.
        /// </summary>
        public async Task<Response<ExtendOutputModel>> GetPurchaseWithDetailsById(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            var result = await UnitOfWork.PurchaseInvoice.GetPurchaseWithDetailsById(id);
            if (result is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.PurchaseInvoiceNotFound);
            return Response.Success(result.ToExtendModel());
        }

        /// <summary>
        /// Looks up items by barcode, passing `Guid.Empty` as the second argument. Only a null
        /// result is treated as NotFound, so an empty collection is returned as success.
        /// </summary>
        public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetItemsByBarCodeAsync(string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            IEnumerable<MeasureUnitWQuntityModelCostom> result = await UnitOfWork.Item.GetItemsByBarCodeAsync(itemBarcode, Guid.Empty);
            if (result is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.ItemNotFound);
            return Response.Success(result);
        }
        /// <summary>
        /// Returns the item rows for one item id; as with the barcode lookup, only a null result is
        /// NotFound.
        /// </summary>
        public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetItemByIdAsync(Guid itemId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            IEnumerable<MeasureUnitWQuntityModelCostom> result = await UnitOfWork.Item.GetItemByIdAsync(itemId);

            if (result is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.ItemNotFound);
            return Response.Success(result);
        }
        /// <summary>
        /// The `itemId` argument is passed to `GetItemByProductIdAsync`, so it is looked up as a
        /// product id.
        /// </summary>
        public async Task<Response<IEnumerable<MeasureUnitWQuntityModelCostom>>> GetProductByIdAsync(Guid itemId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            IEnumerable<MeasureUnitWQuntityModelCostom> result = await UnitOfWork.Item.GetItemByProductIdAsync(itemId);

            if (result is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.ItemNotFound);
            return Response.Success(result);
        }
        /// <summary>
        /// Reports whether the product exists; a missing product gives a successful `false`, not
        /// NotFound.
        /// </summary>
        public async Task<Response<bool>> GetProductIsExistAsync(Guid itemId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            var result = await UnitOfWork.Products.IsExistAsync(itemId);
            return Response.Success(result);
        }

        /// <summary>
        /// Returns a single item found by barcode, projected to `MeasureUnitWQuntityModel`; a null
        /// result gives NotFound with the item message.
        /// </summary>
        public async Task<Response<MeasureUnitWQuntityModel>> GetItemByBarCodeAsync(string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice))
                return _validation.Response;
            var result = await UnitOfWork.Item.GetItemByBarCodeAsync<MeasureUnitWQuntityModel>(itemBarcode, AsItem.MeasureUnitWQuntityModel);

            if (result is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.ItemNotFound);
            return Response.Success(result);
        }

    }
}
