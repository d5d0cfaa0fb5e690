/*
 * Display row for a sales invoice line, with item and unit names and the line's money fields.
 */
namespace IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

public class OutputModel
{
    public Guid Id { get; set; }
    public string? ItemName { get; set; }
    public string? MeasureUnitName { get; set; }

    private decimal quantity;

    public decimal Quantity
    {
        // Dividing by one leaves the number unchanged. It can only change the decimal's scale, and
        // with it how many trailing zeros appear when the value is formatted.
        get { return quantity / 1.00000000000m; }
        set
        {

            quantity = value;
        }
    }

    public decimal Price { get; set; }
    public decimal TotalPrice { get; set; }
    public decimal Reduction { get; set; }
    public decimal InvoicePercentageReduction { get; set; }
    public decimal NetValue { get; set; }
}
