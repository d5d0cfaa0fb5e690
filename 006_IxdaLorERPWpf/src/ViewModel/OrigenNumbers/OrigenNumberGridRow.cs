/*
 * A bindable pair of a Guid key and a string value. Each setter stores the value and raises a
 * change notification.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.OrigenNumbers
{
    public class OrigenNumberGridRow : NotifyPropertyChanged
    {
        private Guid _key;
        public Guid Key { get { return _key; } set { _key = value; OnPropertyChange(); } }

        private string _value;
        public string Value { get { return _value; } set { _value = value; OnPropertyChange(); } }
    }
}
