/*
 * Serves the item-movement screens. Each public method first runs a permission check through the
 * shared ItemValidation and returns that validator's Response unchanged on failure; otherwise it
 * reads through UnitOfWork and wraps the result in a success Response. SearchAsync is the only
 * method that rewrites its input: when the optional department filter service is present and asks
 * for filtering, it narrows the filter model before the search, then stamps running balances on
 * the returned rows. The by-number document lookups answer BadRequest with a not-found style
 * message when the repository returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.Item;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extensions.ItemMovements;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using System.Collections.Concurrent;
using IxdaLor.ERP.Application.Contracts.Services;
using OutputModel = IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement.OutputModel;


namespace IxdaLor.ERP.Application.Business.ItemComponent.ItemMovements
{
    public class ItemMovementBusiness : Business
    {
        /// <summary>
        /// Built once per instance. After a failed IsCorrectAsync, its Response property holds the
        /// failure that each method returns, so the check and the read of Response must stay
        /// together.
        /// </summary>
        private ItemValidation _validation;
        /// <summary>
        /// Optional and null by default. When it is null, SearchAsync searches with the caller's
        /// filter model exactly as sent.
        /// </summary>
        private readonly IDepartmentFilterService? _departmentFilterService;

        public ItemMovementBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null) : base(parameters)
        {
            _validation = new ItemValidation(parameters);
            _departmentFilterService = departmentFilterService;
        }

        public async Task<Response<PaginationModel<OutputModel>>> SearchAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            // Apply department filter if user has department assignments
            if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
            {
                // When no id comes back, the model is left as the caller sent it even though
                // filtering was requested.
                var filterDeptId = _departmentFilterService.GetFilterDepartmentId();
                if (filterDeptId.HasValue)
                {
                    // Only one field is overwritten: DepartmentIds with the descendant list, or
                    // DepartmentId with the single id. Either way the filter department's value
                    // replaces what the caller sent in that field, and the other field is left
                    // untouched.
                    if (model.IncludeSubDepartments)
                    {
                        model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(filterDeptId.Value);
                    }
                    else
                    {
                        model.DepartmentId = filterDeptId.Value;
                    }
                }
            }

            var result = await UnitOfWork.ItemMovements.SearchAsync(model, AsItemMovement.Model);
            // Must run after the search because it works on the rows in result.Data. The same
            // result object is then returned.
            await UnitOfWork.ItemMovements.StampRunningBalancesAsync(result.Data);
            return Response.Success(result);
        }

        public async Task<Response<List<KeyValuePair>>> GetInventoriesAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            // Uses the ViewItemMovement permission, not an inventory permission, and returns
            // inventories as key-value pairs for a picker.
            var result = await UnitOfWork.Inventory.GetAllAsync(null, Core.Extensions.GeneralExtentions.AsInventory.KeyValuePair);
            return Response.Success(result);
        }

        public async Task<Response<List<PurchaseItemModel>>> FilterItemAsync(string itemSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            // The search text is passed through unchanged, and the query result is materialised
            // with ToList before it is wrapped.
            var result = await UnitOfWork.Item.GetPurchaseItemByNameAsync(itemSeacrchValue, AsItem.PurchaseBarcodeModel);
            return Response.Success(result.ToList());
        }

        public async Task<Response<ICollection<MovementOutputModel>>> SearchPrepareOrderAsync(MovementFilterModel model)
        {
            // Unlike the other methods, this one is gated by ViewPrepareOrder.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewPrepareOrder))
                return _validation.Response;

            var result = await UnitOfWork.Item.SearchPrepareOrderAsync(model);
            // Copied into a new List so that it matches the ICollection response type.
            return Response.Success<ICollection<MovementOutputModel>>(new List<MovementOutputModel>(result.ToList()));
        }

        public async Task<Response<PurchaseItemModel>> GetItemByBarCodeAsync(string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            var result = await UnitOfWork.Item.GetItemByBarCodeAsync(itemBarcode, AsItem.PurchaseItemModel);
            // A missing barcode is reported as BadRequest rather than a not-found state.
            if (result is null)
                return Response.Fail<PurchaseItemModel>(ResponseState.BadRequest, Core.Resources.Messages.ItemNotFound);

            return Response.Success(result);
        }
        public async Task<Response<Core.Models.PurchaseInvoices.ExtendOutputModel>> GetPurchaseWithDetailsByNumber(int number)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            var result = await UnitOfWork.PurchaseInvoice.GetPurchaseWithDetailsByNumber(number);
            if (result is null)
                return Response.Fail<Core.Models.PurchaseInvoices.ExtendOutputModel>(ResponseState.BadRequest, Core.Resources.Messages.PurchaseInvoiceNotFound);

            // Only the purchase invoice is converted with ToExtendModel; the other lookups return
            // the repository result as received.
            return Response.Success(result.ToExtendModel());
        }

        public async Task<Response<Core.Models.RecoveredPurchases.ExtendOutputModel>> GetRecoveredPurchaseWithDetailsByNumber(int number)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            var result = await UnitOfWork.RecoveredPurchases.GetRecoveredPurchaseWithDetailsByNumber(number);
            if (result is null)
                return Response.Fail<Core.Models.RecoveredPurchases.ExtendOutputModel>(ResponseState.BadRequest, Core.Resources.Messages.RecoveredPurchaseNote);

            return Response.Success(result);
        }

        public async Task<Response<Core.Models.SalesInvoice.ExtendOutputModel>> GetSalesInvoiceAsync(int number)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            var result = await UnitOfWork.SalesInvoices.GetSalesInvoiceByNumberAsync(number);
            if (result is null)
                return Response.Fail<Core.Models.SalesInvoice.ExtendOutputModel>(ResponseState.BadRequest, Core.Resources.Messages.SalesInvoiceNotFound);

            return Response.Success(result);
        }

        public async Task<Response<Core.Models.RecoveredSales.ExtendOutputModel>> GetRecoveredSalesInvoiceAsync(int number)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            var result = await UnitOfWork.RecoveredSales.GetRecoveredSalesWithDetailsByNumber(number);
            // Uses the same SalesInvoiceNotFound message as GetSalesInvoiceAsync.
            if (result is null)
                return Response.Fail<Core.Models.RecoveredSales.ExtendOutputModel>(ResponseState.BadRequest, Core.Resources.Messages.SalesInvoiceNotFound);

            return Response.Success(result);
        }

        public async Task<Response<Core.Models.ItemDamages.ExtendOutputModel>> GetDamageAsync(int number)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItemMovement))
                return _validation.Response;

            var result = await UnitOfWork.ItemDamages.GetItemDamageWithDetailsByNumber(number);
            if (result is null)
                return Response.Fail<Core.Models.ItemDamages.ExtendOutputModel>(ResponseState.BadRequest, Core.Resources.Messages.ItemDamagedNotFound);

            return Response.Success(result);
        }
    }
}
