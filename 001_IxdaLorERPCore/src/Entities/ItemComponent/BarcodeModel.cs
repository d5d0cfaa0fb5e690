/*
 * An in-memory barcode description: a value, a default flag and a new reference Guid per
 * construction, with a null barcode stored as an empty string. ItemMeasureUnit copies only Value
 * and IsDefault from it into Barcode entities.
 */
namespace IxdaLor.ERP.Core.Entities.ItemComponent
{
    public class BarcodeModel
    {
        public string Value { get; private set; } = string.Empty;

        private BarcodeModel() { }

        public BarcodeModel(bool isDefault, string barcode)
        {
            Value = barcode ?? "";
            IsDefault = isDefault;
            Refrence = Guid.NewGuid();
        }

        public void SetDefault(bool isDefault)
        {
            IsDefault = isDefault;
        }

        public void SetDefaultRefrence()
        {
            Refrence = Guid.NewGuid();
        }

        public Guid Refrence { get; private set; }
        public bool IsDefault { get; private set; }
    }
}
