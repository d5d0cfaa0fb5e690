/*
 * Routes inventory adjustment requests under api/InventoryAdjustment to MediatR. It covers two
 * create variants, an expiration-date update, listing item damages and their details, a paged V3
 * search, preload data, and lookups of inventory details, lockers and inventories. Each action
 * binds its input from the body, route or query string, wraps it in a request object and returns
 * the handler's Response with status 200.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Commands.Create;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Commands.CreateV2;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Commands.UpdateExpirationDate;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.FilterInventories;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.FilterLockers;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.GetInventoryDetails;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.GetItemDamageDetails;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.GetItemDamages;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.Preload;
using IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.SearchV3;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models;

namespace IxdaLor.ERP.Api.Controllers.InventoryAdjustment
{
    [Route("api/[controller]")]
    public class InventoryAdjustmentController : ApiController
    {
        private readonly IMediator _mediator;

        public InventoryAdjustmentController(IMediator mediator) => _mediator = mediator;

        /// <summary>
        /// Create and CreateV2 take different ItemDamages input models and map to separate
        /// commands. Both reply with a non-generic Response that has no payload type.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult<Response>> Create(
            [FromBody] IxdaLor.ERP.Core.Models.ItemDamages.InputModel input) =>
            Ok(await _mediator.Send(new CreateInventoryAdjustmentCommand(input)));

        [HttpPost("v2")]
        public async Task<ActionResult<Response>> CreateV2(
            [FromBody] IxdaLor.ERP.Core.Models.ItemDamages.InputModelV2 input) =>
            Ok(await _mediator.Send(new CreateInventoryAdjustmentV2Command(input)));

        /// <summary>
        /// Both values come from the query string, not a body, and an omitted ExpirationDate binds
        /// to null and is passed to the command as null.
        /// </summary>
        [HttpPut("expiration-date")]
        public async Task<ActionResult<Response>> UpdateExpirationDate(
            [FromQuery] Guid InventoryDetailId,
            [FromQuery] DateTime? ExpirationDate) =>
            Ok(await _mediator.Send(new UpdateExpirationDateCommand(InventoryDetailId, ExpirationDate)));

        /// <summary>
        /// The whole FilterModel is bound from query-string keys that match its properties.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<Response<ICollection<IxdaLor.ERP.Core.Models.ItemDamages.OutputModel>>>> GetAll(
            [FromQuery] IxdaLor.ERP.Core.Models.ItemDamages.FilterModel filter) =>
            Ok(await _mediator.Send(new GetItemDamagesQuery(filter)));

        /// <summary>
        /// The id is passed to the item-damage detail query. The guid constraint and the /details
        /// suffix keep this route apart from the literal routes that follow.
        /// </summary>
        [HttpGet("{id:guid}/details")]
        public async Task<ActionResult<Response<IEnumerable<IxdaLor.ERP.Core.Models.ItemDamageDetils.OutputModel>>>> GetDetails(
            Guid id) =>
            Ok(await _mediator.Send(new GetItemDamageDetailsQuery(id)));

        /// <summary>
        /// Results come back wrapped in a PaginationModel, and the filter is bound from the query
        /// string.
        /// </summary>
        [HttpGet("search-v3")]
        public async Task<ActionResult<Response<PaginationModel<CustomAdjustmentModelV3>>>> SearchV3(
            [FromQuery] FilterModelV3 filter) =>
            Ok(await _mediator.Send(new SearchV3Query(filter)));

        [HttpGet("preload")]
        public async Task<ActionResult<Response<IxdaLor.ERP.Core.Models.ItemDamages.PreloadModel>>> Preload() =>
            Ok(await _mediator.Send(new PreloadInventoryAdjustmentQuery()));

        /// <summary>
        /// Both ids are optional and are forwarded as null when absent, while Number is a plain int
        /// that cannot be null. All three go to the query in that order.
        /// </summary>
        [HttpGet("inventory-details")]
        public async Task<ActionResult<Response<IEnumerable<CustomDamageModelV3>>>> GetInventoryDetails(
            [FromQuery] Guid? LockerId,
            [FromQuery] Guid? InventoryId,
            [FromQuery] int Number) =>
            Ok(await _mediator.Send(new GetInventoryDetailsByInventoryQuery(LockerId, InventoryId, Number)));

        /// <summary>
        /// Name may be omitted, and null is then forwarded to the query. FilterInventories below
        /// follows the same pattern for inventories.
        /// </summary>
        [HttpGet("filter-lockers")]
        public async Task<ActionResult<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>>> FilterLockers(
            [FromQuery] string? Name) =>
            Ok(await _mediator.Send(new FilterLockersQuery(Name)));

        [HttpGet("filter-inventories")]
        public async Task<ActionResult<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>>> FilterInventories(
            [FromQuery] string? Name) =>
            Ok(await _mediator.Send(new FilterInventoriesQuery(Name)));
    }
}
