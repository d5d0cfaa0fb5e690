/*
 * Provides department endpoints under api/Department. Each action wraps its input in a mediator
 * query or command and returns the handler's Response as a 200 result without examining it.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartment;
using IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartments;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Department;

[Route("api/[controller]")]
public class DepartmentController : ApiController
{
    private readonly IMediator _mediator;

    public DepartmentController(IMediator mediator) { _mediator = mediator; }

    /// <summary>
    /// Lists departments as KeyValuePair items rather than the OutputModel returned by Get.
    /// KeyValuePair here is the non-generic type from the imported model or shared namespaces.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<Response<List<KeyValuePair>>>> GetAll()
        => Ok(await _mediator.Send(new GetDepartmentsQuery()));

    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Get(Guid id)
        => Ok(await _mediator.Send(new GetDepartmentQuery(id)));

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
        => Ok(await _mediator.Send(new CreateDepartmentCommand(input)));

    /// <summary>
    /// Update answers with a KeyValuePair rather than the OutputModel that Create returns, so a
    /// client reading an update receives the smaller shape.
    /// </summary>
    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<KeyValuePair>>> Update(Guid id, [FromBody] InputModel input)
        => Ok(await _mediator.Send(new UpdateDepartmentCommand(id, input)));

    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response>> Delete(Guid id)
        => Ok(await _mediator.Send(new DeleteDepartmentCommand(id)));
}
