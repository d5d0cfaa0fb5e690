/*
 * Bindable location row that carries its own name alongside the name and Guid of both its country
 * and its city, so one row holds the whole chain down to the location. Every property except Id
 * raises a change notification when set.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.Place.GridRow
{
    public class LocationGridRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        /// <summary>
        /// An auto-property without notification, unlike the other members.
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
        private string _countryName;
        public string CountryName
        {
            get { return _countryName; }
            set
            {
                _countryName = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Kept next to CountryName so a row holds both the id and the display text.
        /// </summary>
        private Guid _countryId;
        public Guid CountryId
        {
            get { return _countryId; }
            set
            {
                _countryId = value;
                OnPropertyChange();
            }
        }
        private string _cityName;
        public string CityName
        {
            get { return _cityName; }
            set
            {
                _cityName = value;
                OnPropertyChange();
            }
        }
        private Guid _cityId;
        public Guid CityId
        {
            get { return _cityId; }
            set
            {
                _cityId = value;
                OnPropertyChange();
            }
        }
    }
}
