/*
 * Provides the sales-invoice read operations: preloading lookup data for a new invoice, searching
 * invoices, reading one invoice's lines and listing an item's stock batches. Each
 * permission-checked method first asks the shared validation object and returns its Response when
 * the check fails. Otherwise it reads through UnitOfWork and wraps the result in Response.Success.
 * The optional department filter service narrows both the inventory list in LoadAsync and the
 * invoice search in IndexAsync.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations;
using IxdaLor.ERP.Application.Validations.SalesInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.FastMenus;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Extensions.InventoryDetails;
using IxdaLor.ERP.Core.Extensions.SalesInvoiceDetails;
using IxdaLor.ERP.Core.Extensions.SalesInvoices;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.Business.SalesInvoices
{
    public partial class SalesInvoiceBusiness  : Business, ISalesInvoiceBusiness
    {
        /// <summary>
        /// One validation instance per business object, so its Response holds the outcome of the
        /// most recent IsCorrectAsync call made here.
        /// </summary>
        private readonly SalesInvoiceValidation _validation;
        private readonly ICurrentUser _user;
        /// <summary>
        /// May be null; the methods below then skip department filtering.
        /// </summary>
        private readonly IDepartmentFilterService _departmentFilterService;
        private readonly IBatchAllocationStrategy _batchAllocator;
        private readonly IAutoReorderService _autoReorder;


        public SalesInvoiceBusiness(
            ApplicationParameters parameters,
            IDepartmentFilterService? departmentFilterService = null,
            IBatchAllocationStrategy? batchAllocator = null,
            IAutoReorderService? autoReorder = null)
            : base(parameters)
        {
            _validation = new SalesInvoiceValidation(parameters);
            _user = parameters.CurrentUser;
            _departmentFilterService = departmentFilterService;
            // Falls back to an AutoFefoStrategy instance when the caller passes no allocator, so
            // this field is never null after construction.
            _batchAllocator = batchAllocator ?? new AutoFefoStrategy();
            // Stored as given, so it can be null.
            _autoReorder = autoReorder;
        }


        public async Task<Response<PreLoadModel>> LoadAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
                return _validation.Response;

            // جلب حساب العميل
            var cashCustomerAccount = await UnitOfWork.Accounts
                .GetByNumberAsync("1030100001", AsAccount.CustomerModel);

            // Projects the matched account into a key/value pair of its Id and Name.
            var defaultPaymentMethod = await UnitOfWork.Accounts.GetByNumberAsync(
                "111111",
                a => new KeyValuePair { Key = a.Id, Value = a.Name }
            );

            //جلب قائمة الاصناف دفعة واحدة 
            var inventories = await UnitOfWork.Inventory.SearchAsync(
                new Core.Models.Inventorys.FilterModel
                {
                    DepartmentId = _departmentFilterService?.ShouldApplyFilter() == true
                        ? _departmentFilterService.GetFilterDepartmentId()
                        : null,
                },
                AsInventory.SaleModelFunc,
                AsInventory.IgnoreDeleted
            );

            // جلب القوائم السريعة المحملة بالأصناف
            var fastMenus = await UnitOfWork.FastMenu.GetFastMenuHasItemsAsync(AsFastMenu.Model);

            // جلب حسابات الدفع
            IEnumerable<CustomModel> paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(
                null,
                AsAccount.CustomModel,
                AsAccount.GetPaymentAndTreasuryAccounts
                );

            // Bundles the five lookups so the client gets them in a single response.
            var preData = new PreLoadModel
            {
                CashCustomer = cashCustomerAccount,
                DefaultPaymentMethod = defaultPaymentMethod,
                Inventories = inventories,
                FastMenus = fastMenus,
                PaymentAccounts = paymentAccounts
            };

            return Response.Success(preData);
        }

        public async Task<Response<IEnumerable<Core.Models.SalesInvoice.OutputModel>>> IndexAsync(Core.Models.SalesInvoice.FilterModel model)
        {
            // Listing needs the view permission, while LoadAsync needs the add permission.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSalesInvoice))
                return _validation.Response;

            // تطبيق فلتر القسم: إما قسم المستخدم أو تجاوز بقسم 1
            if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
            {
                var filterDepartmentId = _departmentFilterService.GetFilterDepartmentId();
                // When filtering applies but no department id comes back, the caller's
                // DepartmentId is left as sent.
                if (filterDepartmentId.HasValue)
                {
                    model.DepartmentId = filterDepartmentId.Value;
                }
            }
            else if (_departmentFilterService != null)
            {
                // إذا تم تجاوز الفلتر بقسم 1، استخدم القسم الافتراضي 1
                model.DepartmentId = new Guid("0dc0551c-96f4-434e-956c-08d86ef29811");
            }

            // With no service at all, neither branch above runs and the search uses the model
            // exactly as received.
            return Response.Success(await UnitOfWork.SalesInvoices.SearchAsync(model, AsSalesInvoice.Model));
        }

        public async Task<Response<IEnumerable<Core.Models.SalesInvoiceDetail.OutputModel>>> GetDetailsByInvoiceIdAsync(Guid invoiceId)
        {
            // Uses the same view permission as IndexAsync; the invoice id itself is not checked
            // here.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSalesInvoice))
                return _validation.Response;

            return Response.Success(await UnitOfWork.SalesDetails.GetByInvoiceIdAsync(invoiceId, AsSalesInvoiceDetail.Model));
        }


        /// <summary>
        /// Runs without any permission check. ToList materialises the mapped batches before they
        /// are wrapped, so the query has already run when the response is returned.
        /// </summary>
        public async Task<Response<IEnumerable<BatchInfoModel>>> GetAvailableBatchesAsync(Guid inventoryId, Guid itemId) =>
            Response.Success((await UnitOfWork.InventoryDetails.GetByItemId(inventoryId, itemId)).Select(AsInventoryDetails.BatchInfoModel).ToList().AsEnumerable());


    }


}
