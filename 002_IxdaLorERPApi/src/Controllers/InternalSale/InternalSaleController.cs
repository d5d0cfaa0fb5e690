using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.InternalSale.Commands.Create;
using IxdaLor.ERP.Core.Models.InternalSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.InternalSale
{
    /// <summary>
    /// API controller for internal sales operations.
    /// </summary>
    [Route("api/[controller]")]
    public class InternalSaleController : ApiController
    {
        /// <summary>
        /// Set once by dependency injection in the constructor and only read afterwards.
        /// </summary>
        private readonly IMediator _mediator;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSaleController"/> class.
        /// </summary>
        /// <param name="mediator">The mediator instance.</param>
        public InternalSaleController(IMediator mediator) => _mediator = mediator;

        /// <summary>
        /// Creates a new internal sale.
        /// </summary>
        /// <param name="input">The internal sale input model.</param>
        [HttpPost]
        public async Task<ActionResult<Response<System.Collections.Generic.KeyValuePair<Guid, Guid>>>> Create(
            [FromBody] InputModel input) => 
            Ok(await _mediator.Send(new CreateInternalSaleCommand(input)));
    }
}
