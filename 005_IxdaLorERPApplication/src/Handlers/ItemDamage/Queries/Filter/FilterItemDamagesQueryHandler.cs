/*
 * Returns the item damages that match a filter, for users holding ViewItemDamage. The permission
 * is read from the current user on the shared ApplicationParameters. The search itself is
 * delegated to a new ItemDamageBusiness, whose IndexAsync response is returned unchanged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemDamages;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ItemDamage.Queries.Filter
{
    public record FilterItemDamagesQuery(FilterModel Filter) : IQuery<ICollection<OutputModel>>;

    public class FilterItemDamagesQueryHandler : IQueryHandler<FilterItemDamagesQuery, ICollection<OutputModel>>
    {
        private readonly ApplicationParameters _parameters;
        #region Contructor...
        public FilterItemDamagesQueryHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }
        #endregion
        public async Task<Response<ICollection<OutputModel>>> Handle(FilterItemDamagesQuery request, CancellationToken cancellationToken)
        {
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewItemDamage))
            {
                // Unlike the inventory handlers, this failure carries no message, only the
                // Unauthorized state.
                return Response.Fail(ResponseState.Unauthorized);
            }
            // The business layer builds the whole response, so any failure state it sets reaches
            // the caller as is.
            return await new ItemDamageBusiness(_parameters).IndexAsync(request.Filter);
        }
    }
}
