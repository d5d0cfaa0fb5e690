/*
 * Wraps a place input model as a command whose handler returns an output model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Commands.Create;
public record CreatePlaceCommand(InputModel Input) : ICommand<OutputModel>;
