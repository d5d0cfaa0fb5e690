/*
 * One recovered line: the sales detail it refers to, item and unit as Shared KeyValuePair values,
 * quantity, unit price and total price.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.RecoveredSalesDetails;

public class InputModel
{
    public Guid Id { get; set; }

    public Guid SalesDetailId { get; set; }

    public KeyValuePair? Item { get; set; }

    public KeyValuePair? MeasureUnit { get; set; }

    public decimal Quantity { get; set; }

    public decimal Price { get; set; }

    public decimal TotalPrice { get; set; }
}
