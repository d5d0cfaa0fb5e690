using MediatR;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Commands.BuildEvents;

/// <summary>
/// A MediatR request with no payload that starts the inventory event backfill and is answered with
/// a bool.
/// </summary>
public record BuildInventoryEventsModel : IRequest<bool>;
