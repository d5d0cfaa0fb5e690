using MediatR;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Item;

/// <summary>
/// Id of the item whose extended output is returned.
/// </summary>
public record GetItemRequest(Guid Id) : IRequest<Response<ExtendOutputModel>>;
