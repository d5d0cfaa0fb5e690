/*
 * Holds one detail line of a manufacturing process for a grid: an item, its measure unit, a
 * quantity, whether it is a raw material or a finished product, and an optional source inventory
 * detail id. Item and MeasureUnit are key/value pairs whose Value serves as the display name. The
 * separate name fields are used only while the pair is null. DetailTypeName is worked out from
 * DetailType through the localization source.
 */
using IxdaLor.ERP.Core.Models.Enums;
using ManufacturingProcess = IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ManufacturingProcesses
{
    public class ManufacturingDetailGridRow : NotifyPropertyChanged
    {
        public Guid Id { get; set; }

        private KeyValuePair? _item;
        public KeyValuePair? Item
        {
            get => _item;
            set
            {
                _item = value;
                // Only ItemName is announced, since the displayed name is derived from this pair.
                OnPropertyChange(nameof(ItemName));
            }
        }
        private string? _itemName;
        public string? ItemName
        {
            // The pair wins whenever it is set. GetProcessDetailsById builds it with Value =
            // d.ItemName ?? "", so a missing name reads as "" here, not as _itemName.
            get => Item?.Value ?? _itemName;
            set
            {
                _itemName = value;
                OnPropertyChange();
            }
        }

        private KeyValuePair? _measureUnit;
        public KeyValuePair? MeasureUnit
        {
            get => _measureUnit;
            set
            {
                _measureUnit = value;
                OnPropertyChange(nameof(MeasureUnitName));
            }
        }

        private string? _measureUnitName;
        public string? MeasureUnitName
        {
            // Follows the same rule as ItemName: the stored name shows only while MeasureUnit is
            // null.
            get => MeasureUnit?.Value ?? _measureUnitName;
            set
            {
                _measureUnitName = value;
                OnPropertyChange();
            }
        }

        private decimal _quantity;
        public decimal Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                OnPropertyChange();
            }
        }

        private ManufacturingProcess.DetailType _detailType;
        public ManufacturingProcess.DetailType DetailType
        {
            get => _detailType;
            set
            {
                _detailType = value;
                OnPropertyChange();
                // The type name is derived from the type, so both are announced.
                OnPropertyChange("DetailTypeName");
            }
        }

        private string? _detailTypeName;
        public string DetailTypeName
        {
            get
            {
                // The two known types map to localized resource texts; any other value falls back
                // to the text last set, or to empty.
                return DetailType switch
                {
                    ManufacturingProcess.DetailType.RawMaterial => Localization.TranslationSource.Instance["ManufacturingRawMaterialType"],
                    ManufacturingProcess.DetailType.FinishedProduct => Localization.TranslationSource.Instance["ManufacturingFinishedProductType"],
                    _ => _detailTypeName ?? ""
                };
            }
            set
            {
                _detailTypeName = value;
                OnPropertyChange(nameof(DetailTypeName));
            }
        }

        private Guid? _sourceInventoryDetailId;
        public Guid? SourceInventoryDetailId
        {
            get => _sourceInventoryDetailId;
            set
            {
                _sourceInventoryDetailId = value;
                OnPropertyChange();
            }
        }
    }
}
