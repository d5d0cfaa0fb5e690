/*
 * Available quantity for an item, alongside a decimal piece quantity and an integer box quantity.
 */
namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class ItemQuantityModel
{
    public decimal AvailableQuantity { get; set; }

    public decimal PiceQuantity { get; set; }

    public int BoxQuantity { get; set; }
}
