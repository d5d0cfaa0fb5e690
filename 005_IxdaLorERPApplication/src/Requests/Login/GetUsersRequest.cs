/*
 * Parameterless MediatR request, answered with a Response holding a sequence of KeyValuePair
 * items.
 */
using MediatR;

using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Login;
public record GetUsersRequest : IRequest<Response<IEnumerable<KeyValuePair>>>;
