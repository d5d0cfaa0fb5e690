/*
 * Query with no parameters for all fast menus, answered with a list of OutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Queries.GetFastMenus;

public record GetFastMenusQuery() : IQuery<List<OutputModel>>;
