/*
 * Bindable grid row for one item entry, carrying its name, quantity, expiry date, target account,
 * piece price, a selection flag, and the item and measure-unit pairs. StrExpiryDate, ItemName and
 * MeasureUnitName are read-only display values computed from those fields on each read.
 */
using System;
using IxdaLor.ERP.Core.Shared;
using ToggleSwitch;
using IxdaLor.ERP.Core.Extension;

using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs
{
    public class ItemNearFinishGridRow : NotifyPropertyChanged
    {
        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChange();
            }
        }
        private decimal quantity;

        public decimal Quantity
        {
            // Reads return the stored quantity passed through TrimDecimal.
            get => quantity.TrimDecimal();
            set
            {
                quantity = value;
                OnPropertyChange();

            }
        }
        private DateTime? expiryDate;

        public DateTime? ExpiryDate
        {
            get => expiryDate;
            set
            {
                expiryDate = value;
                // Raises StrExpiryDate, the text the grid shows, so the displayed date follows
                // each assignment.
                OnPropertyChange(nameof(StrExpiryDate));

            }
        }
        private string _targetAccountName;

        public string TargetAccountName
        {
            get => _targetAccountName;
            set
            {
                _targetAccountName = value;
                OnPropertyChange();

            }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChange();

            }
        }
        
        /// <summary>
        /// A null expiry shows the localized NoneText entry. Otherwise the date is formatted with
        /// ToShortDateString, which follows the current culture.
        /// </summary>
        public string StrExpiryDate => this.ExpiryDate == null ? TranslationSource.Instance["NoneText"] : this.ExpiryDate.Value.ToShortDateString();

        private KeyValuePair _item;

        public KeyValuePair Item
        {
            get => _item;
            set
            {
                _item = value;
                OnPropertyChange();

            }
        }

        /// <summary>
        /// The Value half of the Item pair, read again on every access.
        /// </summary>
        public string ItemName => Item.Value;

        private KeyValuePair _measureUnit;

        public KeyValuePair MeasureUnit
        {
            get => _measureUnit;
            set
            {
                _measureUnit = value;
                OnPropertyChange();

            }
        }

        private decimal _picePrice;

        public decimal PicePrice
        {
            get => _picePrice;
            set
            {
                _picePrice = value;
                OnPropertyChange();

            }
        }
        /// <summary>
        /// The Value half of the MeasureUnit pair, read again on every access.
        /// </summary>
        public string MeasureUnitName => MeasureUnit.Value;

    }
}
