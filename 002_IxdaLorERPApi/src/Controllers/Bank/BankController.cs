/*
 * Exposes bank records over HTTP under api/Bank, covering paged filtering, a key-value listing,
 * single fetch, create, update, delete and a preload payload. No action does any work itself: each
 * either passes a query object bound from the query string straight to the injected mediator, or
 * wraps route and body values into a new command, then awaits the handler. Whatever the handler
 * returns is always wrapped in a 200 OK, so success or failure travels only inside the returned
 * Response object, never in the HTTP status.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Bank.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Bank.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Bank.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.GetBank;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.GetBanks;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.Preload;
using IxdaLor.ERP.Core.Models.Bank;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Bank;

[Route("api/[controller]")]
public class BankController : ApiController
{
    /// <summary>
    /// Injected once per controller instance and the only dependency; every action routes through
    /// it.
    /// </summary>
    private readonly IMediator _mediator;

    public BankController(IMediator mediator)
    {
        _mediator = mediator;
    }

    /// <summary>
    /// Filter and paging criteria are bound from the query string directly onto the query object,
    /// which is sent unchanged.
    /// </summary>
    [HttpGet("filter")]
    public async Task<ActionResult<Core.Shared.Response<PagedList<BankDto>>>> Filter([FromQuery] FilterBankQuery query)
    {
        var response = await _mediator.Send(query);

        return Ok(response);
    }

    [HttpGet]
    public async Task<ActionResult<Core.Shared.Response<IEnumerable<Core.Shared.KeyValuePair>>>> GetAll([FromQuery] GetBanksQuery query)
    {
        var response = await _mediator.Send(query);

        return Ok(response);
    }

    /// <summary>
    /// The guid constraint means a path such as api/Bank/preload never matches here, so it cannot
    /// clash with the literal preload route.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Core.Shared.Response<OutputModel>>> Get(Guid id)
    {
        var response =
            await _mediator.Send(new GetBankQuery(id));

        return Ok(response);
    }

    [HttpPost]
    public async Task<ActionResult<Core.Shared.Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var response =
            await _mediator.Send(new CreateBankCommand(input));

        return Ok(response);
    }

    /// <summary>
    /// The route id and the body are combined into one command, so the handler receives both
    /// together.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Core.Shared.Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
    {
        var response =
            await _mediator.Send(new UpdateBankCommand(id, input));

        return Ok(response);
    }

    /// <summary>
    /// The declared result is the non-generic Response, so no payload is typed for a delete.
    /// </summary>
    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Core.Shared.Response>> Delete(Guid id)
    {
        var response =
            await _mediator.Send(new DeleteBankCommand(id));

        return Ok(response);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Core.Shared.Response<PreloadModel>>> Preload()
    {
        var response =
            await _mediator.Send(new PreloadBankQuery());

        return Ok(response);
    }
}
