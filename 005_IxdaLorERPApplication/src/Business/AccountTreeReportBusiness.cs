using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IBusiness.AccountingModels;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Extensions.AccountAndBonod;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoices;
using IxdaLor.ERP.Core.Extensions.TrialBalances;
using IxdaLor.ERP.Core.Extensions.Vouchers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business;

/// <summary>
/// گزارش شجره حسابات
/// </summary>
public class AccountTreeReportBusiness : Business, IAccountTreeReportBusiness
{
    /// <summary>
    /// Each instance keeps its own validation object. After a failed IsCorrectAsync, its Response
    /// holds the result to hand back.
    /// </summary>
    private readonly AccountTreeReportValidation _validation;

    /// <summary>
    /// The validation gets the same parameters as the base class, so both work with the same
    /// request context.
    /// </summary>
    public AccountTreeReportBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new(parameters);
    }

    /// <summary>
    /// دریافت مدل گزارش شجره حسابات
    /// </summary>
    /// <returns></returns>
    public Task<Response<Core.Models.AccountingModels.AccountTreeReport.OutputModel>> LoadAccountTreeReportAsync()
        => LoadAccountTreeReportAsync(null);

    /// <summary>
    /// دریافت مدل گزارش شجره حسابات
    /// </summary>
    /// <param name="departmentId">شماره گره کدینگ دپارتمان</param>
    /// <returns></returns>
    public async Task<Response<Core.Models.AccountingModels.AccountTreeReport.OutputModel>> LoadAccountTreeReportAsync(Guid? departmentId)
    {
        // چک نال بودن کاربر و کاربر مسدود نباشد و حاضر در گروه باشد
        if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewAccountTreeReport))
        {
            // The validation result is returned unchanged, so a user without ViewAccountTreeReport
            // triggers none of the inventory, purchase, tree or recent-operation queries below.
            return _validation.Response;
        }

        // ارزش موجودی کالا به قیمت میانگین
        decimal inventoryAsAveragePrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.Average);

        // ارزش موجودی کالا به آخرین قیمت
        decimal inventoryAsLastPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.LastPrice);

        // ارزش موجودی کالا به قیمت واقعی
        decimal inventoryAsRealPrice = await UnitOfWork.InventoryDetails.GetInventoriesPriceAsync(CalculationType.RealPrice);

        // دریافت مجموع بندری و تشریفاتی خریدها
        decimal totalOfPortProcedurePurchaseInvoice = await UnitOfWork.PurchaseInvoice.GetTotalOfPortProcedurePurchaseInvoice();

        // دریافت درخت حساب های سطح اول در شجره حسابات
        IEnumerable<TrialBalanceModel> accountTreeFirstLevel = await UnitOfWork
            .AccountsTrees
            .GetFirstLevelBalanceAsync(AsTrailBalance.FirstLevelPredicate, departmentId);

        // دریافت درخت حساب های سطح دوم در شجره حسابات
        IEnumerable<TrialBalanceModel> accountTreeSecondLevel = await UnitOfWork
            .AccountsTrees
            .GetSecondLevelBalanceAsync(AsTrailBalance.SecondLevelPredicate, departmentId);

        // دریافت درخت حساب های سطح سوم در شجره حسابات
        IEnumerable<TrialBalanceModel> accountTreeThirdLevel = await UnitOfWork
            .AccountsTrees
            .GetThirdLevelBalanceAsync(AsTrailBalance.ThirdLevelPredicate, departmentId);

        // ایجاد تراز مانده حساب ها
        IEnumerable<TrialBalanceModel> trialBalance = GenerateTrialBalance(
            firstLevels: accountTreeFirstLevel,
            secondLevels: accountTreeSecondLevel,
            thirdLevels: accountTreeThirdLevel);

        // دریافت تازه ترین معاملات
        List<RecentOperationModel> latestOperations = await UnitOfWork
            .AccountDetails
            .GetLatestOperationsAsync(10, departmentId);

        // برگشت نتیجه
        return Response.Success(new Core.Models.AccountingModels.AccountTreeReport.OutputModel
        {
            InventoryAsAveragePrice = inventoryAsAveragePrice,
            InventoryAsRealPrice = inventoryAsRealPrice.TrimDecimal(),
            InventoryAsLastPrice = inventoryAsLastPrice,
            TotalOfPortProcedurePurchaseInvoice = totalOfPortProcedurePurchaseInvoice,
            TrialBalance = trialBalance,
            LatestOperations = latestOperations
        });
    }

    /// <summary>
    /// دریافت فاکتور خرید به همراه جزئیات
    /// </summary>
    /// <param name="number">شماره فاکتور</param>
    /// <returns></returns>
    public async Task<Response<Core.Models.PurchaseInvoices.ExtendOutputModel>> GetPurchaseWithDetailsByNumber(int number)
        => Response.Success((await UnitOfWork.PurchaseInvoice.GetPurchaseWithDetailsByNumber(number))?.ToExtendModel());

    /// <summary>
    /// دریافت فاکتور برگشت از خرید به همراه جزئیات
    /// </summary>
    /// <param name="number">شماره فاکتور</param>
    /// <returns></returns>
    public async Task<Response<Core.Models.RecoveredPurchases.ExtendOutputModel>> GetRecoveredPurchaseWithDetailsByNumber(int number)
        => Response.Success(await UnitOfWork.RecoveredPurchases.GetRecoveredPurchaseWithDetailsByNumber(number));

    /// <summary>
    /// دریافت فاکتور فروش به همراه جزئیات
    /// </summary>
    /// <param name="number">شماره فاکتور</param>
    /// <returns></returns>
    public async Task<Response<Core.Models.SalesInvoice.ExtendOutputModel>> GetSalesInvoiceAsync(int number)
        => Response.Success(await UnitOfWork.SalesInvoices.GetSalesInvoiceByNumberAsync(number));

    /// <summary>
    /// دریافت فاکتور برگشت از فروش به همراه جزئیات
    /// </summary>
    /// <param name="number">شماره فاکتور</param>
    /// <returns></returns>
    public async Task<Response<Core.Models.RecoveredSales.ExtendOutputModel>> GetRecoveredSalesInvoiceAsync(int number)
        => Response.Success(await UnitOfWork.RecoveredSales.GetRecoveredSalesWithDetailsByNumber(number));

    /// <summary>
    /// دریافت سند به همراه جزئیات
    /// </summary>
    /// <param name="type">نوع سند</param>
    /// <param name="number">شماره سند</param>
    /// <returns></returns>
    public async Task<Response<Core.Models.Voucher.OutputModel>> GetVoucherAsync(VoucherType type, int number)
        => Response.Success(await UnitOfWork.Vouchers
            .GetVoucherByNumberAsync<Core.Models.Voucher.OutputModel>(type, number, AsVoucher.IndexModel));


    /// <summary>
    /// ایجاد تراز مانده حساب ها
    /// </summary>
    /// <param name="firstLevels"></param>
    /// <param name="secondLevels"></param>
    /// <param name="thirdLevels"></param>
    /// <returns></returns>
    private IEnumerable<TrialBalanceModel> GenerateTrialBalance(
            IEnumerable<TrialBalanceModel> firstLevels,
            IEnumerable<TrialBalanceModel> secondLevels,
            IEnumerable<TrialBalanceModel> thirdLevels)
    {
        // ایجاد مجموعه جدید
        List<TrialBalanceModel> trialBalance = [];

        // افزودن حساب های سطح یک
        trialBalance.AddRange(firstLevels);

        // افزودن حساب های سطح دو
        trialBalance.AddRange(secondLevels);

        // افزودن حساب های سطح سه
        trialBalance.AddRange(thirdLevels);

        // بازگشت نتیجه
        return trialBalance.Where(r => r.Balance != 0M).OrderBy(r => r.Number);
    }

    /// <summary>
    /// دریافت لیست حساب ها
    /// </summary>
    /// <returns></returns>
    public async Task<Response<PaginationModel<AccountOutputModel>>> SearchAsync(AccountFilterModel model)
        => Response.Success(await UnitOfWork.Accounts.SearchAsync(model));
}
