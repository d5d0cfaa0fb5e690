/*
 * Handles expense requests under api/Expense by sending one mediator message per action and
 * returning the handler's Response in a 200 result. Any failure is therefore visible only in the
 * body.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Expense.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Expense.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Expense.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Expense.Queries.GetExpense;
using IxdaLor.ERP.Application.Handlers.Expense.Queries.PreloadExpenses;
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Expense;

[Route("api/[controller]")]
public class ExpenseController : ApiController
{
    private readonly IMediator _mediator;

    public ExpenseController(IMediator mediator) { _mediator = mediator; }

    /// <summary>
    /// The literal preload segment cannot be taken by the guid-constrained Get route, because
    /// preload is not a valid GUID. This action returns a sequence of expense output models.
    /// </summary>
    [HttpGet("preload")]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> Preload()
        => Ok(await _mediator.Send(new PreloadExpensesQuery()));

    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        => Ok(await _mediator.Send(new GetExpenseQuery(id)));

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        => Ok(await _mediator.Send(new CreateExpenseCommand(input)));

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] InputModel input)
        => Ok(await _mediator.Send(new UpdateExpenseCommand(id, input)));

    /// <summary>
    /// Delete returns the non-generic Response, which carries a status but no typed data.
    /// </summary>
    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
        => Ok(await _mediator.Send(new DeleteExpenseCommand(id)));
}
