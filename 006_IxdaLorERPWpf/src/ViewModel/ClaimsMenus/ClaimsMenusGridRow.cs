/*
 * A bindable row for the claims menus grid. Each setter stores the value and raises a change
 * notification. StrDate is a read-only text form of Date, so the Date setter notifies it as well.
 */
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus
{
    public class ClaimsMenusGridRow : NotifyPropertyChanged
    {
        private Guid _id;
        private int _number;
        private DateTime _date;
        private TimeSpan _fromHour;
        private TimeSpan _toHour;
        private decimal _value;

        public Guid Id
        {
            get => _id;
            set { _id = value; OnPropertyChange(nameof(Id)); }
        }
        public int Number
        {
            get => _number;
            set { _number = value; OnPropertyChange(nameof(Number)); }
        }
        public DateTime Date
        {
            get => _date;
            // StrDate is computed from Date, so it is notified here; without this the displayed
            // text would stay at the old date.
            set { _date = value; OnPropertyChange(nameof(Date)); OnPropertyChange(nameof(StrDate)); }
        }
        public string StrDate
        {
            // ToShortDateString formats with the current culture's short date pattern, so the text
            // differs between locales.
            get => Date.ToShortDateString();
        }

        public TimeSpan FromHour
        {
            get => _fromHour;
            set { _fromHour = value; OnPropertyChange(nameof(FromHour)); }
        }
        public TimeSpan ToHour
        {
            get => _toHour;
            set { _toHour = value; OnPropertyChange(nameof(ToHour)); }
        }
        public decimal Value
        {
            get => _value;
            set { _value = value; OnPropertyChange(nameof(Value)); }
        }
    }
}
