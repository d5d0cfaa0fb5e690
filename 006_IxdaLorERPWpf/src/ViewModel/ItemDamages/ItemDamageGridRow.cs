/*
 * Holds one line of a list of damage entries: who recorded it, when, a note, a number and a total
 * price. Most setters store their field and raise a change notification under the property's own
 * name so a bound grid cell refreshes. Date instead raises only the formatted StrDate.
 */
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemDamages
{
    public class ItemDamageGridRow : NotifyPropertyChanged
    {
        /// <summary>
        /// Id raises no change notification, so changing it after binding does not refresh any
        /// bound cell.
        /// </summary>
        private Guid id;

        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }
        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChange(this, nameof(UserName));
            }
        }

        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                // Only StrDate, the text derived from Date, is raised; ToShortDateString formats
                // with the current culture's short date pattern, so the shown text follows the
                // machine's regional settings.
                OnPropertyChange(this, nameof(StrDate));
            }
        }
        public string StrDate
        {
            get { return Date.ToShortDateString(); }
        }
        private string _note;
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value; OnPropertyChange(this, nameof(Note));
            }
        }
        private int _number;
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value; OnPropertyChange(this, nameof(Number));
            }
        }
        private decimal _totalPrice;
        public decimal TotalPrice
        {
            get { return _totalPrice; }
            set
            {
                // Any computation of the total happens outside this row; the setter only stores
                // the value and notifies.
                _totalPrice = value; OnPropertyChange(this, nameof(TotalPrice));
            }
        }
    }
}
