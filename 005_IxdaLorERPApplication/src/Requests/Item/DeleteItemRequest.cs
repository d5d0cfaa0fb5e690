/*
 * MediatR request carrying one item Guid and answered with a Response of byte[].
 */
using MediatR;

using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Item;

public record DeleteItemRequest(Guid Id) : IRequest<Response<byte[]>>;
