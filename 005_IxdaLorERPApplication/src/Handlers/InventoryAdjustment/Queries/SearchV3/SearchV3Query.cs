/*
 * Runs the paged version-three search over inventory detail records for adjustment screens. The
 * handler checks that the current user may view inventory adjustments. If not, it returns an
 * Unauthorized failure with the no-permission message. Otherwise it hands the filter to the
 * inventory details repository and returns that pagination model unchanged.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models;
using System.Threading;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.SearchV3
{
    /// <summary>
    /// Paging and filtering rules are all in this filter model and are applied by the repository.
    /// </summary>
    public record SearchV3Query(FilterModelV3 Filter) : IQuery<PaginationModel<CustomAdjustmentModelV3>>;

    public class SearchV3QueryHandler : IQueryHandler<SearchV3Query,PaginationModel<CustomAdjustmentModelV3>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        public SearchV3QueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }
        public  async Task<Response<PaginationModel<CustomAdjustmentModelV3>>> Handle(SearchV3Query request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewInventoryAdjustment))
                return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
            // The repository's pagination result is returned exactly as it comes back, with no
            // reshaping.
            return Response.Success(await _unitOfWork.InventoryDetails.SearchV3Async(request.Filter));
        }
    }
}
