/*
 * Exposes account endpoints under api/[controller] by turning each HTTP request into a MediatR
 * query or command and returning whatever the handler sends back. No action inspects the handler's
 * Response, so every result goes out with status 200, including a failure carried inside it. The
 * controller holds only the injected mediator and keeps no state between calls.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Accounts.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccounts;
using IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccount;
using IxdaLor.ERP.Application.Handlers.Accounts.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Accounts.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Accounts.Commands.Disable;
using IxdaLor.ERP.Application.Handlers.Accounts.Queries.Preload;
using IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccountLedger;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Account
{
    [Route("api/[controller]")]
    public class AccountController : ApiController
    {
        private readonly IMediator _mediator;

        public AccountController(IMediator mediator)
        {
            _mediator = mediator;
        }

        /// <summary>
        /// Query-string fields bind straight onto the filter query object, which goes to its
        /// handler unchanged and comes back as a paged list of account DTOs.
        /// </summary>
        [HttpGet("filter")]
        public async Task<ActionResult<Response<Core.Models.Pagination.PagedList<AccountDto>>>> Filter([FromQuery] FilterAccountsQuery query)
        {
            var result = await _mediator.Send(query);
            return Ok(result);
        }

        [HttpGet]
        public async Task<ActionResult<Response<IEnumerable<Core.Shared.KeyValuePair>>>> GetAll([FromQuery] GetAccountsQuery query)
        {
            var result = await _mediator.Send(query);
            return Ok(result);
        }

        /// <summary>
        /// Because of the guid route constraint, a non-guid id matches no action here and never
        /// reaches the handler.
        /// </summary>
        [HttpGet("{id:guid}")]
        public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        {
            var result = await _mediator.Send(new GetAccountQuery(id));
            return Ok(result);
        }

        [HttpPost]
        public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        {
            var result = await _mediator.Send(new CreateAccountCommand(input));
            return Ok(result);
        }

        [HttpPut("{id:guid}")]
        public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] EditModel input)
        {
            var result = await _mediator.Send(new UpdateAccountCommand(id, input));
            return Ok(result);
        }

        /// <summary>
        /// An HTTP DELETE sends a disable command, so the account goes to the disable handler, not
        /// to a delete handler.
        /// </summary>
        [HttpDelete("{id:guid}")]
        public async Task<ActionResult<Response>> Delete(Guid id)
        {
            var result = await _mediator.Send(new DisableAccountCommand(id));
            return Ok(result);
        }

        [HttpGet("preload")]
        public async Task<ActionResult<Response<PreloadModel>>> Preload()
        {
            var result = await _mediator.Send(new PreloadAccountQuery());
            return Ok(result);
        }

        /// <summary>
        /// The dates and the optional department come from the query string, and a missing
        /// departmentId reaches the ledger query as null.
        /// </summary>
        [HttpGet("{id:guid}/ledger")]
        public async Task<ActionResult<Response<Core.Models.AccountingModels.AccountDetailModels.AccountLedgerModel>>> Ledger(
            Guid id,
            [FromQuery] DateTime startDate,
            [FromQuery] DateTime endDate,
            [FromQuery] Guid? departmentId)
        {
            var result = await _mediator.Send(new GetAccountLedgerQuery(id, startDate, endDate, departmentId));
            return Ok(result);
        }
    }
}
