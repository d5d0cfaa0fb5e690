/*
 * Forwards a commission exchange to CommissionBusiness.ExchangeAsync and returns its task
 * directly. Before that, the handler fills in the user on the input when none was given. A new
 * CommissionBusiness is built per call from the injected ApplicationParameters.
 */
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.CustomerCommissions;
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using OutputModel = IxdaLor.ERP.Core.Models.Voucher.OutputModel;
 
namespace IxdaLor.ERP.Application.Handlers.CustomerCommission.Commands.Exchange;

public class ExchangeCommissionsCommandHandler : ICommandHandler<ExchangeCommissionsCommand, OutputModel>
{
    #region _Section: Constructor

    private readonly ApplicationParameters _parameters;
     
    public ExchangeCommissionsCommandHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    #endregion

    public Task<Response<OutputModel>> Handle(ExchangeCommissionsCommand request, CancellationToken cancellationToken)
    {
        // Guid.Empty means no user was supplied. The request's input object is mutated in place so
        // ExchangeAsync sees the current user's id.
        if (request.Input.UserId == Guid.Empty)
        {
            request.Input.UserId = _parameters.CurrentUser.Id; 
        }

        return  new CommissionBusiness(_parameters).ExchangeAsync(request.Input);
          
    }
}
