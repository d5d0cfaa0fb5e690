/*
 * Creates a payment method under a bank. It checks the add permission on the current user held in
 * ApplicationParameters, then hands the bank id and input to a new PaymentMethodBusiness and
 * returns its result unchanged.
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

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Create;

public class CreatePaymentMethodCommandHandler : ICommandHandler<CreatePaymentMethodCommand, OutputModel>
{

	private readonly ApplicationParameters _parameters;


	public CreatePaymentMethodCommandHandler(ApplicationParameters parameters)
	{
		_parameters = parameters;
	}


	public async Task<Response<OutputModel>> Handle(CreatePaymentMethodCommand request,
		CancellationToken cancellationToken)
	{
		if (!_parameters.CurrentUser.HasPermission(EnumPermission.AddPaymentMethod))
		{
			return Response.Fail(ResponseState.Forbidden);
		}

		// The handler adds nothing after the permission check; the Response from CreateAsync is
		// passed through as is.
		var business = new PaymentMethodBusiness(_parameters);
		return await business.CreateAsync(request.BankId, request.Input);
	}
}
