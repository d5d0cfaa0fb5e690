/*
 * Exposes fiscal-year listing, lookup, creation and closing under api/FiscalYear; each action
 * turns its route or body input into a MediatR request, sends it through the injected mediator,
 * and returns the handler's Response wrapped in a 200 result.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.FiscalYears.Commands.Create;
using IxdaLor.ERP.Application.Handlers.FiscalYears.Commands.Close;
using IxdaLor.ERP.Application.Handlers.FiscalYears.Queries.GetFiscalYears;
using IxdaLor.ERP.Application.Handlers.FiscalYears.Queries.GetFiscalYear;
using IxdaLor.ERP.Core.Models.FiscalYears;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.FiscalYears
{
    [Route("api/[controller]")]
    public class FiscalYearController : ApiController
    {
        private readonly IMediator _mediator;

        public FiscalYearController(IMediator mediator) => _mediator = mediator;

        [HttpGet]
        public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll() =>
            Ok(await _mediator.Send(new GetFiscalYearsQuery()));

        /// <summary>
        /// The guid constraint means a non-GUID id does not match this route, so it never reaches
        /// the query.
        /// </summary>
        [HttpGet("{id:guid}")]
        public async Task<ActionResult<Response<OutputModel>>> Get(Guid id) =>
            Ok(await _mediator.Send(new GetFiscalYearQuery(id)));

        [HttpPost]
        public async Task<ActionResult<Response<IxdaLor.ERP.Core.Shared.KeyValuePair>>> Create([FromBody] CreateFiscalYearCommand command) =>
            Ok(await _mediator.Send(command));

        /// <summary>
        /// Closing is a POST with no body, and only the route id goes into the command.
        /// </summary>
        [HttpPost("{id:guid}/close")]
        public async Task<ActionResult<Response>> Close(Guid id) =>
            Ok(await _mediator.Send(new CloseFiscalYearCommand(id)));
    }
}
