using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.GetRecoveredPurchases;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.RecoveredPurchase;

/// <summary>
/// Each action returns 200 OK carrying the handler's Response; outcome and errors travel inside the
/// body.
/// </summary>
[Route("api/[controller]")]
public class RecoveredPurchaseController(IMediator mediator) : ApiController
{
    private readonly IMediator _mediator = mediator;
    #region GetAll
    [HttpGet]
    public async Task<ActionResult<Response<ICollection<OutputModel>>>> GetAll([FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new GetRecoveredPurchasesQuery(filter));

        return Ok(response);
    }
    #endregion GetAll
}
