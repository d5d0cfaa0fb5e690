/*
 * Update request: the Guid selects the fast menu and the InputModel supplies the new values, with
 * an OutputModel as the result.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Update;

public record UpdateFastMenuCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;
