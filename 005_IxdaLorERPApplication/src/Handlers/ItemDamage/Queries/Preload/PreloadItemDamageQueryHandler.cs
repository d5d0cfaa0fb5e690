/*
 * Supplies the preload data for item damages. After checking ViewItemDamage on the current user
 * from ApplicationParameters, the handler creates an ItemDamageBusiness. It returns the response
 * of that object's PreloadAsync as is.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemDamages;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ItemDamage.Queries.Preload
{
    public class PreloadItemDamageQueryHandler : IQueryHandler<PreloadItemDamageQuery, PreloadModel>
    {
        private readonly ApplicationParameters _parameters;
        #region Contructor...
        public PreloadItemDamageQueryHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }
        #endregion
        public async Task<Response<PreloadModel>> Handle(PreloadItemDamageQuery request, CancellationToken cancellationToken)
        {
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewItemDamage))
            {
                // A denied request returns before the business object is created, so no preload
                // query runs.
                return Response.Fail(ResponseState.Unauthorized);
            }
            return await new ItemDamageBusiness(_parameters).PreloadAsync();
        }

    }
}
