using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Create;
using IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Update;
using IxdaLor.ERP.Application.Handlers.PaymentMethods.Queries.Get;
using IxdaLor.ERP.Application.Handlers.PaymentMethods.Queries.Index;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.PaymentMethod;

/// <summary>
/// Payment methods at "api/PaymentMethod"; each action sends one MediatR request and wraps its Response in 200 OK.
/// </summary>
[Route("api/[controller]")]
public class PaymentMethodController(IMediator mediator) : ApiController
{
    /// <summary>
    /// The payment methods with the banks to choose from.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<Response<PreloadModel>>> Index()
        => Ok(await mediator.Send(new IndexPaymentMethodsQuery()));

    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        => Ok(await mediator.Send(new GetPaymentMethodQuery(id)));

    /// <summary>
    /// The bank the payment method belongs to comes from the query, its values from the body.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromQuery] Guid bankId, [FromBody] InputModel input)
        => Ok(await mediator.Send(new CreatePaymentMethodCommand(bankId, input)));

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromQuery] Guid bankId, [FromBody] InputModel input)
        => Ok(await mediator.Send(new UpdatePaymentMethodCommand(id, bankId, input)));

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
        => Ok(await mediator.Send(new DeletePaymentMethodCommand(id)));
}
