/*
 * Serves create, read, update and delete endpoints for groups under api/Group by turning each
 * request into a MediatR command or query and returning the handler's Response with status 200.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Group.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Group.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Group.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Group.Queries.GetGroup;
using IxdaLor.ERP.Application.Handlers.Group.Queries.GetGroups;
using IxdaLor.ERP.Core.Models.Group;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Group
{
    [Route("api/[controller]")]
    public class GroupController : ApiController
    {
        private readonly IMediator _mediator;

        public GroupController(IMediator mediator) => _mediator = mediator;

        /// <summary>
        /// Listing returns key-value pairs rather than the full OutputModel that the single-item
        /// Get returns.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>>> GetAll() =>
            Ok(await _mediator.Send(new GetGroupsQuery()));

        [HttpGet("{id:guid}")]
        public async Task<ActionResult<Response<OutputModel>>> Get(Guid id) =>
            Ok(await _mediator.Send(new GetGroupQuery(id)));

        [HttpPost]
        public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input) =>
            Ok(await _mediator.Send(new CreateGroupCommand(input)));

        /// <summary>
        /// The id comes from the route and the fields from the body, and both are handed to the
        /// command together, so the command always receives the route id alongside the input.
        /// </summary>
        [HttpPut("{id:guid}")]
        public async Task<ActionResult<Response<IxdaLor.ERP.Core.Shared.KeyValuePair>>> Update(
            Guid id, [FromBody] InputModel input) =>
            Ok(await _mediator.Send(new UpdateGroupCommand(id, input)));

        /// <summary>
        /// Because Ok wraps whatever the mediator returns, any failure the handler reports inside
        /// its Response reaches the client with status 200.
        /// </summary>
        [HttpDelete("{id:guid}")]
        public async Task<ActionResult<Response>> Delete(Guid id) =>
            Ok(await _mediator.Send(new DeleteGroupCommand(id)));
    }
}
