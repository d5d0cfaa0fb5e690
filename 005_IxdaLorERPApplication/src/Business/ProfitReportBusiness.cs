/*
 * Serves profit report data by passing a FilterModel to the ProfitReports repository on the unit
 * of work and wrapping each result in a successful Response. Most entry points first narrow the
 * filter to a department through the optional filter service, which changes the caller's model in
 * place before the query runs; the Legacy methods skip that step. The drill-down methods and the
 * full report also require the ViewAccountTree permission, and return the validation's response
 * when the check fails. Each set of drill rows is returned together with two summaries, one by
 * counterparty and one by user, built by a shared grouping helper.
 */
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Validations.AccountAndBonodComponent.Account;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ProfitReports;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;

namespace IxdaLor.ERP.Application.Business
{
    public class ProfitReportBusiness : Business
    {
        /// <summary>
        /// Created from the constructor's parameters; its Response holds the failure that the
        /// permission checks return.
        /// </summary>
        private readonly AccountValidation _validation;
        /// <summary>
        /// Optional, so it may be null; when it is null, no department narrowing happens anywhere
        /// in this class.
        /// </summary>
        private readonly IDepartmentFilterService? _departmentFilterService;

        public ProfitReportBusiness(ApplicationParameters parameters,
            IDepartmentFilterService? departmentFilterService = null) : base(parameters)
        {
            _validation = new AccountValidation(parameters);
            _departmentFilterService = departmentFilterService;
        }

        /// <summary>
        /// Writes the department scope into the caller's model in place, so any later use of that
        /// same model sees it. When sub-departments are included, DepartmentIds gets the descendant
        /// ids and DepartmentId keeps whatever the caller set; otherwise only DepartmentId is
        /// overwritten. A missing department id leaves the model untouched.
        /// </summary>
        private async Task ApplyDepartmentFilterAsync(FilterModel model)
        {
            // Only apply the department filter when the filter service says it should be applied.
            if (_departmentFilterService == null || !_departmentFilterService.ShouldApplyFilter())
                return;

            var deptId = _departmentFilterService.GetFilterDepartmentId();
            if (!deptId.HasValue) return;

            if (model.IncludeSubDepartments)
            {
                model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(deptId.Value);
            }
            else
            {
                model.DepartmentId = deptId.Value;
            }
        }
        public async Task<Response<ICollection<SalesInvoiceModel>>> GetProfitOfEverySalesInvoicesAsync(FilterModel model)
        {
            // Runs before the query, so the repository receives the model with the department
            // scope already set.
            await ApplyDepartmentFilterAsync(model);
            return Response.Success(await UnitOfWork.ProfitReports.GetProfitOfEverySalesInvoicesAsync(model));
        }
        public async Task<Response<SalesInvoiceGroupingModel>> GetProfitGroupingAsync(FilterModel model)
        {
            await ApplyDepartmentFilterAsync(model);
            return Response.Success(await UnitOfWork.ProfitReports.GetProfitGroupingAsync(model));
        }

        /// <summary>
        /// Passes the model through unchanged, with no department filter and no permission check,
        /// unlike GetProfitOfEverySalesInvoicesAsync.
        /// </summary>
        public async Task<Response<ICollection<SalesInvoiceModel>>> GetProfitOfEverySalesInvoicesLegacyAsync(FilterModel model)
        {
            return Response.Success(await UnitOfWork.ProfitReports.GetProfitOfEverySalesInvoicesAsync(model));
        }
        public async Task<Response<SalesInvoiceGroupingModel>> GetProfitGroupingLegacyAsync(FilterModel model)
        {
            return Response.Success(await UnitOfWork.ProfitReports.GetProfitGroupingAsync(model));
        }

        /// <summary>
        /// Uses the same pass-through pattern as the other Legacy methods, but calls the query that
        /// groups by item.
        /// </summary>
        public async Task<Response<SalesInvoiceGroupingModel>> GetProfitGroupingByItemLegacyAsync(FilterModel model)
        {
            return Response.Success(await UnitOfWork.ProfitReports.GetProfitGroupingByItemAsync(model));
        }

        // -----------------------------------------------------------------
        // Drill-down variants — each returns the detail rows behind one
        // report value, grouped both by counterparty and by user.
        // -----------------------------------------------------------------

        public async Task<Response<ProfitDrillOutputModel>> GetEarnedDiscountDrillAsync(FilterModel model)
        {
            // The permission is checked before the filter is applied, so a refused call returns
            // without touching the model.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree, false))
                return _validation.Response;

            await ApplyDepartmentFilterAsync(model);
            // This code string matches the one passed to GetAccountTreeBalanceAsync for the same
            // value in LoadProfitReportAsync; keep the two in step when changing either.
            var rows = await UnitOfWork.ProfitReports.GetDiscountDrillDetailsAsync("301", model);
            return Response.Success(BuildDrillOutput(rows));
        }

