/*
 * Declares a query that carries one Guid and expects a sequence of item damage detail output
 * models in reply.
 */
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.GetItemDamageDetails
{
    public record GetItemDamageDetailsQuery(Guid Id) : IQuery<IEnumerable<OutputModel>>;
}
