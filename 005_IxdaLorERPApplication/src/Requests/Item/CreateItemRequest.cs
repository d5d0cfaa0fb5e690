/*
 * MediatR request carrying an item InputModel and answered with a Response of OutputModel.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Item;
public record CreateItemRequest(InputModel Input) : IRequest<Response<OutputModel>>;
