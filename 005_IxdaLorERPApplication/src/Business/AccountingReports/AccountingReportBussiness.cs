/*
 * Builds a trial balance. After a cross-branch guard and a permission check, it loads balances for
 * the first, second and third account-tree levels through the repository, each with its own level
 * predicate and the same department, internal-account and cross-branch filters. It then merges the
 * three sets, drops zero balances and sorts by Number. The two shorter overloads only fill in
 * defaults for the full one.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Validations.AccountingReports;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.TrialBalances;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.AccountingReports;

public class AccountingReportBussiness : Business
{
    private readonly AccountingReportValidation _validation;

    public AccountingReportBussiness(ApplicationParameters parameters)
        : base(parameters)
    {
        _validation = new AccountingReportValidation(parameters.CurrentUser);
    }

    /// <summary>
    /// Passes a null department and false for both flags to the full overload.
    /// </summary>
    public Task<Response<IEnumerable<TrialBalanceModel>>> GetTrialBalanceAsync()
        => GetTrialBalanceAsync(null, false, false);

    public Task<Response<IEnumerable<TrialBalanceModel>>> GetTrialBalanceAsync(Guid? departmentId, bool excludeInternal)
        => GetTrialBalanceAsync(departmentId, excludeInternal, false);

    /// <summary>
    /// ميزان مراجعة مع خيار اختيار الفرع + استبعاد الحسابات الداخلية + الجمع عبر الفروع.
    /// crossBranches متاح فقط للمستخدم في القسم الرئيسي.
    /// </summary>
    public async Task<Response<IEnumerable<TrialBalanceModel>>> GetTrialBalanceAsync(
        Guid? departmentId, bool excludeInternal, bool crossBranches)
    {
        // The cross-branch rule is checked before the permission, so a non-main-department user
        // who asks for crossBranches gets BadRequest even without ViewAccountTreeReport.
        if (crossBranches && !CurrentUser.IsMainDepartment)
            return Response.Fail(ResponseState.BadRequest, Messages.CrossDepartmentOperationNotAllowed);

        if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTreeReport))
            return _validation.Response;

        // Each level is awaited before the next query starts.
        var accountTreeFirstLevel = await UnitOfWork.AccountsTrees.GetFirstLevelBalanceAsync(AsTrailBalance.FirstLevelPredicate, departmentId, excludeInternal, crossBranches);
        var accountTreeSecondLevel = await UnitOfWork.AccountsTrees.GetSecondLevelBalanceAsync(AsTrailBalance.SecondLevelPredicate, departmentId, excludeInternal, crossBranches);
        var accountTreeThirdLevel = await UnitOfWork.AccountsTrees.GetThirdLevelBalanceAsync(AsTrailBalance.ThirdLevelPredicate, departmentId, excludeInternal, crossBranches);

        return Response.Success(GenerateTrialBalance(accountTreeFirstLevel, accountTreeSecondLevel, accountTreeThirdLevel));
    }

    #region Generating Tree
    /// <summary>
    /// Rows are appended in level order before filtering. OrderBy is stable, so rows with an equal
    /// Number keep that order. Where and OrderBy are deferred and run only when the result is
    /// enumerated.
    /// </summary>
    private IEnumerable<TrialBalanceModel> GenerateTrialBalance(
        IEnumerable<TrialBalanceModel> firstLevels,
        IEnumerable<TrialBalanceModel> secondLevels,
        IEnumerable<TrialBalanceModel> thirdLevels)
    {
        var list = new List<TrialBalanceModel>();

        list.AddRange(firstLevels);
        list.AddRange(secondLevels);
        list.AddRange(thirdLevels);

        return list
            .Where(r => r.Balance != decimal.Zero)
            .OrderBy(r => r.Number);
    }
    #endregion
}
