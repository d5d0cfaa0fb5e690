/*
 * Exposes locker records over HTTP through list, preload, single-item, create, update and delete
 * endpoints. Each action wraps its route id or JSON body in a MediatR query or command, awaits the
 * injected mediator, and returns the handler's Response inside a 200 OK result. The controller
 * keeps no state beyond the mediator reference, so the actions are independent and need no call
 * order.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Locker.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Locker.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Locker.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Locker.Queries.GetLocker;
using IxdaLor.ERP.Application.Handlers.Locker.Queries.GetLockers;
using IxdaLor.ERP.Application.Handlers.Locker.Queries.Preload;
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Locker
{
    [Route("api/[controller]")]
    public class LockerController : ApiController
    {
        private readonly IMediator _mediator;

        /// <summary>
        /// The mediator is assigned once here and kept in a readonly field that every action uses.
        /// </summary>
        public LockerController(IMediator mediator)
        {
            _mediator = mediator;
        }

        [HttpGet]
        public async Task<ActionResult<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>>> GetAll()
        {
            var response = await _mediator.Send(new GetLockersQuery());
            return Ok(response);
        }

        [HttpGet("preload")]
        public async Task<ActionResult<Response<PreloadModel>>> Preload()
        {
            var result = await _mediator.Send(new PreloadLockerQuery());
            return Ok(result);
        }

        /// <summary>
        /// The guid route constraint keeps "preload" and other non-GUID segments from matching this
        /// action, so GET api/Locker/preload reaches Preload instead.
        /// </summary>
        [HttpGet("{id:guid}")]
        public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        {
            var response = await _mediator.Send(new GetLockerQuery(id));
            return Ok(response);
        }

        [HttpPost]
        public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        {
            var response = await _mediator.Send(new CreateLockerCommand(input));
            return Ok(response);
        }

        /// <summary>
        /// Update answers with a KeyValuePair, not the OutputModel that Get and Create return.
        /// </summary>
        [HttpPut("{id:guid}")]
        public async Task<ActionResult<Response<Core.Shared.KeyValuePair>>> Update(Guid id, [FromBody] InputModel input)
        {
            var response = await _mediator.Send(new UpdateLockerCommand(id, input));
            return Ok(response);
        }

        [HttpDelete("{id:guid}")]
        public async Task<ActionResult<Response>> Delete(Guid id)
        {
            var response = await _mediator.Send(new DeleteLockerCommand(id));
            return Ok(response);
        }

    }
}
