/*
 * Holds one batch row of the picker and keeps SelectedQuantity and IsSelected in step. A positive
 * quantity marks the row selected, and unchecking the row zeroes its quantity. Each change raises
 * notifications for the properties that depend on it, and the owning view model listens to these
 * to recompute its total.
 */
using System;
using IxdaLor.ERP.Core.Extension;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.BatchSelection
{
    /// <summary>
    /// Lightweight row VM the picker dialog binds to. Holds the batch's stable
    /// metadata plus the user's editable quantity for this batch.
    /// </summary>
    public class BatchSelectionRow : NotifyPropertyChanged
    {
        private bool _isSelected;

        private decimal _selectedQuantity;

        public Guid InventoryDetailId { get; set; }

        public string? BatchCode { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public string ExpiryDateString
        {
            get
            {
                // Shows the date in the current culture's short form, or the translated no-expiry
                // text when the batch has no date.
                return ExpiryDate.HasValue?ExpiryDate.Value.ToShortDateString():Localization.TranslationSource.Instance["BatchNoExpiryDate"];
            }
        }

        public decimal AvailableQuantity { get; set; }

        public decimal SelectedQuantity
        {
            get => _selectedQuantity.TrimDecimal();
            set
            {
                if (_selectedQuantity == value) return;
                _selectedQuantity = value;
                // Selection follows the quantity, so entering 0 unchecks the row and any positive
                // value checks it.
                _isSelected = value > 0;
                OnPropertyChange();
                OnPropertyChange(nameof(IsSelected));
                OnPropertyChange(nameof(IsOverAvailable));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                if (!value) _selectedQuantity = 0;
                OnPropertyChange();
                // Raising SelectedQuantity here lets the parent view model recompute its total
                // when a row is unchecked.
                OnPropertyChange(nameof(SelectedQuantity));
            }
        }

        /// <summary>
        /// Compares the untrimmed field, so a row with 5 available and 6 selected reports true.
        /// </summary>
        public bool IsOverAvailable => _selectedQuantity > AvailableQuantity;

        public string? SourceLabel { get; set; }
    }
}
