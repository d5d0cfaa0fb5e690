/*
 * Bindable street row that holds its name plus the name and Guid of its country, city and
 * location, giving the full place chain in one object. Each of these setters stores the value and
 * raises a change notification for its own property; only Id is a plain auto-property.
 */
namespace IxdaLor.ERP.Wpf.ViewModel.Place.GridRow
{
    public class StreetGridRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        /// <summary>
        /// Assigning Id raises no change notification.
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
        /// Each parent level pairs a Guid with a display name. The two are set separately, and
        /// nothing here keeps a name and its id in step.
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

        private string _locationName;
        public string LocationName
        {
            get { return _locationName; }
            set
            {
                _locationName = value;
                OnPropertyChange();
            }
        }
        private Guid _locationId;
        public Guid LocationId
        {
            get { return _locationId; }
            set
            {
                _locationId = value;
                OnPropertyChange();
            }
        }
    }
}
