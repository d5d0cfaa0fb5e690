/*
 * Returns the daily sales report for a filter after checking the ViewSalesInvoice permission. When
 * the optional department filter service applies, the method first writes the department scope
 * into the caller's model. It uses the same branching as the profit report's helper, then runs the
 * SalesDetails query.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business
{
    public class SalesReportBusiness : Business
    {
        private readonly SalesReportValidation _validation;
        private readonly IDepartmentFilterService? _departmentFilterService;


        public SalesReportBusiness(ApplicationParameters parameters,
            IDepartmentFilterService? departmentFilterService = null) : base(parameters)
        {
            // Unlike in the profit report, this validation is built from the current user alone.
            _validation = new SalesReportValidation(parameters.CurrentUser);
            _departmentFilterService = departmentFilterService;
        }

        public async Task<Response<IEnumerable<DailySalesReportModel>>> GetDailySalesReportAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSalesInvoice))
                return _validation.Response;

            // Follows the same rules as ProfitReportBusiness.ApplyDepartmentFilterAsync, written
            // inline here; keep the two in step if either changes.
            if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
            {
                var deptId = _departmentFilterService.GetFilterDepartmentId();
                if (deptId.HasValue)
                {
                    if (model.IncludeSubDepartments)
                        model.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(deptId.Value);
                    else
                        model.DepartmentId = deptId.Value;
                }
            }

            return Response.Success(await UnitOfWork.SalesDetails.GetDailySalesReportAsync(model));
        }
    }
}
