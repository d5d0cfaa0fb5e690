/*
 * Display row for a recovered line, with the item and measure unit already resolved to strings.
 */
namespace IxdaLor.ERP.Core.Models.RecoveredSalesDetails;

public class OutputModel
{
    public Guid Id { get; set; }

    public string? Item { get; set; }

    public string? MeasureUnit { get; set; }

    public decimal Quantity { get; set; }

    public decimal Price { get; set; }

    public decimal TotalPrice { get; set; }
}