        public async Task<Response<ProfitDrillOutputModel>> GetAllowedDiscountDrillAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree, false))
                return _validation.Response;

            await ApplyDepartmentFilterAsync(model);
            var rows = await UnitOfWork.ProfitReports.GetDiscountDrillDetailsAsync("403", model);
            return Response.Success(BuildDrillOutput(rows));
        }

        public async Task<Response<ProfitDrillOutputModel>> GetWagesAndSalariesDrillAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree, false))
                return _validation.Response;

            await ApplyDepartmentFilterAsync(model);
            // Account-tree drills call a different repository query from the discount drills
            // above, though both take a code string and the model.
            var rows = await UnitOfWork.ProfitReports.GetAccountTreeDrillDetailsAsync("405", model);
            return Response.Success(BuildDrillOutput(rows));
        }

        public async Task<Response<ProfitDrillOutputModel>> GetGeneralExpensesDrillAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree, false))
                return _validation.Response;

            await ApplyDepartmentFilterAsync(model);
            var rows = await UnitOfWork.ProfitReports.GetAccountTreeDrillDetailsAsync("401", model);
            return Response.Success(BuildDrillOutput(rows));
        }

        public async Task<Response<ProfitDrillOutputModel>> GetDamagesDrillAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree, false))
                return _validation.Response;

            await ApplyDepartmentFilterAsync(model);
            // Damage drills select rows by DamageState instead of by an account code; Damage and
            // Adjustment use the same query.
            var rows = await UnitOfWork.ProfitReports.GetItemDamageDrillDetailsAsync(DamageState.Damage, model);
            return Response.Success(BuildDrillOutput(rows));
        }

        public async Task<Response<ProfitDrillOutputModel>> GetAdjustmentsDrillAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree, false))
                return _validation.Response;

            await ApplyDepartmentFilterAsync(model);
            var rows = await UnitOfWork.ProfitReports.GetItemDamageDrillDetailsAsync(DamageState.Adjustment, model);
            return Response.Success(BuildDrillOutput(rows));
        }

        /// <summary>
        /// Details is the same list that both groupings are built from, so each group total is a
        /// sum over these rows.
        /// </summary>
        private static ProfitDrillOutputModel BuildDrillOutput(List<ProfitDrillDetailModel> details)
        {
            return new ProfitDrillOutputModel
            {
                Details = details,
                GroupsByCounterparty = BuildGroups(details, d => d.CounterpartyName),
                GroupsByUser = BuildGroups(details, d => d.UserName),
            };
        }

        /// <summary>
        /// Rows with a null key all go into one shared fallback group. Each total is summed, then
        /// rounded to three decimals, and the groups are sorted by that rounded total, largest
        /// first. Quantity stays null unless at least one row in the group has a quantity; in that
        /// case missing quantities count as zero. For example, quantities 2, null and 3 give 5,
        /// while null and null give null. An empty input gives an empty list.
        /// </summary>
        private static List<ProfitDrillGroupModel> BuildGroups(
            List<ProfitDrillDetailModel> details,
            Func<ProfitDrillDetailModel, string?> keySelector)
        {
            return details
                .GroupBy(d => keySelector(d) ?? "غير محدد")
                .Select(g => new ProfitDrillGroupModel
                {
                    Name = g.Key,
                    Total = Math.Round(g.Sum(x => x.Value), 3),
                    Quantity = g.Any(x => x.Quantity.HasValue) ? g.Sum(x => x.Quantity ?? 0) : null,
                })
                .OrderByDescending(g => g.Total)
                .ToList();
        }

        /// <summary>
        /// Runs fourteen repository queries one after another on the same filtered model and
        /// collects their results into one OutputModel.
        /// </summary>
        public async Task<Response<OutputModel>> LoadProfitReportAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTree, false))
                return _validation.Response;

            await ApplyDepartmentFilterAsync(model);

            var salesProfit = await UnitOfWork.ProfitReports.GetProfitOfSalesInvoicesAsync(model);
            var shippingExpenses = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("402", model);
            var earnedDiscount = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("301", model);
            var allowedDiscount = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("403", model);
            var recoveredPurchase = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("303", model);
            var recoveredSales = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("406", model);
            var sales = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("302", model);
            var purchases = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("404", model);
            var generalExpenses = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("401", model);
            // Uses the same code as the line above, but through the StartWith query; the two
            // results go into separate fields, GeneralExpenses and AllGeneralExpenses.
            var allGeneralExpenses = await UnitOfWork.ProfitReports.GetAccountTreeBalanceStartWithAsync("401", model);
            var wagesAndSalaries = await UnitOfWork.ProfitReports.GetAccountTreeBalanceAsync("405", model);
            // Returns a pair: Item1 becomes the first inventory figure below and Item2 the last.
            var inventoryDetail = await UnitOfWork.ProfitReports.GetInventoryDetailAccountingHistoryAsync(model);
            var damages = await UnitOfWork.ProfitReports.GetItemDamagesAsync(model);
            var adjustments = await UnitOfWork.ProfitReports.GetItemAdjustmentsAsync(model);
            // Only the sales profit and the two inventory figures are rounded to three decimals
            // here; the account balances, damages and adjustments are stored exactly as the
            // repository returned them.
            var result = Response.Success(new OutputModel
            {
                SalesInvoiceProfit = Math.Round(salesProfit, 3),
                PurchaseExpenses = shippingExpenses,
                EarnedDiscount = earnedDiscount,
                AllowedDiscount = allowedDiscount,
                RecoveredPurchase = recoveredPurchase,
                RecoveredSales = recoveredSales,
                GeneralExpenses = generalExpenses,
                WagesAndSalaries = wagesAndSalaries,
                Sales = sales,
                Purchases = purchases,
                Damages = damages,
                Adjustments = adjustments,
                FirstInventoryDetailAccountingHistory = Math.Round(inventoryDetail.Item1, 3),
                LastInventoryDetailAccountingHistory = Math.Round(inventoryDetail.Item2, 3),
                AllGeneralExpenses=allGeneralExpenses
            });
            return result;
        }


    }

}
