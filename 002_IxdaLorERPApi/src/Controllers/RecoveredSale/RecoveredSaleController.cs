/*
 * Exposes recovered sales over HTTP: two list actions, preload data, a read shaped for editing,
 * creation and update. GetAll and Filter bind the same FilterModel from the query string but send
 * different queries. They answer at api/RecoveredSale and at api/RecoveredSale/filter. Every
 * action awaits one MediatR request and returns the handler's Response in Ok.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Create;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Update;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.GetForEdit;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.GetRecoveredSales;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.Preload;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.RecoveredSale;

[Route("api/[controller]")]
public class RecoveredSaleController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;
    #region GetAll
    [HttpGet]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll([FromQuery] FilterModel filter)
    {
        // Results are typed as IEnumerable here, whereas the recovered-purchase lists use
        // ICollection.
        var response = await _mediator.Send(new GetRecoveredSalesQuery(filter));

        return Ok(response);
    }
    #endregion GetAll

    [HttpGet("filter")]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> Filter([FromQuery] FilterModel filter)
    {
        // The same FilterModel as GetAll goes to FilterRecoveredSalesQuery, so only the handler
        // differs between the two routes.
        var response = await _mediator.Send(new FilterRecoveredSalesQuery(filter));

        return Ok(response);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var response = await _mediator.Send(new PreloadRecoveredSaleQuery());

        return Ok(response);
    }

    /// <summary>
    /// {id:guid} keeps preload and filter from being read as ids, and a malformed id gets 404 from
    /// routing.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputEditModel>>> GetForEdit(Guid id)
    {
        var response = await _mediator.Send(new GetRecoveredSaleForEditQuery(id));

        return Ok(response);
    }

    /// <summary>
    /// Answers the number the next return takes in the Response's model.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult<Response<int>>> Create([FromBody] InputModel input)
    {
        // The body binds to the sale-return InputModel. Because its Response is typed with int, a
        // caller reads a number rather than an id from the result.
        var response = await _mediator.Send(new CreateRecoveredSaleCommand(input));

        return Ok(response);
    }

    /// <summary>
    /// The return's id travels inside the EditModel, as the command takes it.
    /// </summary>
    [HttpPut]
    public async Task<ActionResult<Response<string>>> Update([FromBody] EditModel input)
    {
        // The route has no id segment, so this action only matches PUT api/RecoveredSale with a
        // body. The Response's model is a string.
        var response = await _mediator.Send(new UpdateRecoveredSaleCommand(input));

        return Ok(response);
    }
}
