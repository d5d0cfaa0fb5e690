using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Commands.Update;
/// <summary>
/// Id selects the place to change; Input carries the name and parent ids for every level.
/// </summary>
public record UpdatePlaceCommand(Guid Id,
                                 InputModel Input) : ICommand<OutputModel>;
