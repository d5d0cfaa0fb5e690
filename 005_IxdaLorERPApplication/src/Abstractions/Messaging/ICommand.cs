using IxdaLor.ERP.Core.Shared;
using MediatR;

namespace IxdaLor.ERP.Application.Abstractions.Messaging
{
    /// <summary>
    /// Marker for commands whatever their result.
    /// </summary>
    public interface IBaseCommand
    {
    }

    /// <summary>
    /// A command that returns a Response without a model.
    /// </summary>
    public interface ICommand : IRequest<Response>, IBaseCommand
    {
    }

    /// <summary>
    /// A command that returns a Response carrying a model.
    /// </summary>
    public interface ICommand<TResponse> : IRequest<Response<TResponse>>, IBaseCommand
    {
    }

    public interface ICommandHandler<TCommand> : IRequestHandler<TCommand, Response>
        where TCommand : ICommand
    {
    }

    public interface ICommandHandler<TCommand, TResponse> : IRequestHandler<TCommand, Response<TResponse>>
        where TCommand : ICommand<TResponse>
    {
    }
}
