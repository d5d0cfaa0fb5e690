/*
 * Deletes a payment method by id once the current user holds the delete permission, handing the
 * work to PaymentMethodBusiness.DeleteAsync. It returns a non-generic Response, so a success
 * carries no data.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Delete;

public class DeletePaymentMethodCommandHandler : ICommandHandler<DeletePaymentMethodCommand>
{
	private readonly ApplicationParameters _parameters;

	public DeletePaymentMethodCommandHandler(ApplicationParameters parameters)
	{
		_parameters = parameters;
	}

	public async Task<Response> Handle(DeletePaymentMethodCommand request,
		CancellationToken cancellationToken)
	{
		// The check runs before the business object is built, so a forbidden call never reaches
		// DeleteAsync.
		if (!_parameters.CurrentUser.HasPermission(EnumPermission.DeletePaymentMethod))
		{
			return Response.Fail(ResponseState.Forbidden);
		}

		var business = new PaymentMethodBusiness(_parameters);
		return await business.DeleteAsync(request.Id);
	}
}
