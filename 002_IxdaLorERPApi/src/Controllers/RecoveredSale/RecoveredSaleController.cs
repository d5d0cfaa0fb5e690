using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.GetRecoveredSales;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.RecoveredSale;

/// <summary>
/// Every action wraps the handler's Response in 200 OK, so callers read success or failure from the
/// Response body, not the status code.
/// </summary>
[Route("api/[controller]")]
public class RecoveredSaleController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;
    #region GetAll
    /// <summary>
    /// The filter is bound from the query string, so a GET with no parameters still reaches the
    /// handler with a default FilterModel.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll([FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new GetRecoveredSalesQuery(filter));

        return Ok(response);
    }
    #endregion GetAll
}
