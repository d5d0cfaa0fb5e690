/*
 * MediatR search request answered with a SalesModel sequence; it has no constructor, so callers
 * set each property directly.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Sales;
public class AdvancedSearchItemMRequest : IRequest<Response<IEnumerable<SalesModel>>>
{
    public string Name { get; set; }
    /// <summary>
    /// Left at Guid.Empty unless the caller sets it.
    /// </summary>
    public Guid InventoryId { get; set; }
    public bool IncludeZeroQuantities { get; set; }
    public bool IncludeSpace { get; set; }
    public bool AnyWord { get; set; }
}
