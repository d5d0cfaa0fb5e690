/*
 * Bindable country row: a Guid Id set without notification, and a Name whose setter raises a
 * change notification.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.Place.GridRow
{
    public class CountryGridRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        public Guid Id { get; set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChange();
            }
        }
    }
}
