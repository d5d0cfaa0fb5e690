/*
 * Edits an existing payment method. After the edit-permission check it passes the method id, bank
 * id and input model to PaymentMethodBusiness.EditAsync and returns that Response as is.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Update;

public class UpdatePaymentMethodCommandHandler : ICommandHandler<UpdatePaymentMethodCommand, OutputModel>
{

	private readonly ApplicationParameters _parameters;


	public UpdatePaymentMethodCommandHandler(ApplicationParameters parameters)
	{
		_parameters = parameters;
	}


	public async Task<Response<OutputModel>> Handle(UpdatePaymentMethodCommand request,
		CancellationToken cancellationToken)
	{
		if (!_parameters.CurrentUser.HasPermission(EnumPermission.EditPaymentMethod))
		{
			return Response.Fail(ResponseState.Forbidden);
		}

		// As in the create and delete handlers, a new business instance is built from the shared
		// ApplicationParameters on each call.
		var business = new PaymentMethodBusiness(_parameters);
		return await business.EditAsync(request.Id, request.BankId, request.Input);
	}
}
