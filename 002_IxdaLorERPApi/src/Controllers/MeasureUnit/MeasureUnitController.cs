/*
 * Exposes measure units over HTTP through list, preload, single-item, create, update and delete
 * endpoints. Each action forwards a MediatR query or command to the mediator held in a readonly
 * field. It then returns the handler's Response unchanged with a 200 OK status when the handler
 * returns. The actions share nothing but that mediator, so they can be called in any order.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Create;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Update;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.GetMeasureUnit;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.GetMeasureUnits;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.Preload;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.MeasureUnit
{
    [Route("api/[controller]")]
    public class MeasureUnitController : ApiController
    {
        private readonly IMediator _mediator;

        public MeasureUnitController(IMediator mediator)
        {
            _mediator = mediator;
        }

        /// <summary>
        /// GetAll takes no filter and returns the units as a flat list of KeyValuePair entries
        /// rather than a paginated model.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>>> GetAll()
        {
            var response = await _mediator.Send(new GetMeasureUnitsQuery());
            return Ok(response);
        }

        [HttpGet("preload")]
        public async Task<ActionResult<Response<PreloadModel>>> Preload()
        {
            var result = await _mediator.Send(new PreloadMeasureUnitQuery());
            return Ok(result);
        }

        /// <summary>
        /// Only a segment that parses as a GUID matches here, so "preload" routes to Preload.
        /// </summary>
        [HttpGet("{id:guid}")]
        public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        {
            var response = await _mediator.Send(new GetMeasureUnitQuery(id));
            return Ok(response);
        }

        [HttpPost]
        public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        {
            var response = await _mediator.Send(new CreateMeasureUnitCommand(input));
            return Ok(response);
        }

        /// <summary>
        /// Update returns the same OutputModel as Get and Create.
        /// </summary>
        [HttpPut("{id:guid}")]
        public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
        {
            var response = await _mediator.Send(new UpdateMeasureUnitCommand(id, input));
            return Ok(response);
        }

        [HttpDelete("{id:guid}")]
        public async Task<ActionResult<Response>> Delete(Guid id)
        {
            var response = await _mediator.Send(new DeleteMeasureUnitCommand(id));
            return Ok(response);
        }
    }
}
