/*
 * Holds one row of an inventory list grid: name, place id, area, rent value, start date, default
 * flag and department name. Setters raise change notifications. The date and the default flag also
 * expose display strings that are computed on each read.
 */
using IxdaLor.ERP.Core.Resources;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Inventory
{
    public class InventoryGridRow : NotifyPropertyChanged
    {
        private string _name;
        private string _plaseId;
        private float _area;
        private decimal _rentValue;
        private DateTime _startDate;
        private bool _isDefault;
        public Guid Id { get; set; }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange();
            }
        }
        public string PlaseId
        {
            get => _plaseId;
            set
            {
                _plaseId = value;
                OnPropertyChange();
            }
        }
        public float Area
        {
            get => _area;
            set
            {
                _area = value;
                OnPropertyChange();
            }
        }
        public decimal RentValue
        {
            get => _rentValue;
            set
            {
                _rentValue = value;
                OnPropertyChange();
            }
        }
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                // Notifies under StrStartDate, the formatted text the grid shows, which is rebuilt
                // from StartDate on every read.
                OnPropertyChange(nameof(StrStartDate));
            }
        }

        public string StrStartDate => StartDate.ToShortDateString();
        public bool IsDefault
        {
            get => _isDefault;
            set
            {
                _isDefault = value;
                OnPropertyChange(nameof(StrIsDefault));
            }
        }
        /// <summary>
        /// Maps the flag to the localized Yes or No title.
        /// </summary>
        public string StrIsDefault => IsDefault ? Titles.Yes : Titles.No;
        /// <summary>
        /// Can be set only within this assembly, and setting it raises no change notification.
        /// </summary>
        public string DepartmentName { get; internal set; }
    }
}
