/*
 * A query with no parameters that asks for the data used to prefill inventory movement forms.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.InventoryMovements;

namespace IxdaLor.ERP.Application.Handlers.InventoryMovements.Queries.Preload;

public record PreloadInventoryMovementQuery : IQuery<PreloadModel>
{
}
