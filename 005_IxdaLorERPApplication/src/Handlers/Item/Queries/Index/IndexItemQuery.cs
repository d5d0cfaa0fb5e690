/*
 * Message for the item index screen. It has no fields, so IndexItemQueryHandler answers every
 * request the same way and returns a PreloadModel.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.FastMenus;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Item.Queries.Index;

public class IndexItemQuery : IQuery<PreloadModel>;
