/*
 * Declares an empty query message that asks for a PreloadModel; since it carries no data, every
 * instance of this record compares equal to every other.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Domains.Settings;

namespace IxdaLor.ERP.Application.Handlers.ItemDamage.Queries.Preload
{
    public record PreloadItemDamageQuery : IQuery<PreloadModel>;
}
