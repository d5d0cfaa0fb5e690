/*
 * Edits a help video by passing the command's Id and input to EditAsync on a new HelpVideoBusiness
 * built from the injected parameters. Its Response task is returned unchanged, without awaiting.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Update;

public class UpdateHelpVideoCommandHandler : ICommandHandler<UpdateHelpVideoCommand, OutputModel>
{
    private readonly ApplicationParameters _parameters;
    public UpdateHelpVideoCommandHandler(ApplicationParameters parameters)
        => _parameters = parameters;

    public Task<Response<OutputModel>> Handle(UpdateHelpVideoCommand request, CancellationToken cancellationToken)
        => new HelpVideoBusiness(_parameters).EditAsync(request.Id, request.Input);
}
