/*
 * Holds one currency row for the grid; every property except Id raises a change notification, so
 * in-place edits refresh the view. FormViewModel builds these rows, looks currencies up by Id and
 * checks IsEditable before it allows an edit.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Currencies
{
    public class CurrenciesGridRow : NotifyPropertyChanged
    {
        private string _name;
        private string _code;
        private decimal _exchangeRate;
        private bool _isEditable;


        /// <summary>
        /// Id raises no notification, so changing it after binding won't refresh the view; later
        /// find and edit calls are keyed by it.
        /// </summary>
        public Guid Id { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }

        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChange(this, nameof(Code));
            }
        }

        public decimal ExchangeRate
        {
            get => _exchangeRate;
            set
            {
                _exchangeRate = value;
                OnPropertyChange(this, nameof(ExchangeRate));
            }
        }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                OnPropertyChange(this, nameof(IsEditable));
            }
        }
    }
}
