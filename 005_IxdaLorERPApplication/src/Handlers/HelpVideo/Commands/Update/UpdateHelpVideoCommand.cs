/*
 * Request to edit the help video with the given Guid, using the supplied input.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.HelpVideos;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Update;

public record UpdateHelpVideoCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;
