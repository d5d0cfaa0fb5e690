/*
 * Bindable grid row for one item group, holding its Id, Name, size level and quantity. EditAsync
 * in the index view model updates these properties in place, so the grid refreshes without
 * reloading.
 */
using System;

using ToggleSwitch;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemGroups
{
    public class ItemGroupGridRow : NotifyPropertyChanged
    {

        private Guid _id;

        public Guid Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChange();

            }
        }

        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange();


            }
        }

        private SizeLevel _sizelevel;

        public SizeLevel Sizelevel
        {
            get => _sizelevel;
            set
            {
                _sizelevel = value;
                OnPropertyChange();
                // StrSizelevel is computed from Sizelevel, so its change is raised here too and
                // the displayed text stays in step.
                OnPropertyChange(nameof(StrSizelevel));

            }
        }
        private decimal _quantity;

        public decimal Quantity
        {
            // Reads return the stored quantity passed through TrimDecimal.
            get => _quantity.TrimDecimal();
            set
            {
                _quantity = value;
                OnPropertyChange();

            }
        }

        public string StrSizelevel => Sizelevel.DisplayName();

    }
}
