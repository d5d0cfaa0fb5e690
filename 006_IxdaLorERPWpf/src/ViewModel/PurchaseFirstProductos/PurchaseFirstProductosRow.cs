/*
 * Bindable grid row for one purchased line: quantity, expiry date, item, measure unit and prices.
 * Setters raise change notifications. The read-only display properties, such as ExpiryDateString,
 * ItemName and MeasureUnitName, are computed from the stored values on each read.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos
{
    public class PurchaseFirstProductosRow : NotifyPropertyChanged
    {
        #region  ==========  MEMBERS  ==========
        private decimal _quantity;
        private DateTime? _expiryDate;
        private KeyValuePair _item;
        private KeyValuePair _measureUnit;
        private decimal _priceLiby;
        private decimal _totallItemPriceLiby;


        #endregion

        #region  ==========  PROPERTIES  ==========
        public Guid Id { get; set; }

        public decimal Quantity
        {
            // The stored quantity is kept as it was set; only the value returned for display
            // passes through TrimDecimal.
            get => _quantity.TrimDecimal();
            set
            {
                _quantity = value;
                OnPropertyChange(nameof(Quantity));
            }
        }
        public DateTime? ExpiryDate
        {
            get => _expiryDate;
            set
            {
                _expiryDate = value;
                // The notification names ExpiryDateString, so a view bound to the formatted text
                // refreshes when the date changes.
                OnPropertyChange(nameof(ExpiryDateString));
            }
        }
        /// <summary>
        /// Returns an empty string when there is no date. Otherwise it returns the date in the
        /// current culture's short date format.
        /// </summary>
        public string ExpiryDateString
        {
            get
            {
                if (ExpiryDate.HasValue)
                {
                    return ExpiryDate.Value.ToShortDateString();
                }
                else
                {
                    return "";
                }
            }
        }


        public KeyValuePair Item
        {
            get => _item;
            set
            {
                _item = value;
                OnPropertyChange(nameof(Item));
            }
        }
        /// <summary>
        /// Read from Item.Value on every access and raises no notification of its own.
        /// </summary>
        public string ItemName
            => Item.Value;


        public KeyValuePair MeasureUnit
        {
            get => _measureUnit;
            set
            {
                _measureUnit = value;
                OnPropertyChange(nameof(MeasureUnit));
            }
        }

        public string MeasureUnitName
            => MeasureUnit.Value;

        public decimal PriceLiby 
        {
            get => _priceLiby;
            set
            {
                _priceLiby = value;
                OnPropertyChange(nameof(PriceLiby));
            }
        }
        public decimal TotallItemPriceLiby
        {
            get => _totallItemPriceLiby;
            set
            {
                _totallItemPriceLiby = value;
                OnPropertyChange(nameof(TotallItemPriceLiby));
            }
        }
        /// <summary>
        /// Month, Year and Day are plain auto-properties that raise no change notification.
        /// </summary>
        public int Month { get; set; }

        public int Year { get; set; }

        public int Day { get; set; }

        public string ItemName1 { get; set; }
        #endregion

        #region  ==========  CONSTRUCTORS  ==========
        #endregion

        #region  ==========  METHODS  ==========
        #endregion
    }
}
