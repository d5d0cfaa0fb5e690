/*
 * Request to create a fast menu: it carries an InputModel and yields an OutputModel when handled.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Create;

public record CreateFastMenuCommand(InputModel Input) : ICommand<OutputModel>;
