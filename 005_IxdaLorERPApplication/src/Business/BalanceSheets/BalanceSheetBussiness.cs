/*
 * Builds a balance sheet as a flat list of account rows by loading first-, second- and third-level
 * account balances from the unit of work and merging them. The main overload first checks branch
 * scope and the report permission. For a cross-branch, internal-excluding request it appends two
 * rows that deduct unrealized intercompany profit. The shorter overloads fill in defaults and
 * forward to it.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.AccountingReports;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.BalanceSheets;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.BalanceSheets
{
    public class BalanceSheetBussiness : Business
    {
        /// <summary>
        /// Checks the report permission and, when it fails, holds the response that is returned to
        /// the caller.
        /// </summary>
        private readonly AccountingReportValidation _validation;

        public BalanceSheetBussiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new AccountingReportValidation(parameters.CurrentUser);
        }

        /// <summary>
        /// Each shorter overload passes a default down the chain (no department, internal entries
        /// included, no cross-branch), so all calls end in the four-argument overload.
        /// </summary>
        public Task<Response<IEnumerable<TrialBalanceModel>>> GetBalanceSheetAsync()
            => GetBalanceSheetAsync(null);

        public Task<Response<IEnumerable<TrialBalanceModel>>> GetBalanceSheetAsync(Guid? departmentId)
            => GetBalanceSheetAsync(departmentId, excludeInternal: false);

        public Task<Response<IEnumerable<TrialBalanceModel>>> GetBalanceSheetAsync(Guid? departmentId, bool excludeInternal)
            => GetBalanceSheetAsync(departmentId, excludeInternal, false);

        public async Task<Response<IEnumerable<TrialBalanceModel>>> GetBalanceSheetAsync(
            Guid? departmentId, bool excludeInternal, bool crossBranches)
        {
            // Only a main-department user may ask for a cross-branch report; anyone else gets a
            // BadRequest failure before the permission check runs.
            if (crossBranches && !CurrentUser.IsMainDepartment)
                return Response.Fail(ResponseState.BadRequest, Messages.CrossDepartmentOperationNotAllowed);

            // On a failed check the validator's own response is returned as it stands, so its
            // state and message reach the caller.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountingReport, false))
                return _validation.Response!;

            // The three levels are loaded one after another with the same department, internal and
            // branch filters, so their balances cover the same scope.
            var accountTreeFirstLevel = await UnitOfWork.AccountsTrees.GetFirstLevelBalanceAsync(
                AsBalanceSheet.FirstLevelPredicate, departmentId, excludeInternal, crossBranches);
            var accountTreeSecondLevel = await UnitOfWork.AccountsTrees.GetSecondLevelBalanceAsync(
                AsBalanceSheet.SecondLevelPredicate, departmentId, excludeInternal, crossBranches);
            var accountTreeThirdLevel = await UnitOfWork.AccountsTrees.GetThirdLevelBalanceAsync(
                AsBalanceSheet.ThirdLevelPredicate, departmentId, excludeInternal, crossBranches);

            // Materialized as a list so the elimination rows below can be appended.
            var balanceSheet = GenerateBalanceSheet(accountTreeFirstLevel, accountTreeSecondLevel, accountTreeThirdLevel).ToList();

            // Cross-department (+ exclude-internal): deduct the unrealized inter-company stock profit
            // from both the inventory and the equity side of the consolidated report.
            if (crossBranches && excludeInternal)
            {
                var unrealized = await UnitOfWork.InventoryDetails.GetUnrealizedIntercompanyProfitAsync(departmentId);

                // The rows go after the sorted, zero-filtered list, so they sit at its end. For
                // unrealized = 500, both rows carry -500.
                if (unrealized != 0)
                {
                    balanceSheet.Add(new TrialBalanceModel
                    {
                        Name = "إلغاء ربح غير محقَّق — تخفيض المخزون البيني",
                        Number = "1.UnrealizedElim",
                        Balance = -unrealized
                    });
                    balanceSheet.Add(new TrialBalanceModel
                    {
                        Name = "إلغاء ربح غير محقَّق — تخفيض حقوق الملكية",
                        Number = "2.UnrealizedElim",
                        Balance = -unrealized
                    });
                }
            }

            // The list is returned as a sequence of the same rows.
            return Response.Success(balanceSheet.AsEnumerable());
        }

        /// <summary>
        /// Concatenates the three levels, then drops zero balances and orders rows by their Number
        /// string.
        /// </summary>
        private IEnumerable<TrialBalanceModel> GenerateBalanceSheet(
            IEnumerable<TrialBalanceModel> firstLevels,
            IEnumerable<TrialBalanceModel> secondLevels,
            IEnumerable<TrialBalanceModel> thirdLevels)
        {
            List<TrialBalanceModel> retVal = new();

            // Each level's balance already takes in the accounts under it (its number is their
            // prefix), so the levels are listed as they come, with no child totals added again.
            retVal.AddRange(firstLevels);
            retVal.AddRange(secondLevels);
            retVal.AddRange(thirdLevels);

            //remove with zero balance
            return retVal.Where(r => r.Balance != 0).OrderBy(r => r.Number);
        }
    }
}
