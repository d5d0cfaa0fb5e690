/*
 * Handles transfers between branches under api/InterBranchTransfer: preload returns starting data,
 * target-accounts lists the accounts of a chosen target department, and POST creates a transfer
 * and returns its Guid, with every step dispatched through MediatR.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.InterBranchTransfer.Commands.Create;
using IxdaLor.ERP.Application.Handlers.InterBranchTransfer.Queries.Preload;
using IxdaLor.ERP.Application.Handlers.InterBranchTransfer.Queries.TargetAccounts;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.InterBranchTransfer
{
    [Route("api/[controller]")]
    public class InterBranchTransferController : ApiController
    {
        private readonly IMediator _mediator;

        public InterBranchTransferController(IMediator mediator) => _mediator = mediator;

        [HttpGet("preload")]
        public async Task<ActionResult<Response<InterBranchPreLoadModel>>> Preload() =>
            Ok(await _mediator.Send(new PreloadInterBranchQuery()));

        /// <summary>
        /// The guid route constraint turns away non-GUID department ids before the query is built.
        /// </summary>
        [HttpGet("target-accounts/{targetDepartmentId:guid}")]
        public async Task<ActionResult<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>>> TargetAccounts(
            Guid targetDepartmentId) =>
            Ok(await _mediator.Send(new GetTargetDepartmentAccountsQuery(targetDepartmentId)));

        /// <summary>
        /// The body model goes into the command unchanged.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult<Response<Guid>>> Create(
            [FromBody] InterBranchTransferInputModel input) =>
            Ok(await _mediator.Send(new CreateInterBranchTransferCommand(input)));
    }
}
