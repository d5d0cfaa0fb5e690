/*
 * Delete request that names the fast menu by Guid and returns a plain Response.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Delete;

public record DeleteFastMenuCommand(Guid Id) : ICommand;
