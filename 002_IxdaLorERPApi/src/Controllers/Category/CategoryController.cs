/*
 * Serves category endpoints under api/Category by forwarding each request to the injected mediator
 * and returning its reply in a 200 OK. Queries cover a full preload, one category's edit data and
 * the direct children of a parent, while commands create, update and delete. Create accepts an
 * InputModel body but update accepts a separate EditModel, so the two operations take different
 * body shapes.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Category.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Category.Commands.Delete;
using IxdaLor.ERP.Application.Handlers.Category.Commands.Update;
using IxdaLor.ERP.Application.Handlers.Category.Queries.GetCategoriesPreload;
using IxdaLor.ERP.Application.Handlers.Category.Queries.GetCategoryPreload;
using IxdaLor.ERP.Application.Handlers.Category.Queries.GetChildCategories;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;

namespace IxdaLor.ERP.Api.Controllers.Category;

[Route("api/[controller]")]
public class CategoryController : ApiController
{
    private readonly IMediator _mediator;

    public CategoryController(IMediator mediator)
    {
        _mediator = mediator;
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreloadModel>>> Preload()
    {
        var response =
            await _mediator.Send(new GetCategoriesPreloadQuery());

        return Ok(response);
    }

    /// <summary>
    /// parentId is optional; when it is left out of the query string it binds to null, and that
    /// null goes to the handler as is, so the handler decides what a missing parent means.
    /// </summary>
    [HttpGet("children")]
    public async Task<ActionResult<Response<List<Core.Shared.KeyValuePair>>>> GetChildren([FromQuery] Guid? parentId)
    {
        var response =
            await _mediator.Send(new GetChildCategoriesQuery(parentId));

        return Ok(response);
    }

    /// <summary>
    /// Returns the same PreloadModel shape as the preload action, but for a single id; the guid
    /// constraint keeps children and preload routed to their literal actions.
    /// </summary>
    [HttpGet("{id:guid}")]
    public async Task<ActionResult<Response<PreloadModel>>> GetForEdit(Guid id)
    {
        var response =
            await _mediator.Send(new GetCategoryPreloadQuery(id));

        return Ok(response);
    }

    [HttpPost]
    public async Task<ActionResult<Response<OutputModel>>> Create([FromBody] InputModel input)
    {
        var response =
            await _mediator.Send(new CreateCategoryCommand(input));

        return Ok(response);
    }

    [HttpPut("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Update(Guid id, [FromBody] EditModel input)
    {
        var response =
            await _mediator.Send(new UpdateCategoryCommand(id, input));

        return Ok(response);
    }

    /// <summary>
    /// Only the route id is sent, yet the result is still typed as an OutputModel payload.
    /// </summary>
    [HttpDelete("{id:guid}")]
    public async Task<ActionResult<Response<OutputModel>>> Delete(Guid id)
    {
        var response =
            await _mediator.Send(new DeleteCategoryCommand(id));

        return Ok(response);
    }
}
