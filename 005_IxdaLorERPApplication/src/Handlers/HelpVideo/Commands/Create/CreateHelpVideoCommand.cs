/*
 * Request carrying an InputModel to create a help video, answered with an OutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.HelpVideos;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Create;

public record CreateHelpVideoCommand(InputModel Input) : ICommand<OutputModel>;
