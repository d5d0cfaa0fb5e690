/*
 * Bindable city row that carries its name plus the name and Guid of its country. Name, CountryName
 * and CountryId raise change notifications, but Id does not.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.Place.GridRow
{
    public class CityGridRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        /// <summary>
        /// A plain auto-property, so changing Id after binding does not notify the view.
        /// </summary>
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
        private string _CountryName;
        public string CountryName
        {
            get { return _CountryName; }
            set
            {
                _CountryName = value;
                OnPropertyChange();
            }
        }
        private Guid _CountryId;
        public Guid CountryId
        {
            get { return _CountryId; }
            set
            {
                _CountryId = value;
                OnPropertyChange();
            }
        }
    }
}
