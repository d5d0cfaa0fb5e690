/*
 * MediatR request carrying only a session Guid and answered with a login OutputModel.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Login;

public record LoginBySessionIdRequest(Guid SessionId) : IRequest<Response<OutputModel>>;
