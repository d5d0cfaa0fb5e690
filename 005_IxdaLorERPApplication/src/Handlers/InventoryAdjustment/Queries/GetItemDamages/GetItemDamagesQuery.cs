/*
 * Returns the item damage records that match a caller-supplied filter, as a list of output models.
 * The handler checks that the current user may view inventory adjustments. If not, it returns an
 * Unauthorized failure with the no-permission message and never touches the repository. Otherwise
 * it passes the filter and a projection to the item damage repository's search and wraps the
 * results in a new list.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.GetItemDamages
{
    /// <summary>
    /// The filter travels unchanged to the repository search.
    /// </summary>
    public record GetItemDamagesQuery(FilterModel Filter) : IQuery<ICollection<OutputModel>>;

    public class GetItemDamagesQueryHandler : IQueryHandler<GetItemDamagesQuery, ICollection<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetItemDamagesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<ICollection<OutputModel>>> Handle(GetItemDamagesQuery request, CancellationToken cancellationToken)
        {
            // The permission check comes first so a user without the right gets no data at all.
            if (!_currentUser.HasPermission(EnumPermission.ViewInventoryAdjustment ))
                return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
            // The search results are enumerated with ToList and then copied into a List, so the
            // response holds a materialized collection rather than a lazy sequence.
            return Response.Success<ICollection<OutputModel>>(new List<OutputModel>((await _unitOfWork.ItemDamages.SearchAsync(request.Filter, Core.Extensions.ItemDamages.AsItemDamage.Model)).ToList()));
        }
    }
}
