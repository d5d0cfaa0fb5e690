/*
 * Serves three accounting reports, trial balance, income statement and balance sheet. Each is
 * built by sending a MediatR query made from the same three query-string values and returning the
 * mediator's Response in a 200 OK. The endpoints differ only in route and query type, and no
 * figures are computed here.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.BalanceSheet;
using IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.IncomeStatement;
using IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.TrialBalance;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.AccountingReport;

[Route("api/[controller]")]
public class AccountingReportController : ApiController
{
    private readonly IMediator _mediator;

    public AccountingReportController(IMediator mediator)
    {
        _mediator = mediator;
    }

    /// <summary>
    /// When a value is omitted, departmentId binds as null and both flags as false; for example
    /// "?crossBranches=true" sends (null, false, true).
    /// </summary>
    [HttpGet("trial-balance")]
    public async Task<ActionResult<Response<IEnumerable<TrialBalanceModel>>>> TrialBalance(
        [FromQuery] Guid? departmentId,
        [FromQuery] bool excludeInternal = false,
        [FromQuery] bool crossBranches = false)
    {
        var result = await _mediator.Send(new GetTrialBalanceQuery(departmentId, excludeInternal, crossBranches));
        return Ok(result);
    }

    /// <summary>
    /// Unlike the other two reports, the declared result here is a List rather than an IEnumerable
    /// of rows.
    /// </summary>
    [HttpGet("income-statement")]
    public async Task<ActionResult<Response<List<TrialBalanceModel>>>> IncomeStatement(
        [FromQuery] Guid? departmentId,
        [FromQuery] bool excludeInternal = false,
        [FromQuery] bool crossBranches = false)
    {
        var result = await _mediator.Send(new GetIncomeStatementQuery(departmentId, excludeInternal, crossBranches));
        return Ok(result);
    }

    [HttpGet("balance-sheet")]
    public async Task<ActionResult<Response<IEnumerable<TrialBalanceModel>>>> BalanceSheet(
        [FromQuery] Guid? departmentId,
        [FromQuery] bool excludeInternal = false,
        [FromQuery] bool crossBranches = false)
    {
        var result = await _mediator.Send(new GetBalanceSheetQuery(departmentId, excludeInternal, crossBranches));
        return Ok(result);
    }
}
