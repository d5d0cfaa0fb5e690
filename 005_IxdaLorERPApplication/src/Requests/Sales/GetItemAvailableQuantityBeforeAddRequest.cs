/*
 * MediatR request pairing an inventory Guid with an item Guid, answered with an ItemQuantityModel.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Sales;
public class GetItemAvailableQuantityBeforeAddRequest : IRequest<Response<ItemQuantityModel>>
{
    public Guid InventoryId { get; set; }
    public Guid ItemId { get; set; }
}
