namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    /// <summary>
    /// Unit sizes by their quantity in base units: the basic (piece) unit holds one.
    /// </summary>
    public static class ItemMeasureUnitType
    {
        public const int BasicMeasureUnit = 1;
    }
}
