using MediatR;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Item;

/// <summary>
/// Id names the item to change; Input carries the edited values.
/// </summary>
public record UpdateItemRequest(Guid Id, Core.Models.ItemComponent.Item.EditModel Input) : IRequest<Response<ExtendOutputModel>>;
