/*
 * Holds one row of an item picker grid used with purchase invoices. It carries item details, the
 * number of boxes that fit a 20 and a 40 container, an image, and up to two measure-unit slots.
 * Each slot has a unit name, price, quantity and barcode. Almost every property is a stored field
 * whose setter raises a change notification under its own name, so bound cells refresh.
 * IsDeffrentMeasureUnit controls the row color. IsSelected tracks the row's check state.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Core.Extension;
using System;
using System.Windows.Media.Imaging;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public class ItemGridRow : NotifyPropertyChanged
    {
        /// <summary>
        /// ItemId and IsExsist raise no change notification, so bound cells do not refresh when
        /// they change.
        /// </summary>
        public Guid ItemId { get; set; }

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value; OnPropertyChange(this, nameof(Name));
            }
        }

        private string _country;

        public string Country
        {
            get { return _country; }
            set
            {
                _country = value; OnPropertyChange(this, nameof(Country));
            }
        }
        private float _weightbox;

        /// <summary>
        /// Weight per box is kept as a float, unlike the decimal prices and quantities in the
        /// measure-unit slots below.
        /// </summary>
        public float Weightbox
        {
            get { return _weightbox; }
            set
            {
                _weightbox = value; OnPropertyChange(this, nameof(Weightbox));
            }
        }
        private int _boxescontainer20;

        public int Boxescontainer20
        {
            get { return _boxescontainer20; }
            set
            {
                _boxescontainer20 = value; OnPropertyChange(this, nameof(Boxescontainer20));
            }
        }
        private int _boxescontainer40;

        public int Boxescontainer40
        {
            get { return _boxescontainer40; }
            set
            {
                _boxescontainer40 = value; OnPropertyChange(this, nameof(Boxescontainer40));
            }
        }

        private BitmapImage _image;
        /// <summary>
        /// Holds a WPF BitmapImage directly, so the row can bind to an Image control without any
        /// conversion step.
        /// </summary>
        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChange(this, nameof(Image));
            }
        }

        private string _tariff;
        public string Tariff
        {
            get { return _tariff; }
            set { _tariff = value; OnPropertyChange(this, nameof(Tariff)); }
        }

        private int _minimumQuantity;
        public int MinimumQuantity
        {
            get { return _minimumQuantity; }
            set
            {
                _minimumQuantity = value;
                OnPropertyChange(this, nameof(MinimumQuantity));
            }
        }
        private int _boxesBalaita;
        public int BoxesBalaita
        {
            get { return _boxesBalaita; }
            set
            {
                _boxesBalaita = value;
                OnPropertyChange(this, nameof(BoxesBalaita));
            }
        }

        private SizeLevel _sizelevel;
        /// <summary>
        /// The setter raises only Sizelevel; SizelevelToString computes its text on each read and
        /// is not raised with it.
        /// </summary>
        public SizeLevel Sizelevel
        {
            get { return _sizelevel; }
            set
            {
                _sizelevel = value;
                OnPropertyChange(this, nameof(Sizelevel));
            }
        }

        private string _categoryName;
        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                _categoryName = value;
                OnPropertyChange(this, nameof(CategoryName));
            }
        }

        private int _itemNumber;
        public int ItemNumber
        {
            get { return _itemNumber; }
            set
            {
                _itemNumber = value;
                OnPropertyChange(this, nameof(ItemNumber));
            }
        }
        public string SizelevelToString
        {
            get { return Sizelevel.DisplayName(); }
        }
        private bool _isSelected;
        /// <summary>
        /// Two-way selection state for the row; the setter only stores and notifies, and any
        /// reaction to a selection happens in whatever listens to the notification.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChange(this, nameof(IsSelected));
            }
        }

        private string firstMeasureUnit;
        public string FirstMeasureUnit
        {
            get { return firstMeasureUnit; }
            set
            {
                firstMeasureUnit = value;
                OnPropertyChange(this, nameof(FirstMeasureUnit));
            }
        }
        private decimal? firstPrice;
        /// <summary>
        /// The price and quantity slots are nullable, so a null value marks an empty slot, for
        /// example an item with no second measure unit, rather than a price or quantity of zero.
        /// </summary>
        public decimal? FirstPrice
        {
            get { return firstPrice; }
            set
            {
                firstPrice = value;
                OnPropertyChange(this, nameof(FirstPrice));
            }
        }
        private decimal? firstQuantity;
        public decimal? FirstQuantity
        {
            get { return firstQuantity; }
            set
            {
                firstQuantity = value;
                OnPropertyChange(this, nameof(FirstQuantity));
            }
        }
        private string firstBarcode;
        public string FirstBarcode
        {
            get { return firstBarcode; }
            set
            {
                firstBarcode = value;
                OnPropertyChange(this, nameof(FirstBarcode));
            }
        }

        private decimal? secondPrice;
        public decimal? SecondPrice
        {
            get { return secondPrice; }
            set
            {
                secondPrice = value;
                OnPropertyChange(this, nameof(SecondPrice));
            }
        }

        private string secondMeasureUnit;
        public string SecondMeasureUnit
        {
            get { return secondMeasureUnit; }
            set
            {
                secondMeasureUnit = value;
                OnPropertyChange(this, nameof(SecondMeasureUnit));
            }
        }
        private decimal? secondQuantity;
        public decimal? SecondQuantity
        {
            get { return secondQuantity; }
            set
            {
                secondQuantity = value;
                OnPropertyChange(this, nameof(SecondQuantity));
            }
        }
        private string secondBarcode;
        public string SecondBarcode
        {
            get { return secondBarcode; }
            set
            {
                secondBarcode = value;
                OnPropertyChange(this, nameof(SecondBarcode));
            }
        }

        private string rowColor;
        /// <summary>
        /// The getter returns the stored color as it is. Whatever value is assigned, the setter
        /// first raises RowColor and then replaces the stored color: "#B2DFDB" if
        /// IsDeffrentMeasureUnit is true at that moment, or opaque white "#FFFFFFFF" otherwise.
        /// </summary>
        public string RowColor
        {
            get { return rowColor; }
            set
            {
                rowColor = value; OnPropertyChange(this, nameof(RowColor));
                if (IsDeffrentMeasureUnit)
                {
                    rowColor = "#B2DFDB";
                    return;
                }
                rowColor = "#FFFFFFFF";
            }
        }

        private bool _isDeffrentMeasureUnit;
        /// <summary>
        /// Marks that the item's measure unit differs. The setter also raises RowColor, but the
        /// color that getter returns changes only when RowColor is next assigned.
        /// </summary>
        public bool IsDeffrentMeasureUnit
        {
            get { return _isDeffrentMeasureUnit; }
            set
            {
                _isDeffrentMeasureUnit = value;
                OnPropertyChange(this, nameof(IsDeffrentMeasureUnit));
                OnPropertyChange(this, nameof(RowColor));
            }
        }
        private bool alertInPurchase;
        public bool AlertInPurchase
        {
            get { return alertInPurchase; }
            set
            {
                alertInPurchase = value;
                OnPropertyChange(this, nameof(AlertInPurchase));
            }
        }
        private bool alertInSales;
        public bool AlertInSales
        {
            get { return alertInSales; }
            set
            {
                alertInSales = value;
                OnPropertyChange(this, nameof(AlertInSales));
            }
        }
        private int _index;
        /// <summary>
        /// Position of the row within its list, stored as given and not derived from the row's
        /// place in any collection.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChange(this, nameof(Index));
            }
        }
        /// <summary>
        /// The setter is internal, so only code in this assembly can mark whether the item exists.
        /// </summary>
        public bool IsExsist { get; internal set; }
    }
}
