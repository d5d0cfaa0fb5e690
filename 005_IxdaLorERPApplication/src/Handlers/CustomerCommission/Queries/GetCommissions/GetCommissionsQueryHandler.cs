/*
 * Answers a commissions query by returning CommissionBusiness.IndexAsync's task unawaited. The
 * business object is constructed per request from ApplicationParameters. The request's contents
 * are not read here.
 */
using FluentValidation;
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.CustomerCommissions;
 
namespace IxdaLor.ERP.Application.Handlers.CustomerCommission.Queries.GetCommissions;

public class GetCommissionsQueryHandler : IQueryHandler<GetCommissionsQuery, PreLoadModel>
{
    private readonly ApplicationParameters _parameters;
    public GetCommissionsQueryHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public Task<Response<PreLoadModel>> Handle(GetCommissionsQuery request, CancellationToken cancellationToken)
    {
      
        return new CommissionBusiness(_parameters).IndexAsync();
         
    }
}
