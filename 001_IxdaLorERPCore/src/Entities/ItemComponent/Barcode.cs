/*
 * A stored barcode value attached to one item measure unit. It carries a flag for the unit's
 * default barcode and a reference Guid that is generated at construction and again on each
 * SetDefaultRefrence call. A null value is stored as an empty string.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;

namespace IxdaLor.ERP.Core.Entities.ItemComponent
{
    public class Barcode
    {
        public string Value { get; private set; } = string.Empty;

        private Barcode() { }

        public Barcode(Guid itemMeasureUnitId, string value, bool isDefault = false)
        {
            ItemMeasureUnitId = itemMeasureUnitId;
            Value = value ?? string.Empty;
            IsDefault = isDefault;
            Refrence = Guid.NewGuid();
        }

        public Guid Id { get; private set; }

        public Guid ItemMeasureUnitId { get; private set; }
        public ItemMeasureUnit ItemMeasureUnit { get; private set; }
        public Guid Refrence { get; private set; }
        public bool IsDefault { get; private set; }

        /// <summary>
        /// Changes only this barcode. Keeping a single default among a unit's barcodes is the
        /// caller's job, as ItemMeasureUnit.Modify does.
        /// </summary>
        public void SetDefault(bool isDefault)
        {
            IsDefault = isDefault;
        }

        public void SetDefaultRefrence()
        {
            Refrence = Guid.NewGuid();
        }

        public void UpdateValue(string value)
        {
            Value = value ?? string.Empty;
        }

    }
}
