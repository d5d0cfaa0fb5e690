/*
 * Query message asking for one item, identified by its Guid id.
 */
using IxdaLor.ERP.Core.Models.ItemComponent;
namespace IxdaLor.ERP.Application.Handlers.Item.Queries.GetItem;

public record GetItemQuery(Guid Id) : IQuery<ExtendOutputModel>;
