/*
 * Parameterless request, answered with the preload model that bundles suppliers, countries and
 * counts.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Supplier;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Queries.Preload
{
    public class PreloadSupplierQuery : IQuery<PreloadModel>
    {
    }
}
