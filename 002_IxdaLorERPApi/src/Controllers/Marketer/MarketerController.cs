/*
 * Exposes marketer records over HTTP with the same set of endpoints as the market controller.
 * Every action builds a MediatR request from the route id, the query-string filter or the JSON
 * body. It then awaits the mediator captured by the primary constructor and wraps the returned
 * Response in a 200 OK result. With the route template api/[controller], ASP.NET Core resolves the
 * base path to api/Marketer.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Marketer.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Marketer.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Marketer.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Marketer.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.Marketer.Queries.GetMarketer;
using IxdaLor.ERP.Application.Handlers.Marketer.Queries.GetMarketers;
using IxdaLor.ERP.Application.Handlers.Marketer.Queries.Preload;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Marketer
{
    [Route("api/[controller]")]
    public class MarketerController(IMediator mediator) : ApiController
    {
        /// <summary>
        /// [FromQuery] builds the FilterModel from query-string parameters, not from a request
        /// body.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<Response<PaginationModel<OutputModel>>>> GetAll([FromQuery] FilterModel filter)
        {
            return Ok(await mediator.Send(new GetMarketersQuery(filter)));
        }

        [HttpGet("filter")]
        public async Task<ActionResult<Response<PaginationModel<OutputModel>>>> Filter([FromQuery] FilterModel filter)
        {
            return Ok(await mediator.Send(new FilterMarketerQuery(filter)));
        }

        /// <summary>
        /// The guid constraint lets GET api/Marketer/preload and api/Marketer/filter reach their
        /// own actions instead of this one.
        /// </summary>
        [HttpGet("{id:guid}")]
        public async Task<ActionResult<Response<ExtendOutputModel>>> Get(Guid id)
        {
            return Ok(await mediator.Send(new GetMarketerQuery(id)));
        }

        [HttpPost]
        public async Task<ActionResult<Response<ExtendOutputModel>>> Create([FromBody] InputModel input)
        {
            return Ok(await mediator.Send(new CreateMarketerCommand(input)));
        }

        /// <summary>
        /// The route id and the body model go into one UpdateMarketerCommand as separate arguments.
        /// </summary>
        [HttpPut("{id:guid}")]
        public async Task<ActionResult<Response<ExtendOutputModel>>> Update(Guid id, [FromBody] InputModel input)
        {
            return Ok(await mediator.Send(new UpdateMarketerCommand(id, input)));
        }

        [HttpDelete("{id:guid}")]
        public async Task<ActionResult<Response>> Delete(Guid id)
        {
            return Ok(await mediator.Send(new DeleteMarketerCommand(id)));
        }

        [HttpGet("preload")]
        public async Task<ActionResult<Response<PreLoadModel>>> Preload()
        {
            return Ok(await mediator.Send(new PreloadMarketerQuery()));
        }
    }
}
