namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    /// <summary>
    /// Quantity is an int, so each unit holds a whole number of base pieces.
    /// </summary>
    public interface IItemMeasureUnit
    {
        Guid MeasureUnitId { get; set; }

        int Quantity { get; set; }

        decimal Price { get; set; }

        string? Barcode { get; set; } //باركود لكل وحدة قياس من الصنف (لريتيل)
    }
}
