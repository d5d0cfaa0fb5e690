/*
 * Deletes a help video by passing the command's Id to DeleteAsync on a new HelpVideoBusiness built
 * from the injected parameters. The returned Response task is passed through without awaiting.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Delete;

public class DeleteHelpVideoCommandHandler : ICommandHandler<DeleteHelpVideoCommand>
{
    private readonly ApplicationParameters _parameters;
    public DeleteHelpVideoCommandHandler(ApplicationParameters parameters)
        => _parameters = parameters;

    public Task<Response> Handle(DeleteHelpVideoCommand request, CancellationToken cancellationToken)
        => new HelpVideoBusiness(_parameters).DeleteAsync(request.Id);
}
