/*
 * Describes one item of a selected shortcoming, together with its supplier. StrSupplierName is the
 * value shown in the grid: it is the supplier name, or the translated "NoneText" entry when no
 * supplier is set.
 */
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Shortcomings
{
    public class ItemWithSupplierGridRow : NotifyPropertyChanged
    {
        private string? _itemName;
        private string? _supplierName;

        public string? ItemName
        {
            get => _itemName;
            set
            {
                _itemName = value;
                OnPropertyChange(this, nameof(ItemName));
            }
        }

        /// <summary>
        /// Also raises StrSupplierName, because that value is derived from this one and the grid
        /// would otherwise keep showing the old text.
        /// </summary>
        public string? SupplierName
        {
            get => _supplierName;
            set
            {
                _supplierName = value;
                OnPropertyChange(this, nameof(SupplierName));
                OnPropertyChange(this, nameof(StrSupplierName));
            }
        }

        public string StrSupplierName
        {
            get
            {
                if (SupplierName != null)
                {
                    return SupplierName;
                }
                else
                {
                    return TranslationSource.Instance["NoneText"];
                }
            }
        }
    }
}
