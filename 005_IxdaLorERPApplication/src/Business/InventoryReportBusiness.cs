/*
 * Reports items that a given main inventory lacks but other inventories hold, behind a permission
 * check. Validation runs first and its stored response is returned on failure. When an injected
 * department filter service says to filter and supplies a department id, that department's
 * descendant ids go to the repository query; otherwise the query gets null.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Validations.Inventory;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business
{
    public class InventoryReportBusiness : Business
    {
        private readonly InventoryValidation _validation;
        /// <summary>
        /// Optional, so when it is null no department ids are computed.
        /// </summary>
        private readonly IDepartmentFilterService? _departmentFilterService;

        public InventoryReportBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null) : base(parameters)
        {
            _validation = new InventoryValidation(parameters);
            _departmentFilterService = departmentFilterService;
        }

        public async Task<Response<IEnumerable<DailySalesReportModel>>> GetItemsThatNotAvailableInMainInventoryAndAvailableInOther(Guid mainInventoryId)
        {
            // Failing the ViewItem check stops the method before any data access.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem, false))
            {
                return (Response<IEnumerable<DailySalesReportModel>>)_validation.Response;
            }

            // Get filtered department IDs if filtering is applied
            IReadOnlyCollection<Guid>? departmentIds = null;
            if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
            {
                var filterDeptId = _departmentFilterService.GetFilterDepartmentId();
                // If filtering applies but no id is returned, departmentIds stays null.
                if (filterDeptId.HasValue)
                {
                    departmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(filterDeptId.Value);
                }
            }

            var response = await UnitOfWork.InventoryDetails.GetItemsThatNotAvailableInMainInventoryAndAvailableInOther(mainInventoryId, departmentIds);

            return Response.Success<IEnumerable<DailySalesReportModel>>(response);
        }
    }
}
