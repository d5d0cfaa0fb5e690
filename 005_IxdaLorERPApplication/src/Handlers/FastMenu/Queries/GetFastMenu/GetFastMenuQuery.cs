/*
 * Query for one fast menu by Guid, answered with an OutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Queries.GetFastMenu;

public record GetFastMenuQuery(Guid Id) : IQuery<OutputModel>;
