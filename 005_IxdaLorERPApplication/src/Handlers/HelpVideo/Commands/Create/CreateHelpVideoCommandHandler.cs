/*
 * Creates a help video by passing the command's input to CreateAsync on a new HelpVideoBusiness
 * built from the injected ApplicationParameters. The Response task is returned directly, without
 * awaiting.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Create;

public class CreateHelpVideoCommandHandler : ICommandHandler<CreateHelpVideoCommand, OutputModel>
{
    private readonly ApplicationParameters _parameters;
    public CreateHelpVideoCommandHandler(ApplicationParameters parameters)
        => _parameters = parameters;

    public Task<Response<OutputModel>> Handle(CreateHelpVideoCommand request, CancellationToken cancellationToken)
        => new HelpVideoBusiness(_parameters).CreateAsync(request.Input);
}
