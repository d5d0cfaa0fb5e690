/*
 * Holds one supplier's data as a bindable grid row. Each setter stores the value and raises a
 * change notification. For IsActive, StartDate and the four KeyValuePair fields, the notification
 * carries the name of a derived display property: StrIsActive, StrStartDate, CountryName,
 * CityName, LocationName or StreetName. Those read-only properties compute their text on every
 * get, so a bound column refreshes when the underlying value changes.
 */
using IxdaLor.ERP.Core.Models.Enums.Supplier;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Supplier
{
    public class SupplierGridRow : NotifyPropertyChanged
    {
        private KeyValuePair _country;
        private KeyValuePair _city;
        private KeyValuePair _location;
        private KeyValuePair _street;
        private string _name;
        private string _englishName;
        private string _ownarName;
        private int _number;
        private string _phoneNumber;
        private string _secondPhoneNumber;
        private Classification _classification;
        private string _email;
        private bool _isActive;
        private DateTime _startDate;
        private string _note;
		/// <summary>
		/// A plain auto-property: assigning Id raises no change notification.
		/// </summary>
		public Guid Id { get; set; }
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChange();
			}
		}
        public string EnglishName
        {
            get { return _englishName; }
            set
            {
                _englishName = value;
                OnPropertyChange();
            }
        }
        public string OwnarName
        {
            get { return _ownarName; }
            set
            {
                _ownarName = value;
                OnPropertyChange();
            }
        }
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChange();
            }
        }
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                OnPropertyChange();
            }
        }
        public string SecondPhoneNumber
        {
            get { return _secondPhoneNumber; }
            set
            {
                _secondPhoneNumber = value;
                OnPropertyChange();
            }
        }
        public Classification Classification
        {
            get { return _classification; }
            set
            {
                _classification = value;
                OnPropertyChange();
            }
        }
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChange();
            }
        }
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                // The notification names StrIsActive, so a column bound to the text refreshes when
                // the flag changes.
                OnPropertyChange(nameof(StrIsActive));
            }
        }
        public string StrIsActive
        {
            // The text comes from the Titles resources, so it follows the resource language rather
            // than showing true or false.
            get => IsActive ? Titles.Yes : Titles.No;
        }
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                // Notifies StrStartDate, whose text is recomputed from StartDate on each read.
                OnPropertyChange(nameof(StrStartDate));
            }
        }
        public string StrStartDate
        {
            // ToShortDateString formats with the current culture, so a date such as the 5th of
            // March may display as 3/5 or 05.03 depending on the machine.
            get => StartDate.ToShortDateString();
        }
        public KeyValuePair Country
        {
            get { return _country; }
            set
            {
                _country = value;
                // Notifies CountryName; the grid shows only the pair's Value while the pair itself
                // keeps the Key.
                OnPropertyChange(nameof(CountryName));
            }
        }
        public string CountryName
        {
            // Recomputed on every read, so it always matches the current Country pair.
            get => Country.Value;
        }
        public KeyValuePair City
        {
            get { return _city; }
            set
            {
                _city = value;
                // City, Location and Street follow the same pattern as Country, each notifying its
                // Name property.
                OnPropertyChange(nameof(CityName));
            }
        }
        public string CityName
        {
            get => City.Value;
        }
        public KeyValuePair Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChange(nameof(LocationName));
            }
        }
        public string LocationName
        {
            get => Location.Value;
        }
        public KeyValuePair Street
        {
            get { return _street; }
            set
            {
                _street = value;
                OnPropertyChange(nameof(StreetName));
            }
        }
        public string StreetName
        {
            get => Street.Value;
        }

        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                // Note raises a notification under its own name, like the plain text fields above.
                OnPropertyChange();
            }
        }
    }
}
