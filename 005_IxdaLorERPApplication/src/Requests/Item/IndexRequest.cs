using MediatR;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Item;

/// <summary>
/// Carries no filter and shares its result type with GetItemsRequest.
/// </summary>
public record IndexRequest : IRequest<Response<Core.Models.ItemComponent.Item.PreloadModel>>;
