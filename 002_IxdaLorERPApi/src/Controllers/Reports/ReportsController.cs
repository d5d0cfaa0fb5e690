/*
 * Turns each financial report query into a PDF download. Each endpoint sends a MediatR query. If
 * the response is invalid or has no model, it returns that response as JSON. Otherwise a static
 * builder turns the model into a DataTable, and the injected IReportPdfRenderer renders it under a
 * template name. The result goes back as a file. ItemMovement is the one endpoint that changes its
 * input before the query: it fills in a page size.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using IxdaLor.ERP.Api.Services.Reporting;
using IxdaLor.ERP.Api.Services.Reporting.Builders;
using IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccountLedger;
using IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.BalanceSheet;
using IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.IncomeStatement;
using IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.TrialBalance;
using IxdaLor.ERP.Application.Handlers.ItemMovements.Queries.Search;
using IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplierLedger;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;

namespace IxdaLor.ERP.Api.Controllers.Reports
{
    /// <summary>
    /// Prints (PDF) for the financial report set. These endpoints only render; the report tables
    /// are built by the builders.
    /// </summary>
    [Route("api/[controller]")]
    public class ReportsController : ApiController
    {
        /// <summary>
        /// Both dependencies come through the constructor and are only read afterwards; the
        /// controller keeps no per-request state of its own.
        /// </summary>
        private readonly IMediator _mediator;
        private readonly IReportPdfRenderer _renderer;

        // Page size used when the caller gives none, so the report covers the whole result.
        private const int DefaultReportPageSize = 1000;

        public ReportsController(IMediator mediator, IReportPdfRenderer renderer)
        {
            _mediator = mediator;
            _renderer = renderer;
        }

        /// <summary>
        /// The three query-string filters go unchanged into the query; when the booleans are
        /// omitted they bind to false.
        /// </summary>
        [HttpGet("accounting/trial-balance")]
        public async Task<IActionResult> TrialBalance([FromQuery] Guid? departmentId,
            [FromQuery] bool excludeInternal = false, [FromQuery] bool crossBranches = false)
        {
            var response = await _mediator.Send(new GetTrialBalanceQuery(departmentId, excludeInternal, crossBranches));
            // A failed or empty result is not turned into an error status. The client gets 200
            // with the Response object as JSON instead of a PDF, so callers must check the content
            // type.
            if (!response.IsValid || response.Model == null) return Ok(response);

            // The first argument picks the template the renderer uses. Each endpoint pairs its own
            // template name with the table from the matching builder method.
            var pdf = _renderer.RenderPdf("AccountingReport", AccountingReportTableBuilder.TrialBalance(response.Model));
            // File sends the bytes as an attachment, with the given name as the download file
            // name.
            return File(pdf, "application/pdf", "ميزان_المراجعة.pdf");
        }

        [HttpGet("accounting/income-statement")]
        public async Task<IActionResult> IncomeStatement([FromQuery] Guid? departmentId,
            [FromQuery] bool excludeInternal = false, [FromQuery] bool crossBranches = false)
        {
            var response = await _mediator.Send(new GetIncomeStatementQuery(departmentId, excludeInternal, crossBranches));
            if (!response.IsValid || response.Model == null) return Ok(response);

            var pdf = _renderer.RenderPdf("IncomeStatementReport", AccountingReportTableBuilder.IncomeStatement(response.Model));
            return File(pdf, "application/pdf", "قائمة_الدخل.pdf");
        }

        [HttpGet("accounting/balance-sheet")]
        public async Task<IActionResult> BalanceSheet([FromQuery] Guid? departmentId,
            [FromQuery] bool excludeInternal = false, [FromQuery] bool crossBranches = false)
        {
            var response = await _mediator.Send(new GetBalanceSheetQuery(departmentId, excludeInternal, crossBranches));
            if (!response.IsValid || response.Model == null) return Ok(response);

            // Unlike the other two accounting reports, the model is copied into a List before the
            // builder gets it.
            var pdf = _renderer.RenderPdf("BalanceSheetsReport", AccountingReportTableBuilder.BalanceSheet(response.Model.ToList()));
            return File(pdf, "application/pdf", "الميزانية_العمومية.pdf");
        }

        /// <summary>
        /// The guid route constraint means a non-GUID segment does not match this action. startDate
        /// and endDate are non-nullable, so an omitted value binds to default(DateTime), not a
        /// request error.
        /// </summary>
        [HttpGet("accounts/{id:guid}/ledger")]
        public async Task<IActionResult> AccountLedger(Guid id, [FromQuery] DateTime startDate, [FromQuery] DateTime endDate, [FromQuery] Guid? departmentId)
        {
            var response = await _mediator.Send(new GetAccountLedgerQuery(id, startDate, endDate, departmentId));
            if (!response.IsValid || response.Model == null) return Ok(response);

            var pdf = _renderer.RenderPdf("AccountDetailReport", AccountLedgerTableBuilder.AccountLedger(response.Model));
            return File(pdf, "application/pdf", "كشف_حساب.pdf");
        }

        [HttpGet("suppliers/{id:guid}/ledger")]
        public async Task<IActionResult> SupplierLedger(Guid id, [FromQuery] DateTime startDate, [FromQuery] DateTime endDate)
        {
            var response = await _mediator.Send(new GetSupplierLedgerQuery(id, startDate, endDate));
            if (!response.IsValid || response.Model == null) return Ok(response);

            // The builder takes the requested range along with the rows.
            DataTable table = SupplierLedgerTableBuilder.SupplierLedger(response.Model, startDate, endDate);
            byte[] pdf = _renderer.RenderPdf("SupplierReportReport", table);
            return File(pdf, "application/pdf", "كشف_حساب_مورد.pdf");
        }

        /// <summary>
        /// FilterModel here is the item-movement filter bound from the query string. This endpoint
        /// mutates it before sending the query.
        /// </summary>
        [HttpGet("items/movement")]
        public async Task<IActionResult> ItemMovement([FromQuery] FilterModel filter)
        {
            // See DefaultReportPageSize.
            if (filter.PageSize <= 0) filter.PageSize = DefaultReportPageSize;

            // For example, a PageSize of 0 or -5 becomes 1000. A caller's 50 stays 50, so the PDF
            // then covers only one page of results.
            var response = await _mediator.Send(new SearchItemMovementsQuery(filter));
            if (!response.IsValid || response.Model == null) return Ok(response);

            // Only Model.Data, the returned page of rows, reaches the builder. The date range
            // passed is the one the caller sent, not one derived from the rows.
            DataTable table = ItemMovementTableBuilder.ItemMovement(response.Model.Data, filter.DateFrom, filter.DateTo);
            byte[] pdf = _renderer.RenderPdf("ItemMovementReport", table);
            return File(pdf, "application/pdf", "حركة_صنف.pdf");
        }
    }
}
