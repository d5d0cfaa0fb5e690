/*
 * Exposes market records over HTTP by turning each request into a MediatR query or command and
 * returning the handler's Response inside a 200 OK result. The mediator comes in through the
 * primary constructor and is used as a captured parameter, with no declared field. Listing and
 * filtering both bind a FilterModel from the query string and return a paginated page of
 * OutputModel items. Single-item reads and writes return the richer ExtendOutputModel.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Market.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Market.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Market.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Market.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.Market.Queries.GetMarket;
using IxdaLor.ERP.Application.Handlers.Market.Queries.GetMarkets;
using IxdaLor.ERP.Application.Handlers.Market.Queries.Preload;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Market
{
    [Route("api/[controller]")]
    public class MarketController(IMediator mediator) : ApiController
    {
        [HttpGet]
        public async Task<ActionResult<Response<PaginationModel<OutputModel>>>> GetAll([FromQuery] FilterModel filter)
        {
            return Ok(await mediator.Send(new GetMarketsQuery(filter)));
        }

        /// <summary>
        /// Filter has the same binding and result type as GetAll. The two differ only in the query
        /// dispatched: FilterMarketQuery here, GetMarketsQuery there.
        /// </summary>
        [HttpGet("filter")]
        public async Task<ActionResult<Response<PaginationModel<OutputModel>>>> Filter([FromQuery] FilterModel filter)
        {
            return Ok(await mediator.Send(new FilterMarketQuery(filter)));
        }

        [HttpGet("{id:guid}")]
        public async Task<ActionResult<Response<ExtendOutputModel>>> Get(Guid id)
        {
            return Ok(await mediator.Send(new GetMarketQuery(id)));
        }

        [HttpPost]
        public async Task<ActionResult<Response<ExtendOutputModel>>> Create([FromBody] InputModel input)
        {
            return Ok(await mediator.Send(new CreateMarketCommand(input)));
        }

        /// <summary>
        /// The id from the route and the model from the body are passed to UpdateMarketCommand as
        /// separate arguments.
        /// </summary>
        [HttpPut("{id:guid}")]
        public async Task<ActionResult<Response<ExtendOutputModel>>> Update(Guid id, [FromBody] InputModel input)
        {
            return Ok(await mediator.Send(new UpdateMarketCommand(id, input)));
        }

        [HttpDelete("{id:guid}")]
        public async Task<ActionResult<Response>> Delete(Guid id)
        {
            return Ok(await mediator.Send(new DeleteMarketCommand(id)));
        }

        /// <summary>
        /// The declared result type is the PreLoadModel from the Marketers model namespace.
        /// </summary>
        [HttpGet("preload")]
        public async Task<ActionResult<Response<IxdaLor.ERP.Core.Models.Marketers.PreLoadModel>>> Preload()
        {
            return Ok(await mediator.Send(new PreloadMarketQuery()));
        }
    }
}
