/*
 * Exposes customer listing, creation, update and deletion under api/Customer. Each request is
 * forwarded as a mediator message, and the handler's Response is wrapped in a 200 result. Unlike
 * the currency controller, it has no GET by id.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Customer.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Customer.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Customer.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Customer.Queries.GetCustomers;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Customer;

[Route("api/[controller]")]
public class CustomerController : ApiController
{
    private readonly IMediator _mediator;

    public CustomerController(IMediator mediator) { _mediator = mediator; }

    /// <summary>
    /// Filter fields are bound from the query string rather than the body. A plain GET with no
    /// parameters still passes a FilterModel holding default values.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<Response<PreloadModel>>> GetAll([FromQuery] FilterModel filter)
        => Ok(await _mediator.Send(new GetCustomersQuery(filter)));

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        => Ok(await _mediator.Send(new CreateCustomerCommand(input)));

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
        => Ok(await _mediator.Send(new UpdateCustomerCommand(id, input)));

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
        => Ok(await _mediator.Send(new DeleteCustomerCommand(id)));
}
