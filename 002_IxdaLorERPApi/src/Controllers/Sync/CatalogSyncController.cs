/*
 * Serves read-only catalogue synchronisation data under api/CatalogSync: a paged catalogue
 * listing, stock changes, and items looked up by id. Every action forwards the request's
 * cancellation token to its MediatR handler, so a client that disconnects stops the work. All
 * actions share the rate-limiting policy named on the class.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;
using IxdaLor.ERP.Application.Handlers.Sync.Queries.GetCatalogItemsByIds;
using IxdaLor.ERP.Application.Handlers.Sync.Queries.GetCatalogSync;
using IxdaLor.ERP.Application.Handlers.Sync.Queries.GetStockDelta;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Sync;

[Route("api/[controller]")]
[ApiExplorerSettings(GroupName = "tajir-v1.0")]
[EnableRateLimiting("sync")]
public class CatalogSyncController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;

    [HttpGet]
    public async Task<ActionResult<Response<PaginationModel<CatalogSyncItemModel>>>> Get(
        [FromQuery] CatalogSyncFilterModel filter,
        CancellationToken cancellationToken)
    {
        var response = await _mediator.Send(new GetCatalogSyncQuery(filter), cancellationToken);
        return Ok(response);
    }

    [HttpGet("stock-delta")]
    public async Task<ActionResult<Response<StockDeltaResultModel>>> StockDelta(
        [FromQuery] StockDeltaFilterModel filter,
        CancellationToken cancellationToken)
    {
        var response = await _mediator.Send(new GetStockDeltaQuery(filter), cancellationToken);
        return Ok(response);
    }

    [HttpGet("items")]
    public async Task<ActionResult<Response<List<CatalogSyncItemModel>>>> Items(
        [FromQuery] Guid[] ids,
        CancellationToken cancellationToken)
    {
        // Repeated query keys bind into the array; for example ?ids=A&ids=B yields two GUIDs. A
        // null binding is replaced by an empty array, so the query always receives a collection.
        var response = await _mediator.Send(new GetCatalogItemsByIdsQuery(ids ?? []), cancellationToken);
        return Ok(response);
    }
}
