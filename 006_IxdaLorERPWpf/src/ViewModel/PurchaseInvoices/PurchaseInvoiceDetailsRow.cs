/*
 * A bindable row for one purchase invoice line. It holds the item, measure unit, quantity, prices,
 * reduction, expenses, totals, expiry date and import state. Most values are stored as given, and
 * their setters raise a notice under their own name. ExpiryDateString, ItemName, MeasureUnitName
 * and RowColor are computed on read, and the setter of the value each one reads also notifies it.
 * A few values are plain auto-properties that raise no change notice.
 */
using IxdaLor.ERP.Core.Models.Enum.Excel;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using System;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public class PurchaseInvoiceDetailsRow : NotifyPropertyChanged
    {
        /// <summary>
        /// Day, Year and Month are plain values with no change notice, and nothing in this class
        /// reads them.
        /// </summary>
        public int Day { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        private decimal _piceSalePrice;
        public decimal PiceSalePrice
        {
            get { return _piceSalePrice; }
            set
            {
                _piceSalePrice = value;
                OnPropertyChange(this, "PiceSalePrice");
            }
        }
        /// <summary>
        /// A private auto-property used as a backing store; it behaves like a field and does not
        /// notify.
        /// </summary>
        private Guid _lockerId { get; set; }
        public Guid LockerId
        {
            get { return _lockerId; }
            set
            {
                _lockerId = value;
                OnPropertyChange(this, "LockerId");
            }
        }
        private decimal _quantity;
        public decimal Quantity
        {
            // Reads return the value after TrimDecimal, and the raw value set is what stays in
            // _quantity.
            get { return _quantity.TrimDecimal(); }
            set
            {
                _quantity = value;
                OnPropertyChange(this, "Quantity");
            }
        }
        private decimal _reduction;
        public decimal Reduction
        {
            get { return _reduction; }
            set
            {
                _reduction = value;
                OnPropertyChange(this, "Reduction");
            }
        }
        private decimal _expenses;
        public decimal Expenses
        {
            get { return _expenses; }
            set
            {
                _expenses = value;
                OnPropertyChange(this, "Expenses");
            }
        }
        private decimal _price;
        public decimal Price
        {
            get { return _price; }
            set
            {
                _price = value;
                OnPropertyChange(this, "Price");
            }
        }
        private DateTime? _expiryDate;
        public DateTime? ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                _expiryDate = value;
                OnPropertyChange(this, "ExpiryDate");
                OnPropertyChange(this, "ExpiryDateString");
            }
        }
        public string ExpiryDateString
        {
            get
            {
                // When an expiry date is set, it is shown as a short date in the current culture.
                // When it is null, the localized text under the ReportValueNone key is shown
                // instead.
                if (ExpiryDate != null)
                    return ExpiryDate.Value.ToShortDateString();
                else
                    return TranslationSource.Instance["ReportValueNone"];
            }
        }
        private KeyValuePair _item;
        public KeyValuePair Item
        {
            get { return _item; }
            set
            {
                _item = value;
                OnPropertyChange(this, "Item");
                OnPropertyChange(this, "ItemName");
            }
        }
        public string ItemName
        {
            // ItemName has no change notice of its own, so the Item setter raises one for it.
            // Replacing Item therefore refreshes an already bound ItemName cell.
            get { return Item.Value; }
        }
        private KeyValuePair _measureUnit;
        public KeyValuePair MeasureUnit
        {
            get { return _measureUnit; }
            set
            {
                _measureUnit = value;
                OnPropertyChange(this, "MeasureUnit");
                OnPropertyChange(this, "MeasureUnitName");
            }
        }
        /// <summary>
        /// Reads the Value of MeasureUnit; the MeasureUnit setter raises this name as well, so the
        /// displayed name follows a unit change.
        /// </summary>
        public string MeasureUnitName
        {
            get { return MeasureUnit.Value; }
        }
        /// <summary>
        /// Net, TotallItemPrice, TotelSingelReduction and NetOutReduction are stored as given. This
        /// class does not derive them from Quantity, Price or Reduction, so the code that sets them
        /// holds any relation between them.
        /// </summary>
        private decimal _net;
        public decimal Net
        {
            get { return _net; }
            set
            {
                _net = value;
                OnPropertyChange(this, "Net");
            }
        }
        private decimal _totelSingelItem;
        public decimal TotallItemPrice
        {
            get { return _totelSingelItem; }
            set
            {
                _totelSingelItem = value;
                OnPropertyChange(this, "TotallItemPrice");
            }
        }
        private decimal _totelSingelReduction;
        public decimal TotelSingelReduction
        {
            get { return _totelSingelReduction; }
            set
            {
                _totelSingelReduction = value;
                OnPropertyChange(this, "TotelSingelReduction");
            }
        }
        private decimal _netOutReduction;
        public decimal NetOutReduction
        {
            get { return _netOutReduction; }
            set
            {
                _netOutReduction = value;
                OnPropertyChange(this, "NetOutReduction");
            }
        }
        /// <summary>
        /// The Liby amounts are also stored as given, with no conversion or arithmetic done here.
        /// </summary>
        private decimal _netWithExpensesLiby;
        public decimal NetWithExpensesLiby
        {
            get { return _netWithExpensesLiby; }
            set
            {
                _netWithExpensesLiby = value;
                OnPropertyChange(this, "NetWithExpensesLiby");
            }
        }
        private decimal _priceLiby;
        public decimal PriceLiby
        {
            get { return _priceLiby; }
            set
            {
                _priceLiby = value;
                OnPropertyChange(this, "PriceLiby");
            }
        }
        private decimal _totallItemPriceLiby;
        public decimal TotallItemPriceLiby
        {
            get { return _totallItemPriceLiby; }
            set
            {
                _totallItemPriceLiby = value;
                OnPropertyChange(this, "TotallItemPriceLiby");
            }
        }
        private decimal _boxSalePrice;
        public decimal BoxSalePrice
        {
            get { return _boxSalePrice; }
            set
            {
                _boxSalePrice = value;
                OnPropertyChange(this, "BoxSalePrice");
            }
        }
        /// <summary>
        /// Changing State also notifies RowColor, because the row background is chosen from it.
        /// </summary>
        private ImporPurchaceListState _state;
        public ImporPurchaceListState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                OnPropertyChange(this, "State");
                OnPropertyChange(this, "RowColor");
            }
        }
        public string RowColor
        {
            get
            {
                // Maps the state to a hex color string, for example Error gives "#00796B" and
                // Duplicate gives "#757575". Any state not listed falls to "#FFFFFFFF", which is
                // opaque white in WPF's ARGB form.
                switch (State)
                {
                    case ImporPurchaceListState.Warning:
                        return "#B2DFDB";
                    case ImporPurchaceListState.Error:
                        return "#00796B";
                    case ImporPurchaceListState.Duplicate:
                        return "#757575";
                    default:
                        return "#FFFFFFFF";
                }
            }
        }
        /// <summary>
        /// TimeAdd and PurchaseInvoiceDetailsId are plain auto-properties without change notices.
        /// </summary>
        public DateTime TimeAdd { get; set; }
        public Guid PurchaseInvoiceDetailsId { get; set; }
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChange(this, "IsSelected");
            }
        }
        private string barcode;
        public string Barcode
        {
            get { return barcode; }
            set
            {
                barcode = value;
                OnPropertyChange(this, "Barcode");
            }
        }
        /// <summary>
        /// The setter is internal, so only code in the same assembly can assign the index; it
        /// raises no notice.
        /// </summary>
        public int Index { get; internal set; }
        private decimal measureUnitSalsePrice;
        public decimal MeasureUnitSalsePrice
        {
            get { return measureUnitSalsePrice; }
            set
            {
                measureUnitSalsePrice = value;
                OnPropertyChange(this, "MeasureUnitSalsePrice");
            }
        }
        private bool _isSizing;
        public bool IsSizing
        {
            get { return _isSizing; }
            set
            {
                _isSizing = value;
                OnPropertyChange(this, "IsSizing");
            }
        }

		/// <summary>
		/// IsTwoMeasureUnit raises no change notice, unlike the IsSizing flag above it.
		/// </summary>
		public bool IsTwoMeasureUnit { get; set; }
		private decimal quantityOfBox;
        public decimal QuantityOfBox
        {
            get { return quantityOfBox; }
            set
            {
                quantityOfBox = value;
                OnPropertyChange(this, "QuantityOfBox");
            }
        }
        private int serialNumber;

        public int SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value;
                OnPropertyChange(this, "SerialNumber");
            }
        }
        /// <summary>
        /// The second and third piece and box prices are plain auto-properties, so setting them
        /// raises no change notice.
        /// </summary>
        public decimal SecondPiceSalePrice { get; set; }
        public decimal SecondBoxSalePrice { get; set; }
        public decimal ThirdPiceSalePrice { get; set; }
        public decimal ThirdBoxSalePrice { get; set; }
        /// <summary>
        /// Starts as an empty list, so reading MeasureUnits gives null only if null is assigned to
        /// it.
        /// </summary>
        public List<MeasureUnitModel> MeasureUnits { get; set; } = new List<MeasureUnitModel>();
    }
}
