/*
 * Request to delete the help video with the given Guid.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Delete;

public record DeleteHelpVideoCommand(Guid Id) : ICommand;
