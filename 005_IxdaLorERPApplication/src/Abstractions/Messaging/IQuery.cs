using IxdaLor.ERP.Core.Shared;
using MediatR;

namespace IxdaLor.ERP.Application.Abstractions.Messaging
{
    /// <summary>
    /// A read that returns a Response carrying a model.
    /// </summary>
    public interface IQuery<TResponse> : IRequest<Response<TResponse>>
    {
    }

    public interface IQueryHandler<TQuery, TResponse> : IRequestHandler<TQuery, Response<TResponse>>
        where TQuery : IQuery<TResponse>
    {
    }
}
