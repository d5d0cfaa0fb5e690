/*
 * Offers a single read-only search over item movements at GET api/ItemMovement, binding the filter
 * from the query string and returning the handler's paginated result inside 200 OK.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.ItemMovements.Queries.Search;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.ItemMovement
{
    [Route("api/[controller]")]
    public class ItemMovementController : ApiController
    {
        #region Atributes

        private readonly IMediator _mediator;

        #endregion


        #region Constructor

        public ItemMovementController(IMediator mediator)
        {
            _mediator = mediator;
        }

        #endregion


        #region Methods

        [HttpGet]
        public async Task<ActionResult<Response<PaginationModel<OutputModel>>>> Search([FromQuery] FilterModel filter)
        {
            // The controller does no paging itself; the filter is passed through unchanged and the
            // page shape comes back from the handler.
            var result = await _mediator.Send(new SearchItemMovementsQuery(filter));
            return Ok(result);
        }

        #endregion
    }
}
