/*
 * Serves the read side of purchase invoices. Each public method checks a permission, builds or
 * adjusts a FilterModel, queries the repositories through UnitOfWork with a projection, and wraps
 * the result in a Response. When a department filter service is injected and says to apply,
 * results are narrowed to its department. PreloadAsync gathers the lookup data for a new invoice
 * form. Two private helpers link item movements to invoice detail lines: one finds the matching
 * purchase movement, the other stamps the detail's Id onto it.
 */
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod.Accounts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoices;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices;

public partial class PurchaseInvoiceBusiness : Business
{
    private const int BatchPublishThreshold = 500;
    private readonly PurchaseInvoiceValidation _validation;
    private readonly IDepartmentFilterService? _departmentFilterService;
    private readonly ISettingsService? _settings;

    /// <summary>
    /// Both optional dependencies may be null. An explicit settings argument takes precedence over
    /// parameters.Settings, and _settings can still end up null if neither is supplied.
    /// </summary>
    public PurchaseInvoiceBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null, ISettingsService? settings = null) : base(parameters)
    {
        _validation = new PurchaseInvoiceValidation(parameters);
        _departmentFilterService = departmentFilterService;
        _settings = settings ?? parameters.Settings;
    }

    /// <summary>
    /// Lists the draft invoices held in the auto-reorder suspense account
    /// (setting AutoReorder.SuspenseAccountId). Requires the purchase-invoice read permission.
    /// </summary>
    public async Task<Response<IEnumerable<PurchaseInvoice>>> GetAutoDraftsAsync()
    {
        // The permission is checked on CurrentUser directly rather than through _validation, so a
        // denial returns Unacceptable and not the validation's own response.
        if (!CurrentUser.HasPermission(EnumPermission.ViewPurchaseInvoice))
            return Response.Fail(ResponseState.Unacceptable);

        IEnumerable<PurchaseInvoice> drafts = Array.Empty<PurchaseInvoice>();
        // Without a settings service the caller gets an empty successful list rather than a
        // failure.
        if (_settings == null)
            return Response.Success(drafts);

        Guid? suspenseAccountId = _settings.Get<Guid?>("AutoReorder.SuspenseAccountId", null, SettingScope.Global);
        // An unset suspense account setting also yields an empty success, so the repository is
        // queried only with a configured account id.
        if (!suspenseAccountId.HasValue || suspenseAccountId.Value == Guid.Empty)
            return Response.Success(drafts);

        var result = await UnitOfWork.PurchaseInvoice.GetAutoDraftsAsync(suspenseAccountId.Value);
        return Response.Success<IEnumerable<PurchaseInvoice>>(result);
    }

    /// <summary>
    /// With IncludeSubDepartments set, this replaces DepartmentIds with the descendants of the
    /// filter department. Otherwise it sets only DepartmentId. It returns without changes when
    /// there is no service, the filter does not apply, or no department id is available.
    /// </summary>
    private async Task ApplyDepartmentFilterAsync(FilterModel model)
    {
        if (_departmentFilterService == null || !_departmentFilterService.ShouldApplyFilter())
            return;
        var filterDepartmentId = _departmentFilterService.GetFilterDepartmentId();
        if (!filterDepartmentId.HasValue)
            return;
        if (model.IncludeSubDepartments)
            model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(filterDepartmentId.Value);
        else
            model.DepartmentId = filterDepartmentId.Value;
    }

    public async Task<Response<ICollection<OutputModel>>> IndexPurchaseInvoicesAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice, false))
            return _validation.Response;
        var filterModel = new FilterModel() { Classification = InvoiceClassification.Actual };
        // Even when the filter applies, GetFilterDepartmentId may return null, and that null is
        // then copied into the filter.
        if (_departmentFilterService is not null && _departmentFilterService.ShouldApplyFilter())
        {
            filterModel.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }
        // The materialised results are copied into a List<OutputModel> so they fit the declared
        // ICollection<OutputModel> return type.
        var result = (await UnitOfWork.PurchaseInvoice.SearchAsync(filterModel, AsPurchaseInvoice.Model)).ToList();
        return Response.Success<ICollection<OutputModel>>(new List<OutputModel>(result));
    }

    public async Task<Response<ICollection<OutputModel>>> IndexFirstProductoAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseFirstProductos, false))
            return _validation.Response;
        // This search uses a separate permission, the IsFirstProductos flag and the
        // FirstProductoModel projection instead of the regular invoice model.
        var filterModel = new FilterModel() { Classification = InvoiceClassification.Actual, IsFirstProductos = true };
        if (_departmentFilterService is not null && _departmentFilterService.ShouldApplyFilter())
        {
            filterModel.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }
        var result = (await UnitOfWork.PurchaseInvoice.SearchAsync(filterModel, AsPurchaseInvoice.FirstProductoModel)).ToList();
        return Response.Success<ICollection<OutputModel>>(new List<OutputModel>(result));
    }

    public async Task<Response<ICollection<OutputModel>>> InitialIndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice, false))
            return _validation.Response;
        // This is the same flow as IndexPurchaseInvoicesAsync, but it lists invoices classified as
        // Initial instead of Actual.
        var filterModel = new FilterModel() { Classification = InvoiceClassification.Initial };
        if (_departmentFilterService is not null && _departmentFilterService.ShouldApplyFilter())
        {
            filterModel.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }
        var result = (await UnitOfWork.PurchaseInvoice.SearchAsync(filterModel, AsPurchaseInvoice.Model)).ToList();
        return Response.Success<ICollection<OutputModel>>(new List<OutputModel>(result));
    }

    public async Task<Response<ICollection<OutputModel>>> IndexAsync(FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice, false))
            return _validation.Response;
        // The caller's model is changed in place. DepartmentId is forced to the filter department
        // when the filter applies, cleared when a service exists but does not apply, and kept as
        // sent only when no service was injected.
        if (_departmentFilterService is not null && _departmentFilterService.ShouldApplyFilter())
        {
            model.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }
        else if (_departmentFilterService is not null)
        {
            model.DepartmentId = null;
        }
        var result = (await UnitOfWork.PurchaseInvoice.SearchAsync(model, AsPurchaseInvoice.Model)).ToList();
        return Response.Success<ICollection<OutputModel>>(new List<OutputModel>(result));
    }

    public async Task<Response<ICollection<OutputModel>>> InitialIndexAsync(FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice, false))
            return _validation.Response;
        // This follows the same department override rules as IndexAsync, and the caller's
        // classification in the model is left untouched.
        if (_departmentFilterService is not null && _departmentFilterService.ShouldApplyFilter())
        {
            model.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }
        else if (_departmentFilterService is not null)
        {
            model.DepartmentId = null;
        }
        var result = (await UnitOfWork.PurchaseInvoice.SearchAsync(model, AsPurchaseInvoice.Model)).ToList();
        return Response.Success<ICollection<OutputModel>>(new List<OutputModel>(result));
    }

    public async Task<Response<PreloadModel>> PreloadAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewPurchaseInvoice, false))
            return _validation.Response;
        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(null, IxdaLor.ERP.Core.Extensions.Accounts.AsAccount.CustomModel, IxdaLor.ERP.Core.Extensions.Accounts.AsAccount.GetPaymentAndTreasuryAccounts);
        var currencies = await UnitOfWork.Currencies.GetAllAsync(AsCurrencies.Model);
        // Inventories are loaded for CurrentUser.DepartmentId, not through the department filter
        // service.
        var inventory = await UnitOfWork.Inventory.GetAllByDepartmentIdAsync(CurrentUser.DepartmentId);
        var account = await UnitOfWork.Accounts.GetPurchaseAccounts(null, AsAccount.GetPurchaseAccount);

        // The suggested number is the stored last number plus one; for example, a last invoice of
        // 41 preloads 42.
        var lastInvoiceNumber = await UnitOfWork.PurchaseInvoice.GetLastInvoiceNumberAsync();

        var model = new PreloadModel()
        {
            PaymentMethods = paymentAccounts,
            Currencies = currencies,
            Inventorys = inventory,
            Accounts = account.ToKeyValuePairs(),
            LastInvoiceNumber = lastInvoiceNumber + 1
        };
        return Response.Success(model);
    }

    /// <summary>
    /// A detail whose Id is still empty is first passed to the repository's AddAsync. The movement
    /// is then stamped with detail.Id as it stands after that call, so the add must come first.
    /// </summary>
    private async Task StampPurchaseMovementAsync(ItemMovement movement, PurchaseInvoicedetail detail)
    {
        if (detail.Id == Guid.Empty)
            await UnitOfWork.PurchaseInvoicedetail.AddAsync(detail);
        movement.SetSourceDetailId(detail.Id);
    }

    /// <summary>
    /// The lookup first prefers a PurchaseBill movement with this operation number that is already
    /// stamped with this detail's Id. Failing that, it takes one with the same operation number
    /// that has no source detail yet, and it returns null if neither exists. For example, for
    /// detail X and operation 7, a movement stamped Y is skipped and an unstamped operation 7
    /// movement is returned.
    /// </summary>
    private static ItemMovement? FindPurchaseMovement(PurchaseInvoicedetail detail, int operationNumber)
    {
        return detail.ItemMeasureUnit.ItemMovements.FirstOrDefault(i =>
                   i.ItemMovementType == ItemMovementType.PurchaseBill
                   && i.OperationNumber == operationNumber
                   && i.SourceDetailId == detail.Id)
               ?? detail.ItemMeasureUnit.ItemMovements.FirstOrDefault(i =>
                   i.ItemMovementType == ItemMovementType.PurchaseBill
                   && i.OperationNumber == operationNumber
                   && !i.SourceDetailId.HasValue);
    }
}
