/*
 * Maintains treasuries under api/Treasury with list, create, update and delete actions. Each
 * action passes its input to a MediatR handler and returns that handler's Response inside a 200
 * result.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Treasury.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Treasury.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Treasury.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Treasury.Queries.GetTreasuries;
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Treasury;

[Route("api/[controller]")]
public class TreasuryController(IMediator mediator) : ApiController
{
	private readonly IMediator _mediator = mediator;

	/// <summary>
	/// Takes no filter or paging and has no single-item counterpart, so clients get whatever the
	/// handler returns in one call.
	/// </summary>
	[HttpGet]
	public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll()
	{
		var response = await _mediator.Send(new GetTreasuriesQuery());
		return Ok(response);
	}

	[HttpPost]
	public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
	{
		var response = await _mediator.Send(new CreateTreasuryCommand(input));
		return Ok(response);
	}

	/// <summary>
	/// The route id travels apart from the body model, so the record updated is the one named in
	/// the URL.
	/// </summary>
	[HttpPut("{id:guid}")]
	public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
	{
		var response = await _mediator.Send(new UpdateTreasuryCommand(id, input));
		return Ok(response);
	}

	[HttpDelete("{id:guid}")]
	public async Task<ActionResult<Response>> Delete(Guid id)
	{
		var response = await _mediator.Send(new DeleteTreasuryCommand(id));
		return Ok(response);
	}
}
