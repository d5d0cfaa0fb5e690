/*
 * Field-less message requesting the data needed before adding an item. The Preload alias selects
 * the Preload type in the item model namespace as the result.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;


namespace IxdaLor.ERP.Application.Handlers.Item.Queries.Preload;

using Preload = IxdaLor.ERP.Core.Models.ItemComponent.Item.Preload;

public class PreloadItemQuery : IQuery<Preload>;
