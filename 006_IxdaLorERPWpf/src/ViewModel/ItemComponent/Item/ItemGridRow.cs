/*
 * Holds the display state of one item row in a WPF grid. Each settable property keeps its value in
 * a private field and, on every set, calls the base class's OnPropertyChange with its own name so
 * bound views can refresh. No setter compares the new value with the old one or checks it, so
 * nulls, zeros and repeated values are stored and announced alike. ItemId is the only settable
 * property without a notice. SizelevelToString is read-only and is derived from Sizelevel on each
 * get.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using System;
using System.Windows.Media.Imaging;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item
{  
    /// <summary>
    /// Inherits the change-notification plumbing from NotifyPropertyChanged, and every notifying
    /// setter passes this instance as the sender.
    /// </summary>
    public class ItemGridRow: NotifyPropertyChanged
    {
        /// <summary>
        /// These backing fields are written only by their matching property setters below, so
        /// assigning through the property is what triggers the notice.
        /// </summary>
        private string _name; 
        private string _country;
        private float _weightbox;
        private int _boxescontainer20;
        private int _boxescontainer40;
        private BitmapImage _image;
        private string _tariff;
        private int _minimumQuantity;
        private int _boxesBalaita;
        private SizeLevel _sizelevel;
        private string _categoryName;
        private int _itemNumber;
        private bool _isSelected;
        private bool alertInPurchase;
        private bool alertInSales;
        private int numberAlarmDays;
        private bool isSizing;
        /// <summary>
        /// Stores the value before announcing it, so a listener that reads BoxesBalaita during the
        /// notice already sees the new value.
        /// </summary>
        public int BoxesBalaita
        {
            get { return _boxesBalaita; }
            set
            {
                _boxesBalaita = value;
                base.OnPropertyChange(this, nameof(BoxesBalaita));
            }
        }
        /// <summary>
        /// This auto-property raises no notice, so a binding reads it once and is not told of later
        /// changes.
        /// </summary>
        public Guid ItemId { get; set; } 
        
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                base.OnPropertyChange(this, nameof(Name));
            }
        }
        public string Country
        {
            get { return _country; }
            set
            {
                _country = value;
                base.OnPropertyChange(this, nameof(Country));
            }
        }
        /// <summary>
        /// Declared as float, so fractional values are kept with single precision.
        /// </summary>
        public float Weightbox
        {
            get { return _weightbox; }
            set
            {
                _weightbox = value;
                base.OnPropertyChange(this, nameof(Weightbox));

            }
        }
        /// <summary>
        /// This is a plain int with no range check, so negative counts are stored as given.
        /// </summary>
        public int Boxescontainer20
        {
            get { return _boxescontainer20; }
            set
            {
                _boxescontainer20 = value;
                base.OnPropertyChange(this, nameof(Boxescontainer20));
            }
        }
        public int Boxescontainer40
        {
            get { return _boxescontainer40; }
            set
            {
                _boxescontainer40 = value;
                base.OnPropertyChange(this, nameof(Boxescontainer40));
            }
        }
        /// <summary>
        /// Holds a reference to the BitmapImage, and null is accepted and announced like any other
        /// value.
        /// </summary>
        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                base.OnPropertyChange(this, nameof(Image));
            }
        }
        public string Tariff
        {
            get { return _tariff; }
            set
            {
                _tariff = value;
                base.OnPropertyChange(this, nameof(Tariff));
            }
        }
        public int MinimumQuantity
        {
            get { return _minimumQuantity; }
            set
            {
                _minimumQuantity = value;
                base.OnPropertyChange(this, nameof(MinimumQuantity));
            }
        }

        public SizeLevel Sizelevel
        {
            get { return _sizelevel; }
            set
            {
                _sizelevel = value;
                base.OnPropertyChange(this, nameof(Sizelevel));
            }
        }
        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                _categoryName = value;
                base.OnPropertyChange(this, nameof(CategoryName));
            }
        }
        public int ItemNumber
        {
            get { return _itemNumber; }
            set
            {
                _itemNumber = value;
                base.OnPropertyChange(this, nameof(ItemNumber));
            }
        }
        /// <summary>
        /// Computed through the DisplayName extension on every read. Setting Sizelevel notifies
        /// only "Sizelevel", so a view bound here is not told to re-read it when the level changes.
        /// </summary>
        public string SizelevelToString
        {
            get { return Sizelevel.DisplayName(); }
        }

        /// <summary>
        /// Notifies on every assignment, even when the value is the same, so setting IsSelected on
        /// all rows raises one notice per row.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                base.OnPropertyChange(this, nameof(IsSelected));
            }
        }

        /// <summary>
        /// Follows the same store-then-notify pattern as the other properties, with an
        /// expression-bodied getter.
        /// </summary>
        public bool AlertInPurchase  {
            get => alertInPurchase;
            set {
                alertInPurchase=value;
                base.OnPropertyChange(this, nameof(AlertInPurchase));
            }
       }
        public bool AlertInSales {
            get => alertInSales;
            set
            {
                alertInSales=value;
                base.OnPropertyChange(this, nameof(AlertInSales));
            }
        }

        /// <summary>
        /// No check ties this count to AlertInPurchase or AlertInSales, so it is stored on its own
        /// and negative values are kept.
        /// </summary>
        public int NumberAlarmDays {
            get => numberAlarmDays;
            set {
                numberAlarmDays=value;
                base.OnPropertyChange(this, nameof(NumberAlarmDays));
            }
       }

        /// <summary>
        /// Like the other properties, it raises the IsSizing notice on every set.
        /// </summary>
        public bool IsSizing
        {
                   get {
                       return isSizing;
                    }
                   set {
                       isSizing = value;
                       base.OnPropertyChange(this, nameof(IsSizing));
                   }
        }

    }
}
